// Stand-in for Aspose.Email (namespace Aspose.Email.Mapi) in this project: the licensed library
// is not available here. Only the members the library code calls are provided. The items simply
// keep what they are given so that it can be read back.
using System;
using System.Collections.Generic;

namespace Aspose.Email.Mapi
{
    public enum MapiRecipientType { MAPI_TO = 1 }

    public enum MapiCalendarBusyStatus { Free = 0, Tentative = 1, Busy = 2, OutOfOffice = 3 }

    public enum BodyContentType { PlainText = 0, Html = 1, Rtf = 2 }

    public class MapiRecipient
    {
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public MapiRecipientType RecipientType { get; set; }
    }

    public class MapiRecipientCollection : List<MapiRecipient>
    {
        public void Add(string address, string displayName, MapiRecipientType recipientType)
        {
            Add(new MapiRecipient { EmailAddress = address, DisplayName = displayName, RecipientType = recipientType });
        }
    }

    public class MapiAttachment
    {
        public string LongFileName { get; set; }
        public byte[] BinaryData { get; set; }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
        public void Add(string name, byte[] data)
        {
            Add(new MapiAttachment { LongFileName = name, BinaryData = data });
        }
    }

    public class MapiTaskUsers
    {
        public string Owner { get; set; }
    }

    /// <summary>What a calendar item and a task share: recipients, attachments, subject and one body.</summary>
    public abstract class MapiMessageItemBase
    {
        public MapiRecipientCollection Recipients { get; } = new MapiRecipientCollection();
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();
        public string Subject { get; set; }
        public string Body { get; private set; }
        public BodyContentType BodyType { get; private set; }

        /// <summary>Keeps the body and its type; a later call replaces both.</summary>
        public void SetBodyContent(string content, BodyContentType contentType)
        {
            Body = content;
            BodyType = contentType;
        }
    }

    public class MapiCalendar : MapiMessageItemBase
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Location { get; set; }
        public MapiCalendarBusyStatus BusyStatus { get; set; }
    }

    public class MapiTask : MapiMessageItemBase
    {
        public DateTime ReminderTime { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public MapiTaskUsers Users { get; } = new MapiTaskUsers();
    }
}
