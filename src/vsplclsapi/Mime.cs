using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace vsplclsapi
{
    /// <summary>
    /// A MIME message. Parse reads a message file and keeps its bytes, so ToFile writes it back
    /// exactly as read; a new Mime is built from the fields of MainEntity, which ToFile writes as
    /// RFC 5322 header lines followed by the blank line that ends the header.
    /// </summary>
    public class Mime
    {
        private readonly MimeEntity mainEntity = new MimeEntity();
        private byte[] source;

        public MimeEntity MainEntity
        {
            get { return this.mainEntity; }
        }

        /// <summary>
        /// Reads the message file (the parsing is handed to MimeKit). Its header fields From, To,
        /// Cc, Bcc, Date and Subject fill MainEntity; a field the file does not carry stays null
        /// (Date stays DateTime.MinValue).
        /// </summary>
        public static Mime Parse(string fileName)
        {
            Mime mime = new Mime();
            mime.source = File.ReadAllBytes(fileName);
            MimeKit.HeaderList headers;
            try
            {
                using (MemoryStream stream = new MemoryStream(mime.source))
                {
                    headers = MimeKit.HeaderList.Load(stream);
                }
            }
            catch (FormatException)
            {
                // Text that opens with no header field carries none of the fields.
                return mime;
            }
            MimeEntity entity = mime.mainEntity;
            entity.From = AddressList.Parse(headers, MimeKit.HeaderId.From);
            entity.To = AddressList.Parse(headers, MimeKit.HeaderId.To);
            entity.Cc = AddressList.Parse(headers, MimeKit.HeaderId.Cc);
            entity.Bcc = AddressList.Parse(headers, MimeKit.HeaderId.Bcc);
            DateTimeOffset date;
            if (headers.Contains(MimeKit.HeaderId.Date) && MimeKit.Utils.DateUtils.TryParse(headers[MimeKit.HeaderId.Date], out date))
            {
                entity.Date = date.LocalDateTime;
            }
            if (headers.Contains(MimeKit.HeaderId.Subject))
            {
                entity.Subject = headers[MimeKit.HeaderId.Subject];
            }
            return mime;
        }

        public void ToFile(string fileName)
        {
            if (this.source != null)
            {
                File.WriteAllBytes(fileName, this.source);
            }
            else
            {
                File.WriteAllText(fileName, this.mainEntity.ToHeaderText(), new UTF8Encoding(false));
            }
        }

        /// <summary>
        /// Header text for a value: line breaks become spaces, and text that is not plain ASCII is
        /// written as UTF-8 encoded words, folded so that no word is longer than 75 characters.
        /// </summary>
        internal static string EncodeText(string text)
        {
            text = OneLine(text);
            if (IsPlain(text))
            {
                return text;
            }
            StringBuilder result = new StringBuilder();
            int start = 0;
            while (start < text.Length)
            {
                // 45 bytes of UTF-8 give 60 base64 characters, 72 with the "=?utf-8?B?" frame.
                int length = 0;
                int bytes = 0;
                while (start + length < text.Length)
                {
                    int step = char.IsHighSurrogate(text[start + length]) && start + length + 1 < text.Length ? 2 : 1;
                    int size = Encoding.UTF8.GetByteCount(text.Substring(start + length, step));
                    if (bytes + size > 45)
                    {
                        break;
                    }
                    bytes += size;
                    length += step;
                }
                if (result.Length > 0)
                {
                    result.Append("\r\n ");
                }
                result.Append("=?utf-8?B?");
                result.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(text.Substring(start, length))));
                result.Append("?=");
                start += length;
            }
            return result.ToString();
        }

        /// <summary>The text with each line break turned into a space.</summary>
        internal static string OneLine(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>True when the text is printable ASCII (tabs allowed) and needs no encoding.</summary>
        internal static bool IsPlain(string text)
        {
            foreach (char c in text)
            {
                if (c > '~' || (c < ' ' && c != '\t'))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>The header fields of a message that the loader reads and writes.</summary>
    public class MimeEntity
    {
        private static readonly string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        private DateTime date = DateTime.MinValue;
        private bool hasDate;

        public AddressList From { get; set; }

        public AddressList To { get; set; }

        public AddressList Cc { get; set; }

        public AddressList Bcc { get; set; }

        public DateTime Date
        {
            get { return this.date; }
            set
            {
                this.date = value;
                this.hasDate = true;
            }
        }

        public string Subject { get; set; }

        /// <summary>The header block of a built message: the fields that are set, then a blank line.</summary>
        internal string ToHeaderText()
        {
            StringBuilder text = new StringBuilder();
            AppendAddresses(text, "From", this.From);
            AppendAddresses(text, "To", this.To);
            AppendAddresses(text, "Cc", this.Cc);
            AppendAddresses(text, "Bcc", this.Bcc);
            if (this.hasDate)
            {
                text.Append("Date: ").Append(FormatDate(this.date)).Append("\r\n");
            }
            if (this.Subject != null)
            {
                text.Append("Subject: ").Append(Mime.EncodeText(this.Subject)).Append("\r\n");
            }
            text.Append("\r\n");
            return text.ToString();
        }

        private static void AppendAddresses(StringBuilder text, string name, AddressList list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            text.Append(name).Append(':');
            int lineLength = name.Length + 1;
            for (int i = 0; i < list.Count; i++)
            {
                string item = list[i].ToHeaderString() + (i < list.Count - 1 ? "," : string.Empty);
                if (i > 0 && lineLength + 1 + item.Length > 76)
                {
                    text.Append("\r\n");
                    lineLength = 0;
                }
                text.Append(' ').Append(item);
                int lastBreak = item.LastIndexOf('\n');
                lineLength = lastBreak < 0 ? lineLength + 1 + item.Length : item.Length - lastBreak - 1;
            }
            text.Append("\r\n");
        }

        /// <summary>RFC 5322 date-time, such as "Tue, 04 Mar 2025 09:05:00 +0100".</summary>
        private static string FormatDate(DateTime value)
        {
            TimeSpan offset = value.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(value);
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            return value.ToString("ddd, dd ", CultureInfo.InvariantCulture) + Months[value.Month - 1]
                + value.ToString(" yyyy HH:mm:ss ", CultureInfo.InvariantCulture)
                + sign + offset.Hours.ToString("00", CultureInfo.InvariantCulture) + offset.Minutes.ToString("00", CultureInfo.InvariantCulture);
        }

    }

    /// <summary>A list of mailbox addresses, as in a From, To, Cc or Bcc field.</summary>
    public class AddressList
    {
        private readonly List<MailboxAddress> items = new List<MailboxAddress>();

        internal int Count
        {
            get { return this.items.Count; }
        }

        internal MailboxAddress this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(MailboxAddress address)
        {
            this.items.Add(address);
        }

        /// <summary>The addresses as header text: "Name" &lt;address&gt; or address, joined by commas.</summary>
        public string ToAddressListString()
        {
            List<string> parts = new List<string>();
            foreach (MailboxAddress address in this.items)
            {
                parts.Add(address.ToDisplayString());
            }
            return string.Join(",", parts.ToArray());
        }

        /// <summary>The addresses of every header field with this id, or null when there is none.</summary>
        internal static AddressList Parse(MimeKit.HeaderList headers, MimeKit.HeaderId id)
        {
            AddressList list = null;
            foreach (MimeKit.Header header in headers)
            {
                MimeKit.InternetAddressList addresses;
                if (header.Id == id && MimeKit.InternetAddressList.TryParse(header.RawValue, out addresses))
                {
                    list = list ?? new AddressList();
                    foreach (MimeKit.MailboxAddress address in addresses.Mailboxes)
                    {
                        list.Add(new MailboxAddress(address.Name, address.Address));
                    }
                }
            }
            return list;
        }
    }

    /// <summary>One address with an optional display name.</summary>
    public class MailboxAddress
    {
        private readonly string displayName;
        private readonly string address;

        public MailboxAddress(string address)
            : this(null, address)
        {
        }

        public MailboxAddress(string displayName, string address)
        {
            this.displayName = (displayName ?? string.Empty).Trim();
            this.address = (address ?? string.Empty).Trim();
        }

        /// <summary>"Name" &lt;address&gt;, or the bare address when there is no name.</summary>
        internal string ToDisplayString()
        {
            if (this.displayName.Length == 0)
            {
                return this.address;
            }
            return Quote(this.displayName) + " <" + this.address + ">";
        }

        /// <summary>As ToDisplayString, but a name that is not plain ASCII is written as encoded words.</summary>
        internal string ToHeaderString()
        {
            string address = Mime.OneLine(this.address);
            if (this.displayName.Length == 0)
            {
                return address;
            }
            string name = Mime.OneLine(this.displayName);
            name = Mime.IsPlain(name) ? Quote(name) : Mime.EncodeText(name);
            return name + " <" + address + ">";
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
