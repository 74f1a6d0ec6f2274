// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the session's stores, accounts,
// address list and recipients, kept in memory. Only the members that the add-in and the stand-in host call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox = 0,
        olExchangeMailbox = 1,
        olExchangePublicFolder = 2,
        olNotExchange = 3,
        olAdditionalExchangeMailbox = 4
    }

    public class NameSpace
    {
        internal List<AddressEntry> oAddressList = new List<AddressEntry>();

        public string CurrentProfileName { get; internal set; }

        public Stores Stores { get; internal set; }

        public Accounts Accounts { get; internal set; }

        public Store DefaultStore { get; internal set; }
    }

    public class Stores : IEnumerable
    {
        internal List<Store> oStores = new List<Store>();

        public IEnumerator GetEnumerator()
        {
            return oStores.GetEnumerator();
        }
    }

    public class Store
    {
        public string DisplayName { get; internal set; }

        public string StoreID { get; internal set; }

        public OlExchangeStoreType ExchangeStoreType { get; internal set; }

        public MAPIFolder GetRootFolder()
        {
            MAPIFolder oFolder = new MAPIFolder();
            oFolder.Store = this;
            return oFolder;
        }
    }

    public class Accounts : IEnumerable
    {
        internal List<Account> oAccounts = new List<Account>();

        public IEnumerator GetEnumerator()
        {
            return oAccounts.GetEnumerator();
        }
    }

    public class Account
    {
        public string DisplayName { get; internal set; }

        public Store DeliveryStore { get; internal set; }
    }

    public class AddressEntry
    {
        public string ID { get; internal set; }

        public string Address { get; internal set; }

        public string Name { get; internal set; }
    }

    public class Recipients
    {
        private NameSpace oNS = null;
        internal List<Recipient> oRecipients = new List<Recipient>();

        internal Recipients(NameSpace oSession)
        {
            oNS = oSession;
        }

        public Recipient Add(string Name)
        {
            Recipient oRecipient = new Recipient(this, oNS, Name);
            oRecipients.Add(oRecipient);
            return oRecipient;
        }
    }

    public class Recipient
    {
        private Recipients oParent = null;
        private NameSpace oNS = null;
        private string sName = null;

        internal Recipient(Recipients oRecipients, NameSpace oSession, string sRecipientName)
        {
            oParent = oRecipients;
            oNS = oSession;
            sName = sRecipientName;
        }

        public AddressEntry AddressEntry { get; private set; }

        // Looks the name up in the session's address list, by name or address.
        public bool Resolve()
        {
            // Only an exact, case-insensitive match on an entry's whole name or address resolves
            // here, and the first such entry in the list wins; Outlook resolves through its
            // address books and also accepts partial names.
            AddressEntry = oNS.oAddressList.Find(oAE => string.Equals(oAE.Name, sName, StringComparison.OrdinalIgnoreCase) ||
                                                       string.Equals(oAE.Address, sName, StringComparison.OrdinalIgnoreCase));
            return AddressEntry != null;
        }

        public void Delete()
        {
            oParent.oRecipients.Remove(this);
        }
    }
}
