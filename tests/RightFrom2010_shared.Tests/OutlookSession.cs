using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Win32;
using RightFrom2010_shared;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RightFrom2010_shared.Tests
{
    // The sample session and signatures, for a profile of the tests' own, with the add-in started as Outlook starts it.
    internal static class OutlookSession
    {
        public static readonly string sConfigFolder = Path.Combine(Path.GetTempPath(), "RightFrom2010_shared.Tests");
        /// <summary>
        /// ConnectTests builds the expected image src of a signature from this string.
        /// </summary>
        public static readonly string sSignaturesFolder = sConfigFolder + "\\Microsoft\\Signatures";
        private const string sProfile = "RightFromTests";

        public static Outlook.Application Start(string sVersion = "14.0.7015.1000")
        {
            if (Directory.Exists(sConfigFolder))
            {
                // Deleted recursively so that signatures left by an earlier test cannot remain
                // among the fresh copies.
                Directory.Delete(sConfigFolder, true);
            }
            string sSamples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Signatures");
            foreach (string sFile in Directory.GetFiles(sSamples, "*", SearchOption.AllDirectories))
            {
                // Cutting the sample root and its separator keeps the relative path, so that
                // Signatures/Sales_files/image001.png is copied to
                // Microsoft/Signatures/Sales_files/image001.png under sConfigFolder.
                string sCopy = Path.Combine(sConfigFolder, "Microsoft", "Signatures", sFile.Substring(sSamples.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(sCopy));
                File.Copy(sFile, sCopy);
            }
            // On Mono the ApplicationData folder follows XDG_CONFIG_HOME, so Microsoft\Signatures
            // under that folder resolves to the copies just made.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sConfigFolder);

            // Both the version 14 key and the requested version's key are removed, so a profile
            // left by a test of the other version cannot linger; for version 14 this is the same
            // key twice. With false, a key that is not there does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(ProfileKeyName("14"), false);
            Registry.CurrentUser.DeleteSubKeyTree(ProfileKeyName(sVersion), false);
            XDocument oSession = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session.xml"));
            oSession.Root.SetAttributeValue("Profile", sProfile);
            oSession.Root.SetAttributeValue("Version", sVersion);
            string sSessionFile = Path.Combine(sConfigFolder, "session.xml");
            oSession.Save(sSessionFile);
            // The constructor writes the profile for sProfile under the key that ProfileKeyName
            // gives for sVersion.
            return new Outlook.Application(sSessionFile);
        }

        /// <summary>
        /// Uses the same order of calls as the host's Main: OnConnection, then OnStartupComplete.
        /// </summary>
        public static Connect Connect(Outlook.Application oOutlook)
        {
            Connect oConnect = new Connect();
            Array custom = new object[0];
            oConnect.OnConnection(oOutlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            oConnect.OnStartupComplete(ref custom);
            return oConnect;
        }

        public static Outlook.MailItem NewMail(Outlook.Application oOutlook)
        {
            return (Outlook.MailItem)oOutlook.CreateItem(Outlook.OlItemType.olMailItem);
        }

        // The user opens the item in an inspector while the explorer's current folder is in the store.
        public static Outlook.MailItem Open(Outlook.Application oOutlook, string sStore, Outlook.MailItem oMailItem)
        {
            // Store gives null for an unknown store name, so an unknown name ends in a
            // NullReferenceException here.
            oOutlook.ActiveExplorer().CurrentFolder = Store(oOutlook, sStore).GetRootFolder();
            oOutlook.Inspectors.Add(oMailItem);
            // Display raises the item's Open event. The item is added to Inspectors first, which
            // is the same order the host uses.
            oMailItem.Display();
            return oMailItem;
        }

        public static Outlook.Store Store(Outlook.Application oOutlook, string sStore)
        {
            foreach (Outlook.Store oStore in oOutlook.GetNamespace("MAPI").Stores)
            {
                // Matches the exact, case-sensitive display name and returns the first match.
                if (oStore.DisplayName == sStore)
                {
                    return oStore;
                }
            }
            return null;
        }

        // Kept as the page's Apply keeps them: on the store's section of the profile.
        public static void SetCustomSignatures(Outlook.Application oOutlook, string sStore, string sNewSig, string sRFSig)
        {
            string sStoreID = Store(oOutlook, sStore).StoreID;
            // The profile key is opened read-only, because only its sections are written.
            RegistryKey rkProfile = Registry.CurrentUser.OpenSubKey(ProfileKeyName(oOutlook.Version));
            foreach (string sSection in rkProfile.GetSubKeyNames())
            {
                RegistryKey rkSection = rkProfile.OpenSubKey(sSection, true);
                byte[] bta = rkSection.GetValue("01020fff") as byte[];
                if (bta != null && BitConverter.ToString(bta).Replace("-", "") == sStoreID)
                {
                    // An empty name is written as just the terminating NUL, two bytes, rather than
                    // removed.
                    rkSection.SetValue("New Signature", Encoding.Unicode.GetBytes(sNewSig + "\0"), RegistryValueKind.Binary);
                    rkSection.SetValue("Reply-Forward Signature", Encoding.Unicode.GetBytes(sRFSig + "\0"), RegistryValueKind.Binary);
                }
                rkSection.Close();
            }
            rkProfile.Close();
        }

        public static string From(Outlook.MailItem oMailItem, string sPropTag)
        {
            // Returns null when no such property is set on the item.
            return (string)oMailItem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/" + sPropTag);
        }

        private static string ProfileKeyName(string sVersion)
        {
            string sMajor = sVersion.Split('.')[0];
            if (int.Parse(sMajor) > 14)
            {
                return @"Software\Microsoft\Office\" + sMajor + @".0\Outlook\Profiles\" + sProfile;
            }
            return @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfile;
        }
    }
}
