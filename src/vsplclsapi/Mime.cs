using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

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
        /// Reads the message file. Its header fields From, To, Cc, Bcc, Date and Subject fill
        /// MainEntity; a field the file does not carry stays null (Date stays DateTime.MinValue).
        /// </summary>
        public static Mime Parse(string fileName)
        {
            Mime mime = new Mime();
            mime.source = File.ReadAllBytes(fileName);
            foreach (KeyValuePair<string, string> field in ReadHeaderFields(mime.source))
            {
                mime.mainEntity.SetField(field.Key, field.Value);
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
        /// The header block ends at the first empty line (or at the end of the file). Continuation
        /// lines, which start with a space or a tab, are joined to the line before them.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadHeaderFields(byte[] data)
        {
            int end = 0;
            while (end < data.Length)
            {
                int lineEnd = Array.IndexOf(data, (byte)'\n', end);
                int next = lineEnd < 0 ? data.Length : lineEnd + 1;
                int length = (lineEnd < 0 ? data.Length : lineEnd) - end;
                if (length == 0 || (length == 1 && data[end] == (byte)'\r'))
                {
                    break;
                }
                end = next;
            }
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(data, 0, end);
            }
            catch (DecoderFallbackException)
            {
                // Eight-bit header text that is not UTF-8 is read byte for byte.
                text = Encoding.GetEncoding(28591).GetString(data, 0, end);
            }

            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            StringBuilder current = null;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
                {
                    if (current != null)
                    {
                        current.Append(line);
                    }
                    continue;
                }
                AddField(fields, current);
                current = new StringBuilder(line);
            }
            AddField(fields, current);
            return fields;
        }

        private static void AddField(List<KeyValuePair<string, string>> fields, StringBuilder line)
        {
            if (line == null)
            {
                return;
            }
            string text = line.ToString();
            int colon = text.IndexOf(':');
            if (colon > 0)
            {
                fields.Add(new KeyValuePair<string, string>(text.Substring(0, colon).Trim(), text.Substring(colon + 1).Trim()));
            }
        }

        /// <summary>Decodes RFC 2047 encoded words; white space between two of them is dropped.</summary>
        internal static string DecodeWords(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("=?", StringComparison.Ordinal) < 0)
            {
                return text;
            }
            text = Regex.Replace(text, @"(\?=)\s+(=\?)", "$1$2");
            return Regex.Replace(text, @"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=", delegate(Match m)
            {
                try
                {
                    string charset = m.Groups[1].Value;
                    int star = charset.IndexOf('*');
                    if (star >= 0)
                    {
                        charset = charset.Substring(0, star);
                    }
                    Encoding encoding = Encoding.GetEncoding(charset);
                    byte[] bytes;
                    if (m.Groups[2].Value == "B" || m.Groups[2].Value == "b")
                    {
                        bytes = Convert.FromBase64String(m.Groups[3].Value);
                    }
                    else
                    {
                        bytes = DecodeQ(m.Groups[3].Value);
                    }
                    return encoding.GetString(bytes);
                }
                catch (Exception)
                {
                    return m.Value;
                }
            });
        }

        private static byte[] DecodeQ(string text)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '_')
                {
                    bytes.Add((byte)' ');
                }
                else if (c == '=' && i + 2 < text.Length && IsHex(text[i + 1]) && IsHex(text[i + 2]))
                {
                    bytes.Add(byte.Parse(text.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    i += 2;
                }
                else
                {
                    bytes.Add((byte)c);
                }
            }
            return bytes.ToArray();
        }

        private static bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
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

        internal void SetField(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "from":
                    this.From = AddressList.Parse(this.From, value);
                    break;
                case "to":
                    this.To = AddressList.Parse(this.To, value);
                    break;
                case "cc":
                    this.Cc = AddressList.Parse(this.Cc, value);
                    break;
                case "bcc":
                    this.Bcc = AddressList.Parse(this.Bcc, value);
                    break;
                case "subject":
                    if (this.Subject == null)
                    {
                        this.Subject = Mime.DecodeWords(value);
                    }
                    break;
                case "date":
                    DateTime parsed;
                    if (!this.hasDate && TryParseDate(value, out parsed))
                    {
                        this.Date = parsed;
                    }
                    break;
            }
        }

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

        /// <summary>Reads an RFC 5322 date (also the obsolete zone names); the result is local time.</summary>
        private static bool TryParseDate(string value, out DateTime result)
        {
            result = DateTime.MinValue;
            string text = Regex.Replace(value ?? string.Empty, @"\([^)]*\)", " ");
            Match m = Regex.Match(text, @"(\d{1,2})\s+([A-Za-z]{3})[a-z]*\s+(\d{2,4})\s+(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([+-]\d{4}|[A-Za-z]+)?");
            if (m.Success)
            {
                int month = Array.FindIndex(Months, x => string.Equals(x, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) + 1;
                if (month > 0)
                {
                    try
                    {
                        int year = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                        if (m.Groups[3].Value.Length <= 2)
                        {
                            year += year < 50 ? 2000 : 1900;
                        }
                        else if (m.Groups[3].Value.Length == 3)
                        {
                            year += 1900;
                        }
                        DateTimeOffset parsed = new DateTimeOffset(year, month, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture),
                            int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture),
                            m.Groups[6].Success ? int.Parse(m.Groups[6].Value, CultureInfo.InvariantCulture) : 0, ZoneOffset(m.Groups[7].Value));
                        result = parsed.LocalDateTime;
                        return true;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            DateTimeOffset loose;
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out loose))
            {
                result = loose.LocalDateTime;
                return true;
            }
            return false;
        }

        private static TimeSpan ZoneOffset(string zone)
        {
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
            {
                TimeSpan offset = new TimeSpan(int.Parse(zone.Substring(1, 2), CultureInfo.InvariantCulture), int.Parse(zone.Substring(3, 2), CultureInfo.InvariantCulture), 0);
                return zone[0] == '-' ? offset.Negate() : offset;
            }
            switch (zone.ToUpperInvariant())
            {
                case "EDT": return TimeSpan.FromHours(-4);
                case "EST":
                case "CDT": return TimeSpan.FromHours(-5);
                case "CST":
                case "MDT": return TimeSpan.FromHours(-6);
                case "MST":
                case "PDT": return TimeSpan.FromHours(-7);
                case "PST": return TimeSpan.FromHours(-8);
                default: return TimeSpan.Zero;
            }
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

        /// <summary>
        /// Adds the addresses of a header value to list (a new list when list is null). Items are
        /// split at commas and semicolons outside quotes, comments and angle brackets; group names
        /// ("name:" ... ";") are dropped.
        /// </summary>
        internal static AddressList Parse(AddressList list, string value)
        {
            if (list == null)
            {
                list = new AddressList();
            }
            foreach (string item in SplitItems(value ?? string.Empty))
            {
                MailboxAddress address = ParseItem(item);
                if (address != null)
                {
                    list.Add(address);
                }
            }
            return list;
        }

        private static List<string> SplitItems(string value)
        {
            List<string> items = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            bool angle = false;
            int comment = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (quoted)
                {
                    if (c == '\\' && i + 1 < value.Length)
                    {
                        current.Append(c).Append(value[++i]);
                        continue;
                    }
                    if (c == '"')
                    {
                        quoted = false;
                    }
                }
                else if (comment > 0)
                {
                    if (c == '(')
                    {
                        comment++;
                    }
                    else if (c == ')')
                    {
                        comment--;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == '(')
                {
                    comment = 1;
                }
                else if (c == '<')
                {
                    angle = true;
                }
                else if (c == '>')
                {
                    angle = false;
                }
                else if (!angle && (c == ',' || c == ';'))
                {
                    items.Add(current.ToString());
                    current.Length = 0;
                    continue;
                }
                else if (!angle && c == ':')
                {
                    // A group name ends here; its members follow.
                    current.Length = 0;
                    continue;
                }
                current.Append(c);
            }
            items.Add(current.ToString());
            return items;
        }

        private static MailboxAddress ParseItem(string item)
        {
            item = item.Trim();
            if (item.Length == 0)
            {
                return null;
            }
            int open = IndexOutsideQuotes(item, '<');
            if (open >= 0)
            {
                int close = item.IndexOf('>', open + 1);
                string address = (close < 0 ? item.Substring(open + 1) : item.Substring(open + 1, close - open - 1)).Trim();
                string name = Unquote(item.Substring(0, open).Trim());
                return new MailboxAddress(Mime.DecodeWords(name), address);
            }
            // Old form: address (Name).
            Match m = Regex.Match(item, @"^([^\s(]+)\s*\((.*)\)\s*$");
            if (m.Success)
            {
                return new MailboxAddress(Mime.DecodeWords(m.Groups[2].Value.Trim()), m.Groups[1].Value);
            }
            return new MailboxAddress(Unquote(item));
        }

        private static int IndexOutsideQuotes(string text, char wanted)
        {
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted && c == '\\')
                {
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == wanted)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string Unquote(string text)
        {
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                StringBuilder result = new StringBuilder();
                for (int i = 1; i < text.Length - 1; i++)
                {
                    if (text[i] == '\\' && i + 1 < text.Length - 1)
                    {
                        i++;
                    }
                    result.Append(text[i]);
                }
                return result.ToString();
            }
            return text;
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
