/*
 * Links the card database to the online contacts service and then opens the sync window. It first
 * checks the connection, then either reuses a stored refresh token or runs browser authorization.
 * In browser authorization, the browser sends a code back to the local receiver, and that code is
 * exchanged for a token and an account name, which are saved. Each step runs through DoAsyncTask:
 * the work runs on the thread pool, and the result handling runs back on the UI thread. The steps
 * always run in the order InitAsync, OnSuccessInit, WaitAuthAsync,
 * GetRefreshTokenAndAccountNameAsync. Closeable blocks closing while work runs, and ForceClose
 * ends every path.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics;
using System.Configuration;

namespace WifiSync.Gmail
{
    public partial class BrowserAuthView : Form
    {
        private RefreshTokenManager refreshTokenManager = new RefreshTokenManager();
        private AuthCodeReceiver receiver = new AuthCodeReceiver();
        private InternetConnectedState internetCS = new InternetConnectedState();
        private Ymgc ymgc = new Ymgc();
        /// <summary>
        /// Backing field that FormClosing reads; set it through Closeable so the button and cursor
        /// stay in step.
        /// </summary>
        private Boolean closeable = true;
        private GmailErrorHandler errorHandler = new GmailErrorHandler();
        /// <summary>
        /// UI scheduler captured in Load; DoAsyncTask needs it set before its first call.
        /// </summary>
        private TaskScheduler uits;
        
        YMInput ymi;

        /// <summary>
        /// Opened on the worker thread in InitAsync, then written and disposed by the token
        /// exchange step; FormClosed disposes it on every other path.
        /// </summary>
        CardDatabase db;
        /// <summary>
        /// False disables cancel, shows the wait cursor and makes FormClosing reject closes; true
        /// restores all three.
        /// </summary>
        private Boolean Closeable {
            get {
                return closeable;
            }
            set {
                cancelButton.Enabled = value;
                closeable = value;
                if (closeable) {
                    this.Cursor = Cursors.Default;
                } else {
                    this.Cursor = Cursors.WaitCursor;
                }
            }
        }

        public BrowserAuthView(YMInput ymi)
        {
            this.ymi = ymi;
            InitializeComponent();
        }

        private void BrowserAuthView_Load(object sender, EventArgs e)
        {
            // Load runs on the UI thread, so continuations scheduled here return to it.
            uits = TaskScheduler.FromCurrentSynchronizationContext();
            Closeable = false;
            messageLabel.Text = "インターネット接続を確認中です。";
            
            CenteringWindow();

            QueryLog.Start(ymi.DatabasePath);
            InitAsync();
        }

        /// <summary>
        /// Centers the form on the caller's point, e.g. X=500 and Width=320 give Left=340.
        /// </summary>
        private void CenteringWindow(){
            this.Left = ymi.X - (this.Width / 2);
            this.Top = ymi.Y -(this.Height /2);   
        }
        
        private void InitAsync()
        {
            // Written by the worker lambda and read by the continuation, which only starts after
            // the worker has finished.
            Boolean isConnected = false;
            Boolean skipAuth = false;
            Boolean showVersionUpMessage = false;
            Exception lastError = null;

            DoAsyncTask(() => {
                try {
                    db = new CardDatabase(ymi.DatabasePath, ymi.Password);

                    isConnected = internetCS.IsInternetConnected();
                    if (isConnected) {
                        String rt = db.GetSynchronizeRefreshToken(CardDatabase.ServerGoogle);

                        // An empty stored token shows the version notice and also falls through to
                        // browser authorization below.
                        if (rt.Length == 0) {
                            showVersionUpMessage = true;
                        }

                        // The token is reused only when one is stored and no account change was
                        // asked for; otherwise the receiver starts so its redirect URI exists for
                        // the authorization URL.
                        if (rt.Length >= 1 && ymi.ChangeAccount == false) {
                            skipAuth = true;
                            NativeYmgc.SetRefreshTokenDirect(rt);
                        } else {
                            receiver.Start();
                        }
                    }
                }
                catch (System.Exception e) {
                    // Caught here so the continuation can report the error on the UI thread.
                    lastError = e;
                }
           }, () => {
                // An error takes priority, then the online case; not being connected ends with the
                // connection error message.
                if (lastError != null) {
                    errorHandler.HandleError(this, lastError);
                    ForceClose();
                } else if (isConnected) {
                    if (showVersionUpMessage) {
                        ShowVersionUpMessage();
                    }
                    OnSuccessInit(skipAuth, receiver.RedirectURI);
                } else {
                    String message = MessageOutput.ToMessage(OutputCode.ERROR_INTERNET_CONNECTION_NON_RESPONSE);
                    MessageDialog dialog = new MessageDialog(null, "同期エラー", message, MessageBoxButtons.OK);
                    dialog.ShowDialog(this);
                    ForceClose();
                }
            });
        }

        private void ShowVersionUpMessage() {
            String message = "他のやさしく名刺ファイリング PROおよびやさしく名刺ファイリング Mobileと同期する場合は、最新バージョンで同期してください。古いバージョンのままですと画像が同期できない場合があります。";

            MessageDialog dialog = new MessageDialog(null, "バージョンアップ案内", message, MessageBoxButtons.OK);

            dialog.ShowDialog(this);
        }

        private void OnSuccessInit(Boolean skipAuth, String redirectURI)
        {
            if (skipAuth) {
                OpenMainWindow();
                return;
            }

            // Cancel is allowed while waiting; closing disposes the receiver in FormClosed, which
            // ends the wait.
            Closeable = true;
            messageLabel.Text = "ブラウザでの認証完了を待機しています。";

            String scope;
            scope = "https://www.google.com/m8/feeds https://picasaweb.google.com/data/ https://www.googleapis.com/auth/drive";

            String URL;
            URL = ConfigurationManager.AppSettings["GoogleAccountsUrl"] + "/o/oauth2/auth?response_type=code&client_id=YOUR_CLIENT_ID.apps.googleusercontent.com&scope=";
            // The scope list has spaces and colons, so it and the redirect URI are URL-encoded
            // into the query.
            URL += HttpUtility.UrlEncode(scope);
            URL += "&redirect_uri=" + HttpUtility.UrlEncode(redirectURI);

            // Opening the URL hands it to the default browser; Mono cannot open a URL itself, so
            // on Unix xdg-open is started with it.
            if (Environment.OSVersion.Platform == PlatformID.Unix) {
                Process.Start("xdg-open", URL);
            } else {
                Process.Start(URL);
            }

            WaitAuthAsync();
        }

        private void WaitAuthAsync()
        {
            Exception lastError = null;
            // Stays null when the receive socket is closed, which leads to the access-denied
            // branch.
            String code = null;

            DoAsyncTask(() => {
                try {
                    code = receiver.GetAuthCode();
                }
                catch (SocketException) {
                    // ここでSocketExceptionが発生した段階で、受信ソケットがCloseされているので
                    // 処理としてはキャンセルボタンのクリックと同じになる。
                }
                catch (System.Exception e) {
                    lastError = e;
                }
                
            }, () => {
                if (lastError != null) {
                    errorHandler.HandleError(this, lastError);
                    ForceClose();
                    return;
                } else if (code != null) {
                    GetRefreshTokenAndAccountNameAsync(code);
                } else {
                    String message = MessageOutput.ToMessage(OutputCode.ERROR_ACCESS_DENIED);
                    MessageDialog dialog = new MessageDialog(null, "アクセス拒否", message, MessageBoxButtons.OK);
                    dialog.ShowDialog(this);
                    ForceClose();
                }
            });
        }

        private void GetRefreshTokenAndAccountNameAsync(String code)
        {
            // Closing is blocked during the token exchange and database write.
            Closeable = false;
            
            String refreshToken = null;
            Boolean success = false;
            Exception lastError = null;

            DoAsyncTask(() => {
                try {
                    // The exchange passes the same redirect URI that the authorization request
                    // used.
                    refreshToken = refreshTokenManager.GetRefreshToken(code, receiver.RedirectURI);
                    // The token is stored natively before the account lookup runs.
                    NativeYmgc.SetRefreshTokenDirect(refreshToken);

                    String account = ymgc.GetGoogleAccount();

                    db.SetSynchronizeAccountAndRefreshToken(CardDatabase.ServerGoogle, account, refreshToken);
                    // The database is closed here; OpenMainWindow builds its own manager from the
                    // path.
                    db.Dispose();

                    success = true;
                }
                catch (System.Exception e) {
                    lastError = e;
                }
            }, () => {
                Boolean handled = false;
                if (lastError != null) {
                    // Only an authentication failure gets this specific message; every other error
                    // goes to the general handler.
                    if (lastError is GmailException) {
                        GmailException ge = (GmailException)lastError;
                        if (ge.GetErrorCode() == GmailException.ERROR_AUTHENTICATION_FAILED) {
                            MessageBox.Show("Gmail連絡先同期が行えませんでした。", "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ForceClose();
                            handled = true;
                        }
                    }
                    if (!handled) {
                        errorHandler.HandleError(this, lastError);
                        ForceClose();
                    }
                } else {
                    if (success) {
                        // An account change only re-authorizes, so the form closes without opening
                        // the sync window.
                        if (ymi.ChangeAccount) {
                            ForceClose();
                            return;
                        }
                        OpenMainWindow();
                    } else {
                        MessageBox.Show("Googleアカウントを取得できませんでした。", "同期エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ForceClose();
                    }
                }
            });
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BrowserAuthView_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (closeable) {
                return;
            }

            // Rejects every close while work is running, including Close calls that do not go
            // through ForceClose.
            e.Cancel = true;
        }

        private void BrowserAuthView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every exit path, so the receiver's socket and the database are always
            // released.
            receiver.Dispose();
            if (db != null) {
                db.Dispose();
            }
        }

        private void OpenMainWindow()
        {
            // The hidden form owns the modal sync window; ShowDialog returns when that window
            // closes, and then this form closes too.
            this.Hide();

            GmailSyncManager manager = new GmailSyncManager(ymi.DatabasePath, ymi.Password, ymi.SettingDir);
            MainWindow window = new MainWindow(manager);
            window.ShowDialog(this);

            ForceClose();
        }

        /// <summary>
        /// Both lambdas catch their own exceptions, so the continuation always gets to run.
        /// </summary>
        private void DoAsyncTask(Action asyncTask, Action afterTask)
        {
            Task task = new Task(asyncTask);
            
            task.ContinueWith((t) => {
                afterTask();
            }, uits);
            
            task.Start(TaskScheduler.Default);
        }
        
        private void ForceClose()
        {
            // Set before Close so FormClosing does not cancel it.
            Closeable = true;
            Close();    
        }
    }
}
