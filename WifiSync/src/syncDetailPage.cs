/*
 * Builds a two-column page in code, with labels across the top row and a details ListView under
 * each. ParentName and ChildName read and write the label text. ParentSyncs and ChildSyncs are
 * write-only, and each replaces a list's rows with one row per Sync showing its display name and
 * company.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using WifiSync.Data;

namespace WifiSync
{
    /// <summary>
    /// 同期詳細のページ（親と子のレコードを氏名、会社名で並べる）
    /// </summary>
    public class syncDetailPage : UserControl
    {
        private Label parentLabel = new Label();
        private Label childLabel = new Label();
        private ListView parentList = new ListView();
        private ListView childList = new ListView();

        public syncDetailPage()
        {
            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            layout.RowCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            // The label row sizes to its text, and the list row takes all the remaining height.
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            // Controls added without a cell fill the table left to right, row by row. That puts
            // the labels in row 0 and the lists in row 1, with parent on the left. Adding the
            // lists first would swap the rows.
            foreach (Label label in new Label[] { parentLabel, childLabel })
            {
                label.AutoSize = true;
                layout.Controls.Add(label);
            }
            foreach (ListView list in new ListView[] { parentList, childList })
            {
                list.Dock = DockStyle.Fill;
                list.View = View.Details;
                list.FullRowSelect = true;
                list.Columns.Add("氏名", 110);
                list.Columns.Add("会社名", 110);
                layout.Controls.Add(list);
            }
            Controls.Add(layout);
        }

        public string ParentName
        {
            get { return parentLabel.Text; }
            set { parentLabel.Text = value; }
        }

        public string ChildName
        {
            get { return childLabel.Text; }
            set { childLabel.Text = value; }
        }

        public SyncList ParentSyncs
        {
            set { Fill(parentList, value); }
        }

        public SyncList ChildSyncs
        {
            set { Fill(childList, value); }
        }

        private void Fill(ListView list, SyncList syncs)
        {
            // 一件ずつ追加すると追加のたびに一覧全体を配置し直すため、まとめて追加する
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (Sync sync in syncs)
            {
                items.Add(new ListViewItem(new string[] { sync.DisplayName, sync.DisplayCompany }));
            }
            // The old rows are cleared first, so each setter replaces rather than appends. An
            // empty SyncList leaves the list empty.
            list.Items.Clear();
            list.Items.AddRange(items.ToArray());
        }
    }
}
