// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): Outlook, the host program, is not here.
// Plain classes with only the members that the add-in and the stand-in host call, doing their work in memory.
// The session they serve is loaded from a session file (Session.cs).
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_OptionsPagesAddEventHandler(PropertyPages Pages);

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public enum OlItemType
    {
        olMailItem = 0
    }

    public partial class Application
    {
        private NameSpace oNS = null;

        public event ApplicationEvents_11_OptionsPagesAddEventHandler OptionsPagesAdd;

        public string Version { get; private set; }

        public Explorers Explorers { get; private set; }

        public Inspectors Inspectors { get; private set; }

        /// <summary>
        /// The argument is ignored and the session's namespace comes back for any value, while
        /// Outlook supports only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string Type)
        {
            return oNS;
        }

        public Explorer ActiveExplorer()
        {
            return Explorers.oExplorer;
        }

        /// <summary>
        /// Always a MailItem whatever ItemType is, unlike Outlook, which creates an item of the
        /// type asked for.
        /// </summary>
        public object CreateItem(OlItemType ItemType)
        {
            return new MailItem(oNS);
        }

        internal void RaiseOptionsPagesAdd(PropertyPages oPages)
        {
            if (OptionsPagesAdd != null)
            {
                OptionsPagesAdd(oPages);
            }
        }
    }

    public class Explorers
    {
        internal Explorer oExplorer = new Explorer();

        public int Count
        {
            get { return 1; }
        }
    }

    public class Explorer
    {
        public MAPIFolder CurrentFolder { get; set; }
    }

    public class MAPIFolder
    {
        public Store Store { get; internal set; }
    }

    public class Inspectors
    {
        private List<Inspector> oInspectors = new List<Inspector>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public int Count
        {
            get { return oInspectors.Count; }
        }

        public Inspector Add(object Item)
        {
            Inspector oInspector = new Inspector();
            oInspector.CurrentItem = Item;
            oInspectors.Add(oInspector);
            if (NewInspector != null)
            {
                NewInspector(oInspector);
            }
            return oInspector;
        }
    }

    public class Inspector
    {
        public object CurrentItem { get; internal set; }
    }
}
