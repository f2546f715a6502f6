using System;
using System.Collections.Generic;
using System.Linq;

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
        /// Carries one status line to the control's thread. There InvokeRequired is false, so
        /// SetStatusText takes its direct branch for the list view or the labels.
        /// </summary>
        private sealed class LogLineUpdater
        {
            public string text;
            public EsedbMailboxLoader owner;

            internal void AppendLogItem()
            {
                owner.SetStatusText(text);
            }

            internal void SetStatusText()
            {
                owner.SetStatusText(text);
            }
        }
    }
}
