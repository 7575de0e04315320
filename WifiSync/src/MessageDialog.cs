/*
 * A modal message box of the program's own. Answer is true when the user chose OK or Yes. Error
 * tells how the dialog ended: an OperationCanceledException when the user answered, or, while a
 * manager is given, the PausedException (or the exception of the poll itself) when the mobile
 * side paused the sync while the dialog was open; the manager is polled every 200 ms like the
 * review phase of MainWindow.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WifiSync.Error;

namespace WifiSync
{
    public class MessageDialog : Form
    {
        private ISyncManager manager;

        public bool Answer { get; private set; }

        public Exception Error { get; private set; }

        public MessageDialog(ISyncManager manager, string title, string message, MessageBoxButtons buttons)
        {
            this.manager = manager;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            Label label = new Label();
            label.AutoSize = true;
            label.MaximumSize = new Size(420, 0);
            label.Margin = new Padding(0, 0, 0, 12);
            label.Text = message;

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.AutoSize = true;
            buttonPanel.Anchor = AnchorStyles.Right;
            if (buttons == MessageBoxButtons.YesNo)
            {
                AddButton(buttonPanel, "はい", true);
                AddButton(buttonPanel, "いいえ", false);
            }
            else
            {
                AddButton(buttonPanel, "OK", true);
                if (buttons == MessageBoxButtons.OKCancel)
                {
                    AddButton(buttonPanel, "キャンセル", false);
                }
            }

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.AutoSize = true;
            layout.ColumnCount = 1;
            layout.Controls.Add(label);
            layout.Controls.Add(buttonPanel);
            Controls.Add(layout);

            Error = new OperationCanceledException();
            Shown += (sender, e) => StartPolling();
        }

        private void AddButton(FlowLayoutPanel panel, string text, bool answer)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(90, 26);
            button.Click += (sender, e) =>
            {
                Answer = answer;
                Close();
            };
            panel.Controls.Add(button);
        }

        /// <summary>
        /// 表示中、モバイル側で同期が中断されていないかを確認する
        /// </summary>
        private void StartPolling()
        {
            if (manager == null)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    while (!IsDisposed && Visible)
                    {
                        Thread.Sleep(200);
                        if (manager.IsPaused())
                        {
                            throw new PausedException();
                        }
                    }
                }
                catch (Exception ex)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (Visible)
                        {
                            Error = ex;
                            Close();
                        }
                    }));
                }
            });
        }
    }
}
