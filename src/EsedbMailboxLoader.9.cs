using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// The single attachment table that ExtractAttachments reads; nothing sets it yet.
        /// </summary>
        private string AttachmentTableName { get; set; }

        /// <summary>
        /// Gives the earliest and the latest of the collected dates, written as DateTime.ToString()
        /// writes them in the current culture. Text that does not parse is skipped, and with
        /// nothing left both ends are empty.
        /// </summary>
        private void GetDateRange(List<string> dates, out string startDate, out string endDate)
        {
            startDate = a.ConversionHelpers.fi();
            endDate = a.ConversionHelpers.fi();
            List<DateTime> parsed = new List<DateTime>();
            foreach (string date in dates)
            {
                DateTime value;
                if (DateTime.TryParse(date, out value))
                {
                    parsed.Add(value);
                }
            }
            if (parsed.Count > 0)
            {
                startDate = parsed.Min().ToString();
                endDate = parsed.Max().ToString();
            }
        }

        private sealed partial class MailboxContext
        {
            public EsedbMailboxLoader Owner;
            public vsplclsapi.Mailbox Mailbox;
        }

        /// <summary>
        /// Carries one status line to the control's thread; each method does what the direct
        /// branch of SetStatusText does.
        /// </summary>
        private sealed class LogLineUpdater
        {
            public string text;
            public EsedbMailboxLoader owner;

            internal void AppendLogItem()
            {
                try
                {
                    ListView list = owner.ItemListView;
                    text = text.Replace(a.ConversionHelpers.ri(), a.ConversionHelpers.fi()).Replace(a.ConversionHelpers.rp(), a.ConversionHelpers.fi());
                    ListViewItem listViewItem = new ListViewItem(text);
                    if (list.Items.Count % 2 == 0)
                    {
                        listViewItem.Font = new System.Drawing.Font(listViewItem.Font, listViewItem.Font.Style | System.Drawing.FontStyle.Regular);
                        listViewItem.ForeColor = System.Drawing.Color.Green;
                    }
                    list.Items.Add(listViewItem);
                    list.EnsureVisible(list.Items.Count - 1);
                    list.Invalidate();
                    list.Update();
                }
                catch
                {
                }
            }

            internal void SetStatusText()
            {
                text = text.Replace(a.ConversionHelpers.ri(), a.ConversionHelpers.fi()).Replace(a.ConversionHelpers.rp(), a.ConversionHelpers.fi());
                owner.StatusLabel.Text = text;
                owner.StatusLabel.Update();
                owner.StatusLabel.Refresh();
                if (owner.StatusStripLabel != null)
                {
                    owner.StatusStripLabel.Text = text;
                }
            }
        }
    }
}
