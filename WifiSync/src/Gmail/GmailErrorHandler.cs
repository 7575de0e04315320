/*
 * Shows a modal "sync error" dialog for an exception. A GmailException's error code is first
 * mapped through MessageOutput, and the exception's own Message is the fallback.
 */
using System;
using System.Windows.Forms;

namespace WifiSync.Gmail {
    public class GmailErrorHandler {
        public void HandleError(Form form, Exception e) {
            if (e is GmailException) {
                var gmailError = (GmailException)e;
                var message = MessageOutput.ToMessage(gmailError.GetErrorCode(), 0, 0);

                // When ToMessage returns null, control falls through to the dialog that shows
                // e.Message.
                if (message != null) {
                    var errorDialog = new MessageDialog(null, "同期エラー", message, MessageBoxButtons.OK);
                    errorDialog.ShowDialog(form);
                    return;
                }
            }

            var exceptionDialog = new MessageDialog(null, "同期エラー", e.Message, MessageBoxButtons.OK);
            exceptionDialog.ShowDialog(form);
        }
    }
}
