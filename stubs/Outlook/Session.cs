// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): builds the session that Outlook would
// read from its profile, from a session file, and writes that profile into the registry where Outlook keeps it:
//   <Session Profile="Outlook" Version="14.0.7015.1000">
//     <Account Name="..." Store="..." NewSignature="..." ReplyForwardSignature="..." />
//     <Store Name="..." Type="olPrimaryExchangeMailbox" Mailbox="/o=.../cn=..." Account="..." />
//   </Session>
// Custom signatures already on a store's section of the profile stay.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class Application
    {
        private const string sAccountsKeyName = "9375CFF0413111d3B88A00104B2A6676";

        public Application(string sSessionFile)
        {
            XElement oSession = XDocument.Load(sSessionFile).Root;
            Version = (string)oSession.Attribute("Version");
            Explorers = new Explorers();
            Inspectors = new Inspectors();

            oNS = new NameSpace();
            oNS.CurrentProfileName = (string)oSession.Attribute("Profile");
            oNS.Stores = new Stores();
            oNS.Accounts = new Accounts();

            Dictionary<string, byte[]> oEntryIDs = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement oStoreElement in oSession.Elements("Store"))
            {
                string sMailbox = (string)oStoreElement.Attribute("Mailbox");
                // An Exchange store entry ID: flags, the provider's UID, version and flag, the DLL's name, the mailbox's DN.
                byte[] btaEntryID = Join(HexToBytes("0000000038A1BB1005E5101AA1BB08002B2A56C20000"),
                                         Encoding.ASCII.GetBytes("EMSMDB.DLL\0" + sMailbox + "\0"));
                Store oStore = new Store();
                oStore.DisplayName = (string)oStoreElement.Attribute("Name");
                oStore.ExchangeStoreType = (OlExchangeStoreType)Enum.Parse(typeof(OlExchangeStoreType), (string)oStoreElement.Attribute("Type"));
                oStore.StoreID = BytesToHex(btaEntryID);
                oNS.Stores.oStores.Add(oStore);
                oEntryIDs[oStore.DisplayName] = btaEntryID;

                // The mailbox's entry in the address list: an Exchange address book entry ID ends in its DN.
                AddressEntry oAE = new AddressEntry();
                oAE.Name = oStore.DisplayName;
                oAE.Address = sMailbox;
                oAE.ID = "00000000DCA740C8C042101AB4B908002B2FE1820100000000000000" + BytesToHex(Encoding.ASCII.GetBytes(sMailbox + "\0"));
                oNS.oAddressList.Add(oAE);
            }

            foreach (XElement oAccountElement in oSession.Elements("Account"))
            {
                Account oAccount = new Account();
                oAccount.DisplayName = (string)oAccountElement.Attribute("Name");
                oAccount.DeliveryStore = oNS.Stores.oStores.Find(oStore => oStore.DisplayName == (string)oAccountElement.Attribute("Store"));
                oNS.Accounts.oAccounts.Add(oAccount);
                if (oNS.DefaultStore == null)
                {
                    oNS.DefaultStore = oAccount.DeliveryStore;
                }
            }

            WriteProfile(oSession, oEntryIDs);
        }

        private void WriteProfile(XElement oSession, Dictionary<string, byte[]> oEntryIDs)
        {
            string sMajor = Version.Split('.')[0];
            string sKeyName = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem";
            if (int.Parse(sMajor) > 14)
            {
                sKeyName = @"Software\Microsoft\Office\" + sMajor + @".0\Outlook";
            }

            RegistryKey rkProfile = Registry.CurrentUser.CreateSubKey(sKeyName + @"\Profiles\" + oNS.CurrentProfileName);
            int iAccount = 0;
            foreach (XElement oAccountElement in oSession.Elements("Account"))
            {
                iAccount++;
                string sName = (string)oAccountElement.Attribute("Name");
                RegistryKey rkAccount = rkProfile.CreateSubKey(sAccountsKeyName + @"\" + iAccount.ToString("D8"));
                rkAccount.SetValue("Account Name", UnicodeBytes(sName), RegistryValueKind.Binary);
                rkAccount.SetValue("Service UID", ServiceUID(sName), RegistryValueKind.Binary);
                rkAccount.SetValue("Delivery Store EntryID", oEntryIDs[(string)oAccountElement.Attribute("Store")], RegistryValueKind.Binary);
                SetSignature(rkAccount, "New Signature", (string)oAccountElement.Attribute("NewSignature"));
                SetSignature(rkAccount, "Reply-Forward Signature", (string)oAccountElement.Attribute("ReplyForwardSignature"));
                rkAccount.Close();
            }

            foreach (XElement oStoreElement in oSession.Elements("Store"))
            {
                byte[] btaEntryID = oEntryIDs[(string)oStoreElement.Attribute("Name")];
                RegistryKey rkStore = rkProfile.CreateSubKey(BytesToHex(MD5.Create().ComputeHash(btaEntryID)));
                rkStore.SetValue("01020fff", btaEntryID, RegistryValueKind.Binary);
                rkStore.SetValue("01023d0c", ServiceUID((string)oStoreElement.Attribute("Account")), RegistryValueKind.Binary);
                rkStore.SetValue("001f3001", UnicodeBytes((string)oStoreElement.Attribute("Name")), RegistryValueKind.Binary);
                rkStore.SetValue("001f3006", UnicodeBytes("Microsoft Exchange Message Store"), RegistryValueKind.Binary);
                rkStore.Close();
            }
            rkProfile.Close();
        }

        private static void SetSignature(RegistryKey rkAccount, string sValueName, string sSignature)
        {
            if (sSignature == null)
            {
                rkAccount.DeleteValue(sValueName, false);
            }
            else
            {
                rkAccount.SetValue(sValueName, UnicodeBytes(sSignature), RegistryValueKind.Binary);
            }
        }

        // The account's message service UID, 16 bytes, the same for the same account name.
        private static byte[] ServiceUID(string sAccountName)
        {
            // Outlook generates each message service's UID when the service is added to a profile.
            // Here it is derived from the account name instead, so a store's Account attribute can
            // name its account's UID.
            return MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(sAccountName ?? ""));
        }

        private static byte[] UnicodeBytes(string sValue)
        {
            return Encoding.Unicode.GetBytes(sValue + "\0");
        }

        private static byte[] Join(byte[] bta1, byte[] bta2)
        {
            byte[] bta = new byte[bta1.Length + bta2.Length];
            bta1.CopyTo(bta, 0);
            bta2.CopyTo(bta, bta1.Length);
            return bta;
        }

        private static byte[] HexToBytes(string sHex)
        {
            return (byte[])new PropertyAccessor().StringToBinary(sHex);
        }

        private static string BytesToHex(byte[] bta)
        {
            return BitConverter.ToString(bta).Replace("-", "");
        }
    }
}
