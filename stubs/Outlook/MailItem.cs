// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): a mail item kept in memory.
// Only the members that the add-in and the stand-in host call.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);

    public class MailItem
    {
        private NameSpace oNS = null;

        public event ItemEvents_10_OpenEventHandler Open;

        internal MailItem(NameSpace oSession)
        {
            oNS = oSession;
            Subject = "";
            HTMLBody = "";
            EntryID = "";
            Recipients = new Recipients(oSession);
            PropertyAccessor = new PropertyAccessor();
            // A new conversation's index: a reserved byte, five bytes of the time and a GUID, 22 bytes.
            byte[] btaTime = BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc());
            ConversationIndex = "01" + BitConverter.ToString(btaTime, 3, 5).Replace("-", "") +
                                BitConverter.ToString(Guid.NewGuid().ToByteArray()).Replace("-", "");
        }

        public string Subject { get; set; }

        public string HTMLBody { get; set; }

        public string ConversationIndex { get; private set; }

        // Empty until the item is saved.
        public string EntryID { get; private set; }

        // The host marks a received message as sent.
        public bool Sent { get; set; }

        public Recipients Recipients { get; private set; }

        public PropertyAccessor PropertyAccessor { get; private set; }

        public void Display()
        {
            bool blhCancel = false;
            // Outlook's Display also opens an inspector window. This stub only raises Open, so
            // callers add the item to Inspectors themselves.
            if (Open != null)
            {
                Open(ref blhCancel);
            }
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(EntryID))
            {
                EntryID = BitConverter.ToString(Guid.NewGuid().ToByteArray()).Replace("-", "");
            }
        }

        // A reply continues the conversation: its index is this one's and a 5-byte child block.
        public MailItem Reply()
        {
            MailItem oReply = new MailItem(oNS);
            oReply.Subject = "RE: " + Subject;
            byte[] btaBlock = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
            oReply.ConversationIndex = ConversationIndex + BitConverter.ToString(btaBlock, 0, 5).Replace("-", "");
            return oReply;
        }
    }

    public class PropertyAccessor
    {
        private Dictionary<string, object> oProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void SetProperty(string SchemaName, object Value)
        {
            oProperties[SchemaName] = Value;
        }

        // null where the property is not set.
        public object GetProperty(string SchemaName)
        {
            // Outlook raises an error for a property that cannot be found.
            object oValue = null;
            oProperties.TryGetValue(SchemaName, out oValue);
            return oValue;
        }

        public object StringToBinary(string Value)
        {
            byte[] bta = new byte[Value.Length / 2];
            for (int i = 0; i < bta.Length; i++)
            {
                bta[i] = Convert.ToByte(Value.Substring(i * 2, 2), 16);
            }
            return bta;
        }
    }
}
