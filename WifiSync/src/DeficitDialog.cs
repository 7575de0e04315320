/*
 * Shows a modal list of sync records that failed, with their name and company, under a
 * caller-supplied message. The user can only close it with OK, because FormClosing rejects user
 * closes until the OK handler detaches it.
 */
using System.Windows.Forms;

using WifiSync.Data;
using System;

namespace WifiSync
{
    public partial class DeficitDialog : Form
    {
        private SyncList deficitSyncs;
        private String message;

        public DeficitDialog(SyncList deficitSyncs, String message)
        {
            InitializeComponent();

            this.deficitSyncs = deficitSyncs;
            this.message = message;
        }

        private void DeficitDialog_Load(object sender, EventArgs e)
        {
            // Set on the template before rows are added so each added row copies it.
            cardsGridView.RowTemplate.HeaderCell = new MyDataGridViewRowHeaderCell();

            foreach (Sync sync in deficitSyncs) {
                cardsGridView.Rows.Add(
                    sync.DisplayName,
                    sync.DisplayCompany);
            }
            
            explainLabel.Text = this.message;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Close called from code reports UserClosing, so the cancelling handler is detached
            // first.
            FormClosing -= DeficitDialog_FormClosing;
            Close();
        }

        private void DeficitDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }
    }
}
