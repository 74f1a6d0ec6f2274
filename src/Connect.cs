/*
 * Makes Outlook set the sender and add a signature when a new, unsent mail item is opened from a
 * folder in an Exchange mailbox store. OnConnection keeps the application, MAPI namespace and
 * stores. OnStartupComplete works out the version and signatures folder, keeps the active
 * explorer, and hooks OptionsPagesAdd and NewInspector. NewInspector tracks one unsent mail item
 * and hooks its Open event; Open calls HandleItem for items without an entry ID. HandleItem
 * decodes an address from the store ID, finds a signature name in per-profile registry keys, and
 * ConvertSignature1 turns that name into HTML.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Extensibility;

namespace RightFrom2010_shared
{
    [ProgId("RightFrom2010_shared.Connect")]
    [Guid("62E31534-A241-4A12-A34F-558C6D2C7699")]
    public partial class Connect : IDTExtensibility2
    {
        /// <summary>
        /// Host application. OnConnection sets it to null when there are neither explorers nor
        /// inspectors, and then OnStartupComplete skips all of its setup.
        /// </summary>
        private Outlook.Application oOutlook = null;
        /// <summary>
        /// The one mail item being tracked. NewInspector replaces it through ReleaseMailItem, and
        /// Open, HandleItem and ReplaceFrom all act on it.
        /// </summary>
        private Outlook.MailItem oMailItem = null;
        private Outlook.MailItem oMailItemSig = null;

        /// <summary>
        /// Major version as text, used in registry paths. It stays "14" if the version can't be
        /// read.
        /// </summary>
        private string sOLVersion = "14";
        /// <summary>
        /// Numeric form of sOLVersion. Values above 14 put profile keys under
        /// Office\&lt;ver&gt;.0\Outlook instead of the Windows Messaging Subsystem root.
        /// </summary>
        private int iOLVersion = 14;

        /// <summary>
        /// Explorer that is active at startup. HandleItem reads its current folder's store each
        /// time an item opens, to decide which mailbox the item belongs to.
        /// </summary>
        private Outlook.Explorer oExplorer = null;
        private Outlook.NameSpace oNS = null;
        private Outlook.Stores oStores = null;
        /// <summary>
        /// Kept so that the same collection can be unsubscribed in OnDisconnection.
        /// </summary>
        private Outlook.Inspectors oInspectors = null;

        /// <summary>
        /// Full path of the signatures folder: the roaming application-data folder, then
        /// "Microsoft", then the name from GetSigFolderName. ConvertSignature1 reads every
        /// signature file from here.
        /// </summary>
        private string sSignaturesFolder = null;

        private Object missing = Type.Missing;


        public Connect()
        {
     
        }

        /// <summary>
        /// Runs first and takes the host object as the Outlook application. Each later step has its
        /// own empty catch, so a failure leaves the later fields null instead of stopping the load.
        /// </summary>
        public void OnConnection(Object application, ext_ConnectMode connectMode, Object addInInst, ref System.Array custom)
        {
            try
            {
                oOutlook = (Outlook.Application)application;
            }
            catch { }

            if (oOutlook != null)
            {
                try
                {
                    // If the reference is dropped here, GetNamespace throws into its catch, so oNS
                    // and oStores stay null too.
                    if (oOutlook.Explorers.Count < 1 && oOutlook.Inspectors.Count < 1) oOutlook = null;
                }
                catch { }

                try
                {
                    oNS = oOutlook.GetNamespace("MAPI");
                }
                catch { }

                try
                {
                    oStores = oNS.Stores;
                }
                catch { }
            }
        }

        /// <summary>
        /// Undoes OnStartupComplete: it releases the tracked item, removes both event handlers and
        /// then clears the COM references.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            ReleaseMailItem();

            if (oInspectors != null)
            {
                try
                {
                    oInspectors.NewInspector -= new Outlook.InspectorsEvents_NewInspectorEventHandler(oInspectors_NewInspector);
                }
                catch { }
                oInspectors = null;
            }

            if (oOutlook != null)
            {
                try
                {
                    oOutlook.OptionsPagesAdd -= new Outlook.ApplicationEvents_11_OptionsPagesAddEventHandler(oOutlook_OptionsPagesAdd);
                }
                catch { }
            }

            oExplorer = null;
            oStores = null;
            oNS = null;
            oOutlook = null;
        }

        public void OnStartupComplete(ref System.Array custom)
        {
            if (oOutlook != null)
            {
                try
                {
                    // Takes the first two characters, e.g. "14.0.7015" gives "14"; a one-digit
                    // major such as "9.0" gives "9." and the dot is cut. If parsing fails,
                    // TryParse sets iOLVersion to 0, which takes the Windows Messaging Subsystem
                    // branch.
                    sOLVersion = oOutlook.Version.Substring(0, 2);
                    if (sOLVersion.EndsWith(".")) { sOLVersion = sOLVersion.Substring(0, 1); }
                    int.TryParse(sOLVersion, out iOLVersion);
                }
                catch { }

                // Runs even if reading the version failed, in which case the default "14" is used
                // for the registry lookup.
                sSignaturesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\" + GetSigFolderName(sOLVersion);

                try
                {
                    oExplorer = oOutlook.ActiveExplorer();
                }
                catch { }

                try
                {
                    // Each subscription has its own try, so failing to hook one event doesn't stop
                    // the other.
                    oOutlook.OptionsPagesAdd += new Outlook.ApplicationEvents_11_OptionsPagesAddEventHandler(oOutlook_OptionsPagesAdd);
                }
                catch { }

                try
                {
                    oInspectors = oOutlook.Inspectors;
                    oInspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(oInspectors_NewInspector);
                }
                catch { }
            }
        }

        /// <summary>
        /// Fires for every new inspector window. Only mail items are tracked, and only when they
        /// are unsent; if Sent can't be read, the item counts as sent and is ignored. A tracked
        /// item replaces the previous one, whose Open handler is removed first, so at most one item
        /// is hooked at a time.
        /// </summary>
        private void oInspectors_NewInspector(Outlook.Inspector Inspector)
        {
            Outlook.MailItem oItem = null;

            try
            {
                oItem = Inspector.CurrentItem as Outlook.MailItem;
            }
            catch { }

            if (oItem != null)
            {
                bool blhSent = true;

                try
                {
                    blhSent = oItem.Sent;
                }
                catch { }

                if (!blhSent)
                {
                    ReleaseMailItem();
                    oMailItem = oItem;

                    try
                    {
                        oMailItem.Open += new Outlook.ItemEvents_10_OpenEventHandler(oMailItem_Open);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Detaches the Open handler and forgets the item. It does nothing when no item is tracked,
        /// so it can be called repeatedly.
        /// </summary>
        private void ReleaseMailItem()
        {
            if (oMailItem != null)
            {
                try
                {
                    oMailItem.Open -= new Outlook.ItemEvents_10_OpenEventHandler(oMailItem_Open);
                }
                catch { }
                oMailItem = null;
            }
        }

        public void OnAddInsUpdate(ref System.Array custom)
        {
 

        }

        /// <summary>
        /// Sets the tracked item's sender to the given address. It adds the address as a temporary
        /// recipient and resolves it to get its address entry. It copies that entry's address, its
        /// name, the type "EX" and its entry ID into MAPI properties, then deletes the recipient.
        /// An empty address does nothing. A failed add, a missing entry or an empty ID skips the
        /// property writes.
        /// </summary>
        private void ReplaceFrom(string sCurFrom)
        {
            if (!string.IsNullOrEmpty(sCurFrom))
            {
                string sSubject = oMailItem.Subject;
                // The subject gets the prefix whenever an address is given, before any of the
                // later steps that can fail.
                oMailItem.Subject = "RightFrom DEMO VERSION " + sSubject;

                Outlook.Recipients oRcs = null;

                try
                {
                     oRcs = oMailItem.Recipients;
                }
                catch { }

                if(oRcs != null)
                {
                    Outlook.Recipient oRc = null;
  
                    try
                    {
                        oRc = oRcs.Add(sCurFrom);
                    }
                    catch { }

                    if (oRc != null)
                    {
                        // Resolving looks the address up so that AddressEntry can supply the ID,
                        // name and address used below.
                        oRc.Resolve();
                        Outlook.AddressEntry oAE = null;
                        try
                        {
                            oAE = oRc.AddressEntry;
                        }
                        catch { }

                        if (oAE != null)
                        {
                            string sEID = null;

                            try
                            {
                                sEID = oAE.ID;
                            }
                            catch { }

                            if (!string.IsNullOrEmpty(sEID))
                            {
                                Outlook.PropertyAccessor oMPA = null;

                                try
                                {
                                    oMPA = oMailItem.PropertyAccessor;
                                    oMPA.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x0065001F", oAE.Address);
                                    oMPA.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x0042001F", oAE.Name);
                                    oMPA.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x0064001F", "EX");
                                    // The entry ID is a hex string, so StringToBinary turns it
                                    // into the binary form this property is written as.
                                    oMPA.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x00410102", oMailItem.PropertyAccessor.StringToBinary(sEID));
                                    oMPA = null;
                                }
                                catch { }
                            }

                            oAE = null;

                        }

                        // The recipient only served to get the address entry, so it is removed
                        // whether or not the properties were written.
                        oRc.Delete();
                        oRc = null;

                    }

                    oRcs = null;
                }

            }
        }

        private void oMailItem_Open(ref bool Cancel)
        {
            string sEntryID = null;

            try
            {
                sEntryID = oMailItem.EntryID;
            }
            catch { }

            // A saved draft opened again already has its From and signature.
            if (string.IsNullOrEmpty(sEntryID))
            {
                HandleItem();
            }
        }

        /// <summary>
        /// Acts only when the explorer's current folder is in a store of type olExchangeMailbox
        /// with a readable store ID. It then sets the sender from that ID, picks a new or
        /// reply/forward signature, and puts the signature HTML in front of the body. If the store
        /// can't be read, the item is left as it is.
        /// </summary>
        private void HandleItem()
        {
            Outlook.Store oStore = null;

            try
            {
                oStore = oExplorer.CurrentFolder.Store;
            }
            catch { }

            if (oStore != null)
            {
                bool blhAdditionalMailbox = false;
                string sStoreID = null;

                try
                {
                    blhAdditionalMailbox = oStore.ExchangeStoreType == Outlook.OlExchangeStoreType.olExchangeMailbox;
                    sStoreID = oStore.StoreID;
                }
                catch { }

                if (blhAdditionalMailbox && !string.IsNullOrEmpty(sStoreID))
                {
                    ReplaceFrom(GetAddressFromID(sStoreID));

                    bool blhReplyForward = false;
                    string sProfileName = null;
                    string sDefaultStoreID = null;

                    try
                    {
                        // A conversation index longer than 44 characters selects the Reply-Forward
                        // Signature registry value instead of New Signature.
                        blhReplyForward = oMailItem.ConversationIndex.Length > 44;
                    }
                    catch { }

                    try
                    {
                        sProfileName = oNS.CurrentProfileName;
                        sDefaultStoreID = oNS.DefaultStore.StoreID;
                    }
                    catch { }

                    // The search is first by this store's own ID among the profile's direct
                    // subkeys. Only when that yields nothing does it fall back to the default
                    // store's ID in the other key layout.
                    string sSignature = GetCustSigsByDeliveryStoreEntryID(sProfileName, sStoreID, blhReplyForward);
                    if (string.IsNullOrEmpty(sSignature) && !string.IsNullOrEmpty(sDefaultStoreID))
                    {
                        sSignature = GetDefSigsByDeliveryStoreEntryID(sProfileName, sDefaultStoreID, blhReplyForward);
                    }

                    if (!string.IsNullOrEmpty(sSignature))
                    {
                        try
                        {
                            // The signature goes before the existing body. An empty result from
                            // ConvertSignature1, such as a missing file, leaves the body as it
                            // was.
                            oMailItem.HTMLBody = ConvertSignature1(sSignature) + oMailItem.HTMLBody;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the hex store ID on "002F", keeps the last non-empty piece and puts "2F" in front
        /// of it. It turns the hex into bytes, reads them as ASCII, and cuts the text at the first
        /// NUL. If there is no "002F" at all, the whole ID is the piece.
        /// </summary>
        private string GetAddressFromID(string sID)
        {
            string sAddress = "";

            string[] sIDa = sID.Split(new[] { "002F" }, StringSplitOptions.RemoveEmptyEntries);

            if (sIDa.Length > 0)
            {
                string sEMail = sIDa[sIDa.Length - 1].Trim();
                sEMail = "2F" + sEMail;
                sIDa = null;
                if (sEMail.Length > 0)
                {
                    sAddress = System.Text.Encoding.ASCII.GetString(StringToByteArray(sEMail));
                    int iPos = sAddress.IndexOf("\0");
                    // A NUL at index 0 is not cut, so the text is then kept whole.
                    if (iPos > 0)
                    {
                        sAddress = sAddress.Substring(0, iPos);
                    }
                }
            }

            return sAddress;
        }

        /// <summary>
        /// Reads the folder name from the Signatures value for the given Office version. A missing
        /// key, a missing value or an empty version gives "Signatures".
        /// </summary>
        private string GetSigFolderName(string sVer)
        {
            //HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Common\General
            
            string sSigFolderName = "";
            if (!string.IsNullOrEmpty(sVer))
            {
                string sSKName = "Software\\Microsoft\\Office\\" + sVer + ".0\\Common\\General";
                RegistryKey rkCurrentUser = Registry.CurrentUser;
                RegistryKey rkSignatures = null;
                try
                {
                    rkSignatures = rkCurrentUser.OpenSubKey(sSKName);
                }
                catch { }

                if (rkSignatures != null)
                {
                    try
                    {
                        // A missing value makes GetValue return null and ToString throw, which the
                        // catch turns into the fallback.
                        sSigFolderName = rkSignatures.GetValue("Signatures").ToString();
                    }
                    catch { }

                    rkSignatures.Close();
                    rkSignatures = null;
                }
            }

            if(string.IsNullOrEmpty(sSigFolderName))
            {
                sSigFolderName = "Signatures";            
            }

            return sSigFolderName;

        }

        /// <summary>
        /// Looks in this profile's 9375CFF0413111d3B88A00104B2A6676 key for the subkey whose
        /// Delivery Store EntryID bytes match the given store ID. It returns that subkey's New
        /// Signature or Reply-Forward Signature text. It returns empty when there is no profile
        /// name, no match or no signature value.
        /// </summary>
        private string GetDefSigsByDeliveryStoreEntryID(string sCurProfileName,string sDeliveryStoreEntryID,bool blhReplyForward)
        {

            string sSignature = "";

            if (!string.IsNullOrEmpty(sCurProfileName))
            {
                bool blhFoundByDSEntryID = false;

                string sDefAccountSettingsKeyNameStart = "Software\\Microsoft\\";

                // Profile keys sit in a different root by version, e.g. 16 uses
                // Software\Microsoft\Office\16.0\Outlook\Profiles\<profile>.
                if (iOLVersion > 14)
                {
                    sDefAccountSettingsKeyNameStart += "Office\\" + sOLVersion + ".0\\Outlook";
                }
                else
                {
                    sDefAccountSettingsKeyNameStart += "Windows NT\\CurrentVersion\\Windows Messaging Subsystem";
                }

                string sDefAccountSettingsKeyName = sDefAccountSettingsKeyNameStart + "\\Profiles\\" + sCurProfileName + "\\9375CFF0413111d3B88A00104B2A6676";

                RegistryKey rkCurrentUser = Registry.CurrentUser;
                RegistryKey rkAccountSettings = null;

                try
                {
                    rkAccountSettings = rkCurrentUser.OpenSubKey(sDefAccountSettingsKeyName);
                }
                catch
                {
                }

                if (rkAccountSettings != null)
                {
                    string[] sDefAccountSettingsKeyNames = rkAccountSettings.GetSubKeyNames();
                    foreach (string sDefAccountSettingsKeyNameItem in sDefAccountSettingsKeyNames)
                    {
                        RegistryKey rkAccountSettingsItem = null;

                        try
                        {
                            rkAccountSettingsItem = rkAccountSettings.OpenSubKey(sDefAccountSettingsKeyNameItem);
                        }
                        catch
                        {
                        }

                        if (rkAccountSettingsItem != null)
                        {
                            string szAccountSettingsItemDSEntryID = "";

                            byte[] bta = null;
                            try
                            {
                                bta = (byte[])rkAccountSettingsItem.GetValue("Delivery Store EntryID");
                            }
                            catch { }


                            if (bta != null)
                            {
                                // Rebuilds the bytes as uppercase two-digit hex, e.g. bytes 0x00
                                // 0xAB give "00AB". The comparison below ignores case, so it
                                // matches the store ID whatever its case.
                                for (int i = 0; i < bta.Count(); i++)
                                {
                                    szAccountSettingsItemDSEntryID += String.Format("{0:X2}", bta[i]);
                                }

                                if (string.Compare(szAccountSettingsItemDSEntryID, sDeliveryStoreEntryID, true) == 0)
                                {
                                    blhFoundByDSEntryID = true;

                                    szAccountSettingsItemDSEntryID = "";

                                    bta = null;

                                    if (blhReplyForward)
                                    {
                                        try
                                        {
                                            bta = (byte[])rkAccountSettingsItem.GetValue("Reply-Forward Signature");
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            bta = (byte[])rkAccountSettingsItem.GetValue("New Signature");
                                        }
                                        catch { }

                                    }

                                    if (bta != null)
                                    {
                                        // The value is UTF-16 text with trailing NULs, which are
                                        // trimmed. ConvertSignature1 uses the result as a file
                                        // name without extension.
                                        sSignature = System.Text.Encoding.Unicode.GetString(bta).TrimEnd(new char[] { '\0' });
                                    }


                                }

                            }

                            rkAccountSettingsItem.Close();
                        }

                        // The first matching subkey ends the search, even if it holds no signature
                        // value, so later subkeys with the same ID are never read.
                        if (blhFoundByDSEntryID)
                        {
                            break;
                        }
                    }

                    rkAccountSettings.Close();
                }
            }

            return sSignature;
        }

        /// <summary>
        /// Same search and result rules as GetDefSigsByDeliveryStoreEntryID, but over the subkeys
        /// directly under the profile key, matched on the 01020fff value.
        /// </summary>
        private string GetCustSigsByDeliveryStoreEntryID(string sCurProfileName, string sDeliveryStoreEntryID, bool blhReplyForward)
        {

            string sSignature = "";

            if (!string.IsNullOrEmpty(sCurProfileName))
            {
                bool blhFoundByDSEntryID = false;

                string sDefAccountSettingsKeyNameStart = "Software\\Microsoft\\";

                if (iOLVersion > 14)
                {
                    sDefAccountSettingsKeyNameStart += "Office\\" + sOLVersion + ".0\\Outlook";
                }
                else
                {
                    sDefAccountSettingsKeyNameStart += "Windows NT\\CurrentVersion\\Windows Messaging Subsystem";
                }

                string sDefAccountSettingsKeyName = sDefAccountSettingsKeyNameStart + "\\Profiles\\" + sCurProfileName;

                RegistryKey rkCurrentUser = Registry.CurrentUser;
                RegistryKey rkAccountSettings = null;

                try
                {
                    rkAccountSettings = rkCurrentUser.OpenSubKey(sDefAccountSettingsKeyName);
                }
                catch
                {
                }

                if (rkAccountSettings != null)
                {
                    string[] sDefAccountSettingsKeyNames = rkAccountSettings.GetSubKeyNames();
                    foreach (string sDefAccountSettingsKeyNameItem in sDefAccountSettingsKeyNames)
                    {
                        RegistryKey rkAccountSettingsItem = null;

                        try
                        {
                            rkAccountSettingsItem = rkAccountSettings.OpenSubKey(sDefAccountSettingsKeyNameItem);
                        }
                        catch
                        {
                        }

                        if (rkAccountSettingsItem != null)
                        {
                            string szAccountSettingsItemDSEntryID = "";

                            byte[] bta = null;
                            try
                            {
                                // A missing value leaves bta null. A value that isn't binary fails
                                // the cast into the catch. Either way the subkey is skipped.
                                bta = (byte[])rkAccountSettingsItem.GetValue("01020fff");
                            }
                            catch { }


                            if (bta != null)
                            {
                                for (int i = 0; i < bta.Count(); i++)
                                {
                                    szAccountSettingsItemDSEntryID += String.Format("{0:X2}", bta[i]);
                                }

                                if (string.Compare(szAccountSettingsItemDSEntryID, sDeliveryStoreEntryID, true) == 0)
                                {
                                    blhFoundByDSEntryID = true;

                                    szAccountSettingsItemDSEntryID = "";

                                    bta = null;

                                    if (blhReplyForward)
                                    {
                                        try
                                        {
                                            bta = (byte[])rkAccountSettingsItem.GetValue("Reply-Forward Signature");
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            bta = (byte[])rkAccountSettingsItem.GetValue("New Signature");
                                        }
                                        catch { }

                                    }

                                    if (bta != null)
                                    {
                                        sSignature = System.Text.Encoding.Unicode.GetString(bta).TrimEnd(new char[] { '\0' });
                                    }


                                }

                            }

                            rkAccountSettingsItem.Close();
                        }

                        if (blhFoundByDSEntryID)
                        {
                            break;
                        }
                    }

                    rkAccountSettings.Close();
                }
            }

            return sSignature;
        }



        /// <summary>
        /// Turns each pair of hex digits into one byte, e.g. "0A1B" gives {0x0A, 0x1B}. The input
        /// needs an even count of hex digits: an odd length makes the last Substring throw, and a
        /// non-hex pair makes Convert.ToByte throw.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Adds the add-in's page, captioned RightFrom, each time Outlook builds its Options dialog
        /// pages.
        /// </summary>
        private void oOutlook_OptionsPagesAdd(Outlook.PropertyPages pages)
        {
 
            pages.Add(new RightFrom2010PropertyPage(), "RightFrom");
        }

        public void OnBeginShutdown(ref System.Array custom)
        {
  
        }

        /// <summary>
        /// Walks left to right, copying the text between matches and appending newValue for each
        /// one. The search resumes after each match, so matches never overlap. E.g. "aXbxc" with
        /// "x", "-" and a case-ignoring comparison gives "a-b-c". oldValue must not be empty, or
        /// index never advances.
        /// </summary>
        private static string ReplaceString(string str, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Loads &lt;name&gt;.htm from the signatures folder. It rewrites links into the
        /// signature's companion folder so they start with the signatures folder's full path. The
        /// companion folder is &lt;name&gt;_files, or else the first folder matching
        /// &lt;name&gt;_*. With no companion folder the HTML is returned unchanged; with no file,
        /// an empty string.
        /// </summary>
        private string ConvertSignature1(string fileName)
        {
            string sHTML = string.Empty;
            string sFilePath = sSignaturesFolder + "\\" + fileName + ".htm";
            if (File.Exists(sFilePath))
            {
                sHTML = File.ReadAllText(sFilePath);
                if (!string.IsNullOrEmpty(sHTML))
                {
                    string sPath = fileName + "_files";
                    sFilePath = sSignaturesFolder + "\\" + sPath;
                    if (!Directory.Exists(sFilePath))
                    {
                        sPath = fileName + "_*";
                        string[] sDirs = Directory.GetDirectories(sSignaturesFolder, sPath, SearchOption.TopDirectoryOnly);
                        if (sDirs.Length > 0)
                        {
                            sFilePath = sDirs[0];

                            if (!string.IsNullOrEmpty(sFilePath))
                            {
                                if (Directory.Exists(sFilePath))
                                {
                                    // Strips the folder prefix to leave just the folder's own
                                    // name, e.g. "<signatures folder>\Work_bilder" becomes
                                    // "Work_bilder".
                                    sPath = ReplaceString(sFilePath, sSignaturesFolder + "\\", "", StringComparison.CurrentCultureIgnoreCase);
                                }
                                else
                                {sPath = null; }
                            }
                            else
                            {
                                sPath = null;
                            } 
                        }
                        else
                        {
                            sPath = null;
                        }
                    }

                    // sPath ends up null only when no companion folder was found.
                    if (!string.IsNullOrEmpty(sPath))
                    {
                        fileName = sPath + "/";
                        string sWhat = "\"" + fileName;
                        // Links are matched with a leading quote, first as written and, if the
                        // plain name isn't found, with spaces as %20. A match such as
                        // "Work_files/a.png becomes "<signatures folder>/Work_files/a.png. The %20
                        // form is replaced with the name as written, spaces included.
                        int iPos = sHTML.IndexOf(fileName);
                        if (iPos > -1)
                        {
                            sHTML = ReplaceString(sHTML, sWhat, "\"" + sSignaturesFolder + "/" + fileName, StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            string sReplaceWhat = "\"" + fileName.Replace(" ", "%20");
                            iPos = sHTML.IndexOf(sReplaceWhat);
                            if (iPos > -1)
                            {
                                sHTML = ReplaceString(sHTML, sReplaceWhat, "\"" + sSignaturesFolder + "/" + fileName, StringComparison.CurrentCultureIgnoreCase);
                            }
                        }
                    }
                }
            }

            return sHTML;
        }



    }
}
