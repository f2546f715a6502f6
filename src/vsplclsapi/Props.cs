using System.IO;
using a;

namespace vsplclsapi
{
    /// <summary>
    /// Names, markers and settings used by the 2010 and 2013-2019 loaders. A member that stands
    /// where the parallel loaders call a ConversionHelpers accessor takes that accessor's value;
    /// the others are plain values chosen for their use.
    /// </summary>
    public static class Props
    {
        // ---- Twins of ConversionHelpers accessors ----

        public static readonly string NO_STRING = ConversionHelpers.fi();
        public static readonly string S_MESSAGES = ConversionHelpers.qd();
        public static readonly string MESSAGE_HEADER_TABLE = ConversionHelpers.pm();
        public static readonly string S_2010_VERSION = ConversionHelpers.fp();
        public static readonly string FOLDERS = ConversionHelpers.xg();
        public static readonly string HEADER_EFBB = ConversionHelpers.xh();
        public static readonly string HEADER_PARENT_FOLDER_ID = ConversionHelpers.xi();
        public static readonly string MAILBOX_NUMBER = ConversionHelpers.xj();
        public static readonly string DISPLAY_NAME = ConversionHelpers.mp();
        public static readonly string FOLDER_TYPE = ConversionHelpers.xk();
        public static readonly string UNDER_SCORE = ConversionHelpers.xl();
        public static readonly string HEADER_FROM = ConversionHelpers.zh();
        public static readonly string COMMA_STR = ConversionHelpers.ge();
        public static readonly string SHORT_DATE_FORMAT = ConversionHelpers.ln();
        // aaq(): 2013+ times are read as the hex of their 8 stored bytes (ft() mode, and ImportMessage's own scan reads FILETIMEs from 8 bytes); ln() is the 2003-2010 decimal form.
        public static readonly string MESSAGE_DATE_FORMAT = ConversionHelpers.aaq();
        public static readonly string DAMAGED = ConversionHelpers.zw();
        public static readonly string ROW_MESSAGE_FOLDER_ID = ConversionHelpers.wu();
        // qe(): the only index whose key can be an integer; pn() keys also go through HexToBytes in ExportTableToFile, tk()/tq() keys are 16-hex attachment ids.
        public static readonly string FILTER_DAMAGED = ConversionHelpers.qe();

        // Folder-name clean-up tokens, in the order of the other loaders' lists.
        public static readonly string DOUBLE_A_SYMBOL = ConversionHelpers.xa();
        public static readonly string GT_STRING = ConversionHelpers.gb();
        public static readonly string LESS_THAN_STR = ConversionHelpers.gd();
        public static readonly string HEADER_EFFS = ConversionHelpers.tn();
        public static readonly string DOUBLE_AT_SYMBOL = ConversionHelpers.xb();
        public static readonly string DOUBLE_AMP = ConversionHelpers.xc();
        public static readonly string DOUBLE_DOWNARROW = ConversionHelpers.te();
        public static readonly string BACK_QUOTES = ConversionHelpers.xd();
        public static readonly string HTML_HTTP_SYMBOL = ConversionHelpers.xe();

        // ---- Column names of the 2010 header table (HEADER_2010_COLUMN) ----

        public const string MESSAGE_ENTRY_ID = "MESSAGE_ENTRY_ID";
        public const string MESSAGE_CLASS_STR = "MESSAGE_CLASS_STR";
        public const string SENDER_EMAIL_ADDRESS = "SENDER_EMAIL_ADDRESS";
        public const string MESSAGE_ATTACHMENTS = "MESSAGE_ATTACHMENTS";
        public const string MESSAGE_SENDER = "MESSAGE_SENDER";
        public const string MESSAGE_SENDER_ADDRESS = "MESSAGE_SENDER_ADDRESS";
        public const string MESSAGE_SENDER_NAME = "MESSAGE_SENDER_NAME";
        public const string FILE_UNDER = "FILE_UNDER";
        public const string MESSAGE_CLIENT_SUBMIT_TIME = "MESSAGE_CLIENT_SUBMIT_TIME";
        public const string MESSAGE_DELIVERY_TIME = "MESSAGE_DELIVERY_TIME";
        public const string LAST_MODIFICATION_TIME = "LAST_MODIFICATION_TIME";
        public const string MESSAGE_SUBJECT_NW = "MESSAGE_SUBJECT_NW";
        public const string MESSAGE_SUBJECT = "MESSAGE_SUBJECT";
        public const string NORMALIZED_SUBJECT = "NORMALIZED_SUBJECT";
        public const string MESSAGE_BODY = "MESSAGE_BODY";
        public const string EXTRACTED_TEXT = "EXTRACTED_TEXT";
        public const string CREATION_TIME = "CREATION_TIME";

        // ---- Column names of the 2013-2019 message table (HEADER_2013_COLUMN) ----

        public const string ROW_MESSAGE_CLASS = "ROW_MESSAGE_CLASS";
        public const string ROW_MESSAGE_ENTRYID = "ROW_MESSAGE_ENTRYID";
        public const string ROW_MESSAGE_ATTACHMENT = "ROW_MESSAGE_ATTACHMENT";
        public const string ROW_MESSAGE_SENDER_EMAIL_ADDRESS = "ROW_MESSAGE_SENDER_EMAIL_ADDRESS";
        public const string ROW_MESSAGE_TRANSPORT_HEADERS = "ROW_MESSAGE_TRANSPORT_HEADERS";
        public const string ROW_MESSAGE_TO = "ROW_MESSAGE_TO";
        public const string ROW_MESSAGE_CONTENT_HW = "ROW_MESSAGE_CONTENT_HW";
        public const string ROW_MESSAGE_SENT_TIMELOCAL = "ROW_MESSAGE_SENT_TIMELOCAL";
        public const string ROW_MESSAGE_SENT_TIMEGMT = "ROW_MESSAGE_SENT_TIMEGMT";
        public const string ROW_MESSAGE_CREATION_TIME = "ROW_MESSAGE_CREATION_TIME";

        // ---- Header names in the 2013-2019 header text (case-sensitive look-up) ----

        public const string HEADER_SUBJECT = "Subject";
        public const string HEADER_EX = "To";
        /// <summary>Read into message_cc, so it names the Cc header.</summary>
        public const string HEADER_CONTENT_TYPE = "Cc";
        /// <summary>Read into message_bcc, so it names the Bcc header.</summary>
        public const string HEADER_CREATED_DATE = "Bcc";
        /// <summary>HEADER_EX lower-cased: the header whose value the merged To list replaces.</summary>
        public const string HEADER_FROM_2LC = "to";

        // ---- Excluded message classes ----
        // The names read like ordinary mail classes, but both listings drop what matches, so the
        // values are hidden and system item classes: ordinary mail, appointments, tasks and
        // contacts are kept. The last two are matched as substrings.

        public const string MSG_NOTE = "IPM.Microsoft.FolderDesign.NamedView";
        public const string MSG_NOTE_REMOTE_NOTE = "IPM.Microsoft.WunderBar.Link";
        public const string MSG_NOTE_REMOTE_POST = "IPM.Microsoft.WunderBar.SFInfo";
        public const string MSG_NOTE_REPORT = "IPM.Microsoft.ScheduleData.FreeBusy";
        public const string MSG_NOTE_SMIME = "IPM.Rule.Message";
        public const string MSG_REPORT = "IPM.Rule.Version2.Message";
        public const string MSG_REPORT_AUTO_FORWARD = "IPM.ExtendedRule.Message";
        public const string MSG_REPORT_AUTO_FORWARD_SMIME = "IPM.Configuration.CategoryList";
        public const string MSG_REPORT_AUTO_REPLY = "IPM.Configuration.WorkHours";
        public const string MSG_REPORT_AUTO_REPLY_SMIME = "IPM.Configuration.Calendar";
        public const string MSG_REPORT_DELIVERY = "IPM.Configuration.Autocomplete";
        public const string MSG_REPORT_DELIVERY_SMIME = "IPM.Configuration.AvailabilityOptions";
        public const string MSG_REPORT_ENCRYPTION = "IPM.Configuration.OWA.UserOptions";
        public const string MSG_REPORT_SMIME = "IPM.Configuration.MRM";
        public const string MSG_SCHEDULE_MR = "IPM.Sharing.Binding.In";
        public const string MSG_SMIME = "IPM.Sharing.Binding.Out";
        public const string MSG_SMIME_SIGNED = "IPM.Sharing.Index.In";
        public const string MSG_STUB = "IPM.Sharing.Index.Out";
        public const string MSG_STUB_64KB = "IPM.Note.Rules.OofTemplate.Microsoft";
        public const string MSG_STUBP256NOATTACH = "IPM.Note.Rules.ExternalOofTemplate.Microsoft";
        public const string MSG_VOICENOTIFICATION = "IPM.Note.Rules.ReplyTemplate.Microsoft";
        public const string MSG_CLASS_OTHER_A = "IPC.MS.Outlook.AgingProperties";
        public const string MSG_CLASS_OTHER_B = "IPC.MS.REN.USERFOLDERS";
        public const string MSG_VOICENOTIFICATION_RULES_UN = "IPM.Configuration.";
        public const string MSG_NOTE_RULES_V = "IPM.Note.Rules.";

        // ---- Mailbox detection (AddMailbox) ----
        // Root folders with these names are never mailboxes.

        public const string ROOT_MAILBOX_STR_ENTRY = "Root - Mailbox";
        public const string ROOT_MAILBOX_STR = "Root Mailbox";
        public const string ROOT_MAILBOX_STR_EN = "Top of Information Store";
        // Parent folder ids (hex text, as BytesToHex writes it) that mark a mailbox's own folder,
        // besides an empty parent id.
        public const string HEADER_EFEE = "EFEE";
        public const string HEADER_EFFE = "EFFE";
        public const string HEADER_EFFF = "EFFF";
        public const string HEADER_EFEF = "EFEF";

        // ---- Empty text, separators and markers (address and subject extraction) ----

        public const string V_STRING_EMPTY = "";
        public const string STRING_SEMICOLON = ";";
        public const string AT_SYM = "@";
        public const string LESS_THAN_SEPARATOR = "<";
        public const string GREATER_THAN_SEPARATOR = ">";
        public const string STRING_QUOTE = "\"";
        public const string EMAIL_ADDRESS_SEPARATOR = "\r\n\r\n";
        public const string HEADER_EFF = "\0\0";
        /// <summary>Marks HTML text: such pieces hold no addresses, and their subject lies in the title.</summary>
        public const string EMAIL_SKIP_MARKER = "<html";
        public const string EMAIL_SPLIT_SEPARATOR = ",";
        public const string AMP_SEPARATOR = "&";
        public const string URL_SEPARATOR = "/";
        public const string EMAIL_PART_SKIP_MARKER = "cid:";
        public const string EMAIL_NEW_LINE = "<br>";
        public const string TD_STRING_NEW_LINE = "\n";
        public const string EMAIL_TABS = "<td>";
        public const string TD_STRING_TAB = "\t";
        public const string BACK_SLASH_NEW_LINE = "\n";
        public const string BACK_SLASH_R = "\r";
        public const string TAB_URL_SEPARATOR = " ";
        public const string TAB_STRING_TAB = "\t";
        public const string STRING_AT = "SMTP:";
        public const string HTTP_LINK = "mailto:";
        /// <summary>Must not be empty: the subject loop cuts at it until none is left.</summary>
        public const string BACK_SLASH_N = "\n";
        public const string BACK_SLASH_RN = "\r\n";
        public const string BACK_SLASH_N_OPTIONAL = "\n\n";
        public const string TAB_STRING_NEW_LINE = "\t\n";
        public const string BACK_SLASH_NDOT = "\n.";
        public const string EM_HTML_HEADER = "<title>";
        public const string CONTENT_TYPE_HEADER = "</title>";
        public const string R_STRING_NEW_LINE = "\r";

        // ---- Subject and sender text ----

        public const string AMP_RE_COLON_LC = "re:";
        public const string AMP_RE_SPACE = "RE: ";
        public const string AMP_RE_COLON = "RE:";
        public const string AMP_RE = "Re:";
        /// <summary>Replaces "RE: " in subjects; empty, because a line break would split the subject line.</summary>
        public const string NEW_LINE = "";
        public const string HTML_LINE = " - ";
        public const string SENDER_NAME_START = " (";
        public const string SENDER_NAME_END = ")";

        // ---- Log file ----

        /// <summary>The log file WriteLog opens when no log file path is set.</summary>
        public static readonly string NR_XML_DIR_PATH = Path.Combine(Path.GetTempPath(), "Esedb.Mailbox.log");
        /// <summary>Format of a log entry; {0} is the status.</summary>
        public const string TIMESPAMP_STD = "{0}";
        public const string STACK_TRACE = "----------------------------------------";

        // ---- Header-dump tool (esentutl /mh; stubs/esentutl stands in for it) ----

        public const string PYG_PROCESS = "esentutl.exe";
        public const string PYG_OPTION_ARGS = "/mh \"";
        public const string PYG_RECURSIVE = "\"";
        public const string PYG_FILE_SIZE = "cbDbPage";
        public const string PYG_SCHEMA_VER = "Format ulVersion";
    }
}
