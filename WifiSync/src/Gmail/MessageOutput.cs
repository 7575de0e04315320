/*
 * Turns the numeric sync codes from GmailException (0–17) and OutputCode (101–107) into Japanese
 * user messages. ToMessage returns the text for a code, and ShowMessage displays it in a modal
 * MessageBox. The two code sets never overlap, so one int parameter can carry either kind. The
 * methods are independent if-chains that share no state, and each code's text is written out in
 * both, so a wording change has to be made in both places. ShowMessage also handles NOT_FOUND and
 * the status codes (finish, nothing to sync, close confirmation), which ToMessage does not, while
 * only ToMessage handles ERROR_LOCKED_READ_PHASE.
 */
using System.Windows.Forms;

namespace WifiSync.Gmail
{
    //ダイアログの出力処理(スレッドに対応していない)
    public class MessageOutput
    {
        //メッセージ出力
        public static string ToMessage(int errorCode, int key1 = 0, int key2 = 0)
        {
            // The codes are static readonly fields rather than const, so they cannot be case
            // labels; that is why each one is compared in an if-chain. The first match returns.
            if (errorCode == GmailException.ERROR_INTERNET_CONNECTION)
            {
                return "ネットワークが接続されていません。接続されていることを確認してください。";
            }

            if (errorCode == GmailException.ERROR_MEMORY)
            {
                return "メモリーが不足しています。";
            }

            if (errorCode == GmailException.ERROR_AUTHENTICATION_FAILED)
            {
                return "認証できませんでした。再度、アカウント設定を行なって下さい。";
            }

            // ERROR_UNKNOWN_RESPONSE and ERROR_TEMPORARY_ERROR share the same text and differ only
            // in the UKR or TMP tag at the end, which lets a report tell the two causes apart.
            if (errorCode == GmailException.ERROR_UNKNOWN_RESPONSE)
            {
                return "同期できませんでした。Googleのサービスで一時的な問題が起きている可能性があります。数分後に再度同期を試して下さい。（UKR）";
            }

            if (errorCode == GmailException.ERROR_TEMPORARY_ERROR)
            {
                return "同期できませんでした。Googleのサービスで一時的な問題が起きている可能性があります。数分後に再度同期を試して下さい。（TMP）";
            }

            if (errorCode == GmailException.ERROR_PICASA_QUOTA_EXCEEDED)
            {
                return "Picasaの容量制限に達しています。容量をご確認下さい。画像アップロード設定の「縦横800ピクセル以内に縮小する」を選択すると、容量制限を回避できます。";
            }

            if (errorCode == GmailException.ERROR_API_CALL_COUNT)
            {
                return "API呼び出し回数制限を超過しました。お手数ですが24時間後に改めて同期を行なって下さい。";
            }

            if (errorCode == GmailException.ERROR_FILE_READ)
            {
                return "ファイル読み込みができません。";
            }


            if (errorCode == GmailException.ERROR_CARDS_NUMBER_OVER)
            {
                return "データベースのレコード最大数（5000件）を超えてしまうので処理を中止します。";
            }

            if (errorCode == GmailException.ERROR_CONTACTS_QUOTA_EXCEEDED)
            {
                return "Gmail連絡先の容量制限に達しています。Gmail連絡先で削除調整をお願いします。";
            }


            // key1 is the number of skipped records and is concatenated in front of the text; for
            // key1 = 3 the message starts with "3件".
            if (errorCode == GmailException.LOCKED)
            {
                return key1 + "件のレコードは、Gmail連絡先サービスが他クライアントから書き込み中だったため、同期処理がスキップされました。";
            }

            if (errorCode == OutputCode.ERROR_INTERNET_CONNECTION_NON_RESPONSE)
            {
                return "ネットワークが接続されていないか、Gmail連絡先が応答しないため接続できません。ネットワークの確認をお願いします。";
            }

            if (errorCode == OutputCode.ERROR_IMAGE_FILE_READ)
            {
                return "画像ファイルの読み込みに失敗したため同期を終了します。\n画像ファイルを確認してください。";
            }

            if (errorCode == OutputCode.ERROR_ACCESS_DENIED)
            {
                return "アクセスが拒否されたため、Gmail連絡先同期を終了します。";
            }

            if (errorCode == OutputCode.ERROR_LOCKED_READ_PHASE)
            {
                return "Gmail連絡先サービスが他クライアントから書き込み中だったため、同期処理がスキップされました。";
            }

            // Any code without a branch, including SUCCESS, PAUSED, NOT_FOUND and every status
            // code, yields null, so a caller has to check for null before showing the result.
            return null;
        }

        //ダイアログ出力
        static DialogResult ShowMessage(int errorCode, int key1 = 0, int key2 = 0)
        {
            // Each matching branch shows a single-button OK box with a Warning or Error icon and
            // falls through to the final return. The call blocks until the user closes the box.
            if (errorCode == GmailException.ERROR_INTERNET_CONNECTION)
            {
                MessageBox.Show("ネットワークが接続されていません。接続されていることを確認してください。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            else if (errorCode == GmailException.ERROR_MEMORY)
            {
                MessageBox.Show("メモリーが不足しています。", "同期エラー", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else if (errorCode == GmailException.ERROR_AUTHENTICATION_FAILED)
            {
                MessageBox.Show("認証できませんでした。再度、アカウント設定を行なって下さい。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (errorCode == GmailException.ERROR_UNKNOWN_RESPONSE)
            {
                MessageBox.Show(
                    "同期できませんでした。Googleのサービスで一時的な問題が起きている可能性があります。数分後に再度同期を試して下さい。（UKR）",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (errorCode == GmailException.ERROR_TEMPORARY_ERROR)
            {
                MessageBox.Show(
                    "同期できませんでした。Googleのサービスで一時的な問題が起きている可能性があります。数分後に再度同期を試して下さい。（TMP）",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (errorCode == GmailException.ERROR_PICASA_QUOTA_EXCEEDED)
            {
                MessageBox.Show(
                    "Picasaの容量制限に達しています。容量をご確認下さい。画像アップロード設定の「縦横800ピクセル以内に縮小する」を選択すると、容量制限を回避できます。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (errorCode == GmailException.NOT_FOUND)
            {
                // key1 is prepended to the text about broken records. The message asks the user to
                // delete them in the contacts service and then sync again.
                MessageBox.Show(key1 + "以下のレコードは、壊れています。\nGmail連絡先で削除してから、再度同期して下さい。\n", "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (errorCode == GmailException.LOCKED)
            {
                MessageBox.Show(key1 + "件のレコードは、Gmail連絡先サービスが他クライアントから書き込み中だったため、同期処理がスキップされました。", "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            else if (errorCode == GmailException.ERROR_API_CALL_COUNT)
            {
                MessageBox.Show("API呼び出し回数制限を超過しました。お手数ですが24時間後に改めて同期を行なって下さい。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            else if (errorCode == GmailException.ERROR_FILE_READ)
            {
                MessageBox.Show("ファイル読み込みができません。", "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            else if (errorCode == GmailException.ERROR_CARDS_NUMBER_OVER)
            {
               MessageBox.Show("データベースのレコード最大数（5000件）を超えてしまうので処理を中止します。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
               
           }
            else if (errorCode == GmailException.ERROR_CONTACTS_QUOTA_EXCEEDED)
            {
                MessageBox.Show("Gmail連絡先の容量制限に達しています。Gmail連絡先で削除調整をお願いします。",
                     "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            

            else if (errorCode == OutputCode.ERROR_INTERNET_CONNECTION_NON_RESPONSE)
            {
                MessageBox.Show(
                    "ネットワークが接続されていないか、Gmail連絡先が応答しないため接続できません。ネットワークの確認をお願いします。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (errorCode == OutputCode.OUTPUT_FINISH)
            {
                MessageBox.Show("同期が完了しました。", "同期完了", MessageBoxButtons.OK,
                   MessageBoxIcon.Information);
            }
            else if (errorCode == OutputCode.OUTPUT_NONE_EXIST)
            {
                MessageBox.Show("同期するレコードは存在しません。同期を終了します。", "同期終了", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else if (errorCode == OutputCode.OUTPUT_CLOSE_CONFIRM)
            {
                // This is the only branch that hands back the user's choice, Yes or No from a
                // YesNo box, so a caller can tell a confirmation apart from an informational
                // dialog.
                DialogResult result = MessageBox.Show("同期を終了しますか？", "同期終了確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                return result;
            }
            else if (errorCode == OutputCode.ERROR_IMAGE_FILE_READ)
            {
                MessageBox.Show(
                    "画像ファイルの読み込みに失敗したため同期を終了します。\n画像ファイルを確認してください。",
                    "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (errorCode == OutputCode.ERROR_ACCESS_DENIED)
            {
                MessageBox.Show(
                    "アクセスが拒否されたため、Gmail連絡先同期を終了します。",
                    "アクセス拒否", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }



            // Reached by every branch except the close confirmation. It is also reached by codes
            // with no branch, in which case no dialog was shown at all.
            return DialogResult.None;
        }
    }
}
