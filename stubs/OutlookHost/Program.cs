// Stand-in for Outlook, the host program, which is not here: it does Outlook's part and no more.
// OutlookHost.exe SESSION VERB [ARGS] loads the session file, starts the add-in as Outlook does, does the verb
// as a user would in Outlook, then shuts the add-in down:
//   options                  opens the Options dialog until OK or Cancel
//   new STORE                opens a new message while the current folder is in the store STORE
//   reply STORE SUBJECT      opens a reply to a received message with that subject in STORE
using System;
using Extensibility;
using RightFrom2010_shared;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OutlookHost.exe SESSION options | new STORE | reply STORE SUBJECT");
                return 1;
            }

            Outlook.Application oOutlook = new Outlook.Application(args[0]);
            Connect oConnect = new Connect();
            Array custom = new object[0];
            oConnect.OnConnection(oOutlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            oConnect.OnStartupComplete(ref custom);

            int iExitCode = DoVerb(oOutlook, args);

            oConnect.OnBeginShutdown(ref custom);
            oConnect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            return iExitCode;
        }

        private static int DoVerb(Outlook.Application oOutlook, string[] args)
        {
            string sVerb = args[1];
            if (sVerb == "options" && args.Length == 2)
            {
                new Outlook.OptionsDialog(oOutlook).ShowDialog();
                return 0;
            }

            if (!((sVerb == "new" && args.Length == 3) || (sVerb == "reply" && args.Length == 4)))
            {
                Console.Error.WriteLine("Unknown verb: " + string.Join(" ", args, 1, args.Length - 1));
                return 1;
            }

            Outlook.Store oStore = null;
            foreach (Outlook.Store oStoreItem in oOutlook.GetNamespace("MAPI").Stores)
            {
                if (oStoreItem.DisplayName == args[2])
                {
                    oStore = oStoreItem;
                }
            }
            if (oStore == null)
            {
                Console.Error.WriteLine("Unknown store: " + args[2]);
                return 1;
            }

            oOutlook.ActiveExplorer().CurrentFolder = oStore.GetRootFolder();
            Outlook.MailItem oMailItem = (Outlook.MailItem)oOutlook.CreateItem(Outlook.OlItemType.olMailItem);
            if (sVerb == "reply")
            {
                oMailItem.Subject = args[3];
                oMailItem.Sent = true;
                oMailItem = oMailItem.Reply();
            }
            oOutlook.Inspectors.Add(oMailItem);
            oMailItem.Display();

            object oName = oMailItem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0042001F");
            object oAddress = oMailItem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x0065001F");
            Console.WriteLine("From: " + (oName == null ? "" : oName + " <" + oAddress + ">"));
            Console.WriteLine("Subject: " + oMailItem.Subject);
            Console.WriteLine(oMailItem.HTMLBody);
            return 0;
        }
    }
}
