/*
 * Outlook options page for viewing and changing, per mailbox, the signature file used for new
 * messages and the one used for replies or forwards. On Load it gets the host site and reads the
 * current profile's stores through the Outlook object model. It fills the upper list with
 * account-linked mailboxes and the lower list with other Exchange mailboxes, taking signature and
 * account names from the profile's registry keys. Clicks and key presses in either list update the
 * other list, the combos and the preview through a shared reentrancy flag, and the preview shows
 * signature text read from .txt files in the signature folder. Combo choices edit only the
 * selected lower-list row and mark the page dirty, and Apply writes every lower-list row back to
 * the registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Security.Principal;

namespace RightFrom2010_shared
{
    [ComVisible(true)]
    public partial class RightFrom2010PropertyPage : UserControl, Outlook.PropertyPage
    {
        /// <summary>
        /// Placeholder meaning "no signature". It is compared case-insensitively everywhere, and
        /// SetCustomSignatures stores it as an empty name.
        /// </summary>
        private const string sNone = "(none)";
        /// <summary>
        /// Scratch outputs of GetOLInfoByDeliveryStoreEntryID and GetOLInfoByStoreName. InitSub
        /// reads them right after each lookup, so they only hold meaningful values between a lookup
        /// and the CreateLVString call that follows it.
        /// </summary>
        private string OlSignature;
        private string OlReplyForwardSignature;
        private string OlAccount;
        /// <summary>
        /// Defaults used until InitSub parses the host's version. sOLVersion is the major number as
        /// text, used to build registry paths; iOLVersion is the same number, used for the "&gt;
        /// 14" path choice.
        /// </summary>
        private string sOLVersion = "14";
        private int iOLVersion = 14;
        /// <summary>
        /// Only builds the controls and hooks Load and Paint. The host site is fetched later in
        /// Load, so nothing that runs before Load may touch propertyPageSite.
        /// </summary>
        public RightFrom2010PropertyPage()
        {
            InitializeComponent();
            this.Load += new EventHandler(this.UserControl1_Load);
            this.Paint += new PaintEventHandler(UserControl1_Paint);
        }
        /// <summary>
        /// Set to true by the two combo handlers and back to false by Apply; each change reaches
        /// the host through SetIsDirty.
        /// </summary>
        private bool isDirty = false;
        private Outlook.PropertyPageSite propertyPageSite = null;
        #region IPropertyPage Members
        /// <summary>
        /// Writes the signature pair of every lower-list row, changed or not, using the StoreID
        /// held in the row's Tag to find its registry key. Upper-list rows are not written, since
        /// their Tag is empty. Uses sProfileName captured by InitSub, so it depends on Load having
        /// run.
        /// </summary>
        void Outlook.PropertyPage.Apply()
        {
            foreach (ListViewItem lvi in this.listView2.Items)
            {
                this.SetCustomSignatures(this.sProfileName,
                                         lvi.Tag.ToString(),
                                         lvi.SubItems[1].Text,
                                         lvi.SubItems[2].Text);
            }
            this.SetIsDirty(false);
        }
        bool Outlook.PropertyPage.Dirty
        {
            get
            {
                return isDirty;
            }
        }
        /// <summary>
        /// Empty body: the ref arguments go back unchanged, so no help file or context is supplied.
        /// </summary>
        void Outlook.PropertyPage.GetPageInfo(ref string helpFile, ref int helpContext)
        {
        }
        /// <summary>
        /// The DispId attribute publishes Caption to COM under this fixed dispatch id rather than
        /// one assigned automatically.
        /// </summary>
        private const int captionDispID = -518;
        [DispId(captionDispID)]
        public string Caption { get { return "RightFrom"; } }
        #endregion
        /// <summary>
        /// Stores the flag and calls OnStatusChange so the host re-reads Dirty. propertyPageSite
        /// must already be set by Load; with a null site the call throws a NullReferenceException.
        /// </summary>
        private void SetIsDirty(bool value)
        {
            isDirty = value;
            propertyPageSite.OnStatusChange();
        }
        /// <summary>
        /// Reentrancy guard shared by the list and combo handlers. Each handler clears it while it
        /// runs, so the selection and Text changes it makes, which raise further events, are
        /// ignored instead of recursing. For example, SelectItemInCombo sets comboBox1.Text inside
        /// lvMouseUp; the SelectedIndexChanged this raises sees false and does not mark the page
        /// dirty.
        /// </summary>
        private bool blnRealClick = true;
        /// <summary>
        /// Current Outlook profile name, set by InitSub. While it is empty, every registry helper
        /// below does nothing.
        /// </summary>
        private string sProfileName = "";
        /// <summary>
        /// Selection state captured on mouse down, before the click changes it. GetLVIMouse falls
        /// back on it when the mouse is released over empty space.
        /// </summary>
        private int intLastSelectedItemsCount = 0;
        private int intLastSelectedItemIndex = -1;
        /// <summary>
        /// The site must be fetched first, because InitSub reads the Application from
        /// propertyPageSite.
        /// </summary>
        private void UserControl1_Load(object sender, EventArgs e)
        {
            this.InitializePropertyPageSite();
            this.InitSub();
        }
        /// <summary>
        /// Set when a combo opens its list. The next Paint then skips refocusing a list view, which
        /// would otherwise pull focus away from the open combo.
        /// </summary>
        private bool blnComboClicked = false;
        /// <summary>
        /// Unless a combo just dropped down, redraws both lists, then scrolls to and focuses the
        /// selected row. The lower list is preferred, as in RefreshPreview. The flag is reset on
        /// every call, so each drop-down skips only one Paint.
        /// </summary>
        private void UserControl1_Paint(object sender, EventArgs e)
        {
            if (!blnComboClicked)
            {
                this.listView1.Refresh();
                this.listView2.Refresh();
                if (this.listView2.SelectedItems.Count > 0)
                {
                    this.listView2.SelectedItems[0].EnsureVisible();
                    this.listView2.Focus();
                }
                else if (this.listView1.SelectedItems.Count > 0)
                {
                    this.listView1.SelectedItems[0].EnsureVisible();
                    this.listView1.Focus();
                }
            }
            blnComboClicked = false;
        }
        /// <summary>
        /// Uses reflection to reach the internal IOleObject interface of System.Windows.Forms,
        /// calls its GetClientSite on this control, and casts the result to PropertyPageSite.
        /// Throws if the type or method cannot be found or if the site is not a PropertyPageSite.
        /// </summary>
        private void InitializePropertyPageSite()
        {
            string sName = typeof(Form).Assembly.FullName;
            Type type = Type.GetType(Assembly.CreateQualifiedName(sName, "System.Windows.Forms.UnsafeNativeMethods")).GetNestedType("IOleObject");
            MethodInfo method = type.GetMethod("GetClientSite");
            this.propertyPageSite = (Outlook.PropertyPageSite)method.Invoke(this, null);
        }
        /// <summary>
        /// Adds the four columns in this order: mailbox name, new signature, reply-forward
        /// signature, account. SubItems indexes 1 to 3 rely on that order throughout the class. The
        /// widths add up to 97+97+132+80 = 406, inside the 416-pixel list.
        /// </summary>
        private void CreateHeadersAndFillListView(ListView lv)
        {
            ColumnHeader ch = new ColumnHeader();
            ch.Text = "Mailbox Name";
            ch.Width = 97;
            lv.Columns.Add(ch);

            ch = new ColumnHeader();
            ch.Text = "New Signature";
            ch.Width = 97;
            lv.Columns.Add(ch);

            ch = new ColumnHeader();
            ch.Text = "Reply-Forward Signature";
            ch.Width = 132;
            lv.Columns.Add(ch);

            ch = new ColumnHeader();
            ch.Text = "Account";
            ch.Width = 80;
            lv.Columns.Add(ch);
        }
        /// <summary>
        /// Rebuilds the page from the host. It clears both lists and combos, reads the Outlook
        /// major version, sorts the profile's stores into the two lists, then refills the combos
        /// and selects the first upper row. ListView.Clear removes the columns as well, which is
        /// why the headers are recreated here.
        /// </summary>
        private void InitSub()
        {
            Outlook.NameSpace ons = null;

            this.listView1.Clear();
            this.listView2.Clear();
            this.CreateHeadersAndFillListView(this.listView1);
            this.CreateHeadersAndFillListView(this.listView2);

            this.comboBox1.Items.Clear();
            this.comboBox2.Items.Clear();

            Outlook.Application app = null;
            // If the Application cannot be read, app stays null and both lists keep only their
            // headers.
            try { app = propertyPageSite.Application; }
            catch { }

            if (app != null)
            {
                // Takes the first two characters of the version string. For example, "14.0.0.4760"
                // gives "14", while a one-digit major such as "9.0" gives "9.", and the trailing
                // dot is then cut to leave "9". If parsing fails, TryParse writes 0 into
                // iOLVersion.
                this.sOLVersion = app.Version.Substring(0, 2);
                if (this.sOLVersion.EndsWith(".")) { this.sOLVersion = this.sOLVersion.Substring(0, 1); }
                int.TryParse(this.sOLVersion, out this.iOLVersion);

                ons = app.GetNamespace("MAPI");

                app = null;
            }

            if (ons != null)
            {
                // The profile name drives every registry path below and is also used later by
                // Apply.
                this.sProfileName = ons.CurrentProfileName;

                Outlook.Stores ostores = null;
                try { ostores = ons.Stores; }
                catch { }
                if (ostores != null)
                {
                    this.listView1.BeginUpdate();
                    this.listView2.BeginUpdate();
                    try
                    {
                        foreach (Outlook.Store ostore in ostores)
                        {
                            if (ostore != null)
                            {
                                // Reset for each store so values from the previous store cannot
                                // leak into this row.
                                this.OlSignature = "";
                                this.OlReplyForwardSignature = "";
                                this.OlAccount = "";

                                // Stores of this type go to the lower, editable list, tagged with
                                // their StoreID so Apply can find the registry key again. Their
                                // signatures are the per-store custom values (blhCustom true).
                                if (ostore.ExchangeStoreType == Outlook.OlExchangeStoreType.olExchangeMailbox)
                                {
                                    this.GetOLInfoByDeliveryStoreEntryID(this.sProfileName, ostore.StoreID, true);

                                    // If the StoreID lookup returned no account name, retry by
                                    // display name. The retry also resets and re-reads both
                                    // signatures.
                                    if (string.IsNullOrEmpty(this.OlAccount))
                                    {
                                        GetOLInfoByStoreName(this.sProfileName, ostore.DisplayName);
                                    }

                                    CreateLVString(this.listView2,
                                                   ostore.DisplayName,
                                                   ostore.StoreID,
                                                   this.OlSignature,
                                                   this.OlReplyForwardSignature,
                                                   this.OlAccount);
                                }
                                else if (ostore.ExchangeStoreType == Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox ||
                                         ostore.ExchangeStoreType == Outlook.OlExchangeStoreType.olAdditionalExchangeMailbox)
                                {
                                    // Primary and additional mailboxes appear in the upper list
                                    // only when some account's delivery store has the same
                                    // StoreID. The first such account supplies the Account column,
                                    // and the signatures come from that account's registry entry
                                    // (blhCustom false).
                                    try
                                    {
                                        Outlook.Accounts oacts = ons.Accounts;
                                        if (oacts != null)
                                        {
                                            foreach (Outlook.Account oact in oacts)
                                            {
                                                // StoreIDs are compared as text, ignoring case. If
                                                // reading an account's DeliveryStore throws, the
                                                // account loop ends in the surrounding catch and
                                                // this store is not listed.
                                                if (string.Compare(oact.DeliveryStore.StoreID, ostore.StoreID.ToString(), true) == 0)
                                                {
                                                    this.GetOLInfoByDeliveryStoreEntryID(this.sProfileName, ostore.StoreID, false);

                                                    this.CreateLVString(this.listView1,
                                                                        ostore.DisplayName,
                                                                        "",
                                                                        this.OlSignature,
                                                                        this.OlReplyForwardSignature,
                                                                        oact.DisplayName);
                                                    // Only one row per store, even when several accounts
                                                    // share the same delivery store.
                                                    break;
                                                }
                                            }
                                            oacts = null;
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    catch { }
                    // Also reached after an exception from the store loop. An exception not caught
                    // inside the loop ends the enumeration but keeps the rows already added, and
                    // both lists must still leave update mode.
                    this.listView1.EndUpdate();
                    this.listView2.EndUpdate();

                    this.listView1.View = View.Details;
                    this.listView2.View = View.Details;

                    ostores = null;

                    // The editing group is enabled only when at least one lower-list mailbox
                    // exists.
                    if (this.listView2.Items.Count < 1) { this.groupBox2.Enabled = false; }
                    else { this.groupBox2.Enabled = true; }

                    // The version comes from this assembly's metadata and replaces the label text
                    // set in InitializeComponent.
                    string lbltxt = "RightFrom 2010 ver. " + Assembly.GetExecutingAssembly().GetName().Version;
                    lbltxt += " (DEMO)";
                    this.label4.Text = lbltxt;

                    // The combos were cleared above, so this refills them with "(none)" plus the
                    // signature names.
                    this.PopulateSigCombo();

                    // Preselecting the first upper row gives the preview something to show.
                    // listView2 has no selection yet, so RefreshPreview takes its upper-list
                    // branch.
                    if (this.listView1.Items.Count > 0)
                    {
                        this.listView1.Items[0].Selected = true;
                        this.listView1.Focus();
                        this.RefreshPreview();
                    }
                }

                ons = null;
            }
        }
        /// <summary>
        /// Builds a row whose Text is the mailbox name, whose Tag is the StoreID (empty for
        /// upper-list rows), and whose three sub-items fill columns 1 to 3. The row is added only
        /// if no existing row equals it, case-sensitively, on all four visible columns. The Tag is
        /// not compared, so two stores with the same name, signatures and account produce a single
        /// row.
        /// </summary>
        private void CreateLVString(ListView lv, 
                                      string lviText, 
                                      string sStoreID, 
                                      string lvsi1Text, 
                                      string lvsi2Text,
                                      string lvsi3Text)
        {
            ListViewItem lvi = new ListViewItem(lviText);
            lvi.Tag = sStoreID;

            ListViewItem.ListViewSubItem lvsi1 = new ListViewItem.ListViewSubItem();
            lvsi1.Text = lvsi1Text;
            lvi.SubItems.Add(lvsi1);

            ListViewItem.ListViewSubItem lvsi2 = new ListViewItem.ListViewSubItem();
            lvsi2.Text = lvsi2Text;
            lvi.SubItems.Add(lvsi2);

            ListViewItem.ListViewSubItem lvsi3 = new ListViewItem.ListViewSubItem();
            lvsi3.Text = lvsi3Text;
            lvi.SubItems.Add(lvsi3);

            ListView.ListViewItemCollection lvic = null;
            try { lvic = lv.Items; }
            catch { }
            if (lvic != null)
            {
                bool blnhNotDuplicated = true;
                foreach (ListViewItem lvi2 in lvic)
                {
                    try
                    {
                        // An existing row with fewer sub-items throws here, and the catch treats
                        // it as not matching.
                        if (lvi2.Text == lvi.Text &&
                            lvi2.SubItems[1].Text == lvi.SubItems[1].Text &&
                            lvi2.SubItems[2].Text == lvi.SubItems[2].Text &&
                            lvi2.SubItems[3].Text == lvi.SubItems[3].Text)
                        {
                            blnhNotDuplicated = false;
                            break;
                        }
                    }
                    catch { }
                }
                if (blnhNotDuplicated)
                {
                    lvic.Add(lvi);
                }
            }
        }
        /// <summary>
        /// Chooses the signature names the preview shows and loads their text. A lower-list
        /// selection wins; for each of its two columns, "(none)" means no custom choice, so the
        /// name comes from the first upper row whose Account column matches case-insensitively, and
        /// any other value is shown directly. Without a lower selection, the selected upper row's
        /// names are shown as they are. With no selection, or with no matching account, the labels
        /// keep their previous text.
        /// </summary>
        private void RefreshPreview()
        {
            ListViewItem lvi = null;
            if (this.listView2.SelectedItems.Count > 0)
            {
                try
                {
                    lvi = this.listView2.SelectedItems[0];
                }
                catch { }
            }
            if (lvi != null)
            {
                this.groupBox3.Text = "Effective Signatures for Mailbox '" + lvi.Text + "'";
                if (string.Compare(lvi.SubItems[1].Text, sNone, true) == 0)
                {
                    // Example: a lower row "(none)" / "Reply" with account "A", next to an upper
                    // row "Work" / "(none)" for "a", previews "Work" and "Reply".
                    for (int n = 0; n < this.listView1.Items.Count; n++)
                    {
                        if (string.Compare(lvi.SubItems[3].Text, this.listView1.Items[n].SubItems[3].Text, true) == 0)
                        {
                            label101.Text = this.listView1.Items[n].SubItems[1].Text;
                            break;
                        }
                    }
                }
                else
                {
                    label101.Text = lvi.SubItems[1].Text;
                }
                if (string.Compare(lvi.SubItems[2].Text, sNone, true) == 0)
                {
                    for (int n = 0; n < this.listView1.Items.Count; n++)
                    {
                        if (string.Compare(lvi.SubItems[3].Text, this.listView1.Items[n].SubItems[3].Text, true) == 0)
                        {
                            label201.Text = this.listView1.Items[n].SubItems[2].Text;
                            break;
                        }
                    }
                }
                else
                {
                    label201.Text = lvi.SubItems[2].Text;
                }
            }
            else
            {
                if (this.listView1.SelectedItems.Count > 0)
                {
                    try
                    {
                        lvi = this.listView1.SelectedItems[0];
                    }
                    catch { }
                }
                if (lvi != null)
                {
                    this.groupBox3.Text = "Effective Signatures for Mailbox '" + lvi.Text + "'";
                    label101.Text = lvi.SubItems[1].Text;
                    label201.Text = lvi.SubItems[2].Text;
                }
            }
            // Runs in every branch, so the text boxes always match whatever the labels now hold.
            this.PopulateSigTextBoxes(this.Text2, label101.Text);
            this.PopulateSigTextBoxes(this.Text3, label201.Text);
        }
        /// <summary>
        /// Clears the box first, so a missing or unreadable file leaves it empty rather than
        /// showing the previous text.
        /// </summary>
        private void PopulateSigTextBoxes(TextBox txtBox, string lblTxt)
        {
            txtBox.Text = "";
            string txtSig = GetTxtSig(lblTxt);
            if (txtSig != null) { txtBox.Text = txtSig; }
        }
        /// <summary>
        /// Returns the full text of ApplicationData\Microsoft\&lt;signature
        /// folder&gt;\&lt;name&gt;.txt. Returns null for an empty name, for "(none)" in any letter
        /// case, or when the file cannot be opened or read.
        /// </summary>
        private string GetTxtSig(string sName)
        {
            string rStr = null;
            if (!(string.IsNullOrEmpty(sName) || string.Compare(sNone, sName, true) == 0))
            {
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                  "\\Microsoft\\" +
                                  this.GetSigFolderName(sOLVersion) +
                                  "\\" +
                                  sName + ".txt";
                StreamReader objStream = null;
                try { objStream = new StreamReader(fileName); }
                catch { }
                if (objStream != null)
                {
                    try { rStr = objStream.ReadToEnd(); }
                    catch { }
                    objStream.Close();
                }
            }
            return rStr;
        }
        /// <summary>
        /// Appends "(none)" and then each .txt file's name, without its extension, to both combos,
        /// in the order Directory.GetFiles returns them; callers clear the combos first. Both
        /// combos get identical lists, which SelectItemInCombo relies on when it walks them with
        /// one index. A missing folder leaves just "(none)".
        /// </summary>
        private void PopulateSigCombo()
        {
            this.comboBox1.Items.Add(sNone);
            this.comboBox2.Items.Add(sNone);
            string[] sFiles = null;
            try { sFiles = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                              "\\Microsoft\\" + GetSigFolderName(sOLVersion)); }
            catch { }
            if (sFiles != null)
            {
                foreach (string sFile in sFiles)
                {
                    FileInfo fi = new FileInfo(sFile);
                    string sExt = fi.Extension;
                    if (string.Compare(sExt, ".txt", true) == 0)
                    {
                        // Removes the four characters of the extension checked above: "Work.txt"
                        // gives "Work". ".TXT" is accepted too, because the check ignores case.
                        string sName = fi.Name.Substring(0, fi.Name.Length - 4);
                        this.comboBox1.Items.Add(sName);
                        this.comboBox2.Items.Add(sName);
                    }
                }
                sFiles = null;
            }
        }
        /// <summary>
        /// Refills the combos and sets them to the names in the selected lower-list row, or
        /// disables them when no lower row is selected. Its callers run with blnRealClick already
        /// false, so the Clear and Text changes made here skip the combo handlers' edit logic.
        /// </summary>
        private void SelectItemInCombo()
        {
            ListViewItem lvi = null;
            this.comboBox1.Items.Clear();
            this.comboBox2.Items.Clear();
            if (this.listView2.SelectedItems.Count > 0)
            {
                this.PopulateSigCombo();

                this.comboBox1.Enabled = true;
                this.comboBox1.BackColor = System.Drawing.SystemColors.Window;
                this.comboBox1.ForeColor = System.Drawing.SystemColors.WindowText;

                this.comboBox2.Enabled = true;
                this.comboBox2.BackColor = System.Drawing.SystemColors.Window;
                this.comboBox2.ForeColor = System.Drawing.SystemColors.WindowText;

                try
                {
                    lvi = this.listView2.SelectedItems[0];
                }
                catch { }
                if (lvi != null)
                {
                    // Both combos hold the same items, so one index serves both. A name with no
                    // matching .txt file leaves its combo without a selection after the Clear
                    // above.
                    for (int n = 0; n < this.comboBox1.Items.Count; n++)
                    {
                        if (string.Compare(this.comboBox1.Items[n].ToString(), lvi.SubItems[1].Text, true) == 0)
                        {
                            this.comboBox1.Text = lvi.SubItems[1].Text;
                        }
                        if (string.Compare(this.comboBox2.Items[n].ToString(), lvi.SubItems[2].Text, true) == 0)
                        {
                            this.comboBox2.Text = lvi.SubItems[2].Text;
                        }
                    }
                    lvi = null;
                }
            }
            else
            {
                this.comboBox1.BackColor = System.Drawing.SystemColors.ButtonFace;
                this.comboBox1.ForeColor = System.Drawing.Color.Red;
                this.comboBox1.Enabled = false;

                this.comboBox2.BackColor = System.Drawing.SystemColors.ButtonFace;
                this.comboBox2.ForeColor = System.Drawing.SystemColors.ButtonFace;
                this.comboBox2.Enabled = false;
            }
        }
        /// <summary>
        /// Finds one store in the profile's registry key by StoreID and fills OlSignature,
        /// OlReplyForwardSignature and OlAccount, which start as "(none)", "(none)" and "". On the
        /// first subkey whose hex-encoded 01020fff value matches, its 01023d0c value is matched
        /// against the Service UID of the subkeys under 9375CFF0413111d3B88A00104B2A6676. With
        /// blhCustom true, signatures come from the store's subkey and the account name from the
        /// matched one. With false, both signatures come from the matched subkey and OlAccount
        /// stays empty.
        /// </summary>
        private void GetOLInfoByDeliveryStoreEntryID(string sCurProfileName, 
                                                       string sDeliveryStoreEntryID,
                                                       bool blhCustom)
        {
            this.OlSignature = sNone;
            this.OlReplyForwardSignature = sNone;
            this.OlAccount = "";

            if (!string.IsNullOrEmpty(sCurProfileName))
            {
                bool blnFound = false;
                string kname = @"Software\Microsoft\";
                // Profiles live under Office\<ver>.0\Outlook above version 14. Otherwise,
                // including a version that failed to parse to 0, they live under the Windows
                // Messaging Subsystem key. For example, version 15 gives
                // Software\Microsoft\Office\15.0\Outlook\Profiles\<profile>.
                if (this.iOLVersion > 14)
                {
                    kname += @"Office\" + this.sOLVersion + ".0" + @"\Outlook";
                }
                else
                {
                    kname += @"Windows NT\CurrentVersion\Windows Messaging Subsystem";
                }
                kname += @"\Profiles\" + sCurProfileName;

                RegistryKey RegKey = Registry.CurrentUser;
                RegistryKey r1Key = null;
                try { r1Key = RegKey.OpenSubKey(kname); }
                catch { }
                if (r1Key != null)
                {
                    string[] s1s = r1Key.GetSubKeyNames();
                    foreach (string s1 in s1s)
                    {
                        RegistryKey r2Key = null;
                        try { r2Key = r1Key.OpenSubKey(s1); }
                        catch { }
                        if (r2Key != null)
                        {
                            string nm = "";
                            byte[] valueAsByteArray = null;
                            try { valueAsByteArray = (Byte[])r2Key.GetValue("01020fff"); }
                            catch { }
                            if (valueAsByteArray != null)
                            {
                                // Encodes each byte as two uppercase hex digits, so bytes 0x0A,
                                // 0xFF become "0AFF". The comparison below ignores case, so the
                                // letter case of the StoreID does not matter.
                                for (int n = 0; n < valueAsByteArray.Count(); n++)
                                {
                                    nm += String.Format("{0:X2}", valueAsByteArray[n]);
                                }
                                if (string.Compare(nm, sDeliveryStoreEntryID, true) == 0)
                                {
                                    blnFound = true;

                                    if (blhCustom)
                                    {
                                        this.OlReplyForwardSignature = this.GetStrValueFromRegistry("Reply-Forward Signature", r2Key);
                                        if (string.IsNullOrEmpty(this.OlReplyForwardSignature)) { this.OlReplyForwardSignature = sNone; }
                                        this.OlSignature = this.GetStrValueFromRegistry("New Signature", r2Key);
                                        if (string.IsNullOrEmpty(this.OlSignature)) { this.OlSignature = sNone; }
                                    }

                                    // If this value is absent, nmAID stays empty and the account
                                    // lookup is skipped. OlAccount then stays "", and with
                                    // blhCustom false the signatures stay "(none)".
                                    string nmAID = ""; valueAsByteArray = null;
                                    try { valueAsByteArray = (Byte[])r2Key.GetValue("01023d0c"); }
                                    catch { }
                                    if (valueAsByteArray != null)
                                    {
                                        for (int n = 0; n < valueAsByteArray.Count(); n++)
                                        {
                                            nmAID += String.Format("{0:X2}", valueAsByteArray[n]);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(nmAID))
                                    {
                                        bool blnAIDFound = false;
                                        kname = @"9375CFF0413111d3B88A00104B2A6676";
                                        RegistryKey ar1Key = null;
                                        try { ar1Key = r1Key.OpenSubKey(kname); }
                                        catch { }
                                        if (ar1Key != null)
                                        {
                                            string[] as1s = ar1Key.GetSubKeyNames();
                                            foreach (string as1 in as1s)
                                            {
                                                RegistryKey ar2Key = null;
                                                try { ar2Key = ar1Key.OpenSubKey(as1); }
                                                catch { }
                                                if (ar2Key != null)
                                                {
                                                    nm = ""; valueAsByteArray = null;
                                                    try { valueAsByteArray = (Byte[])ar2Key.GetValue("Service UID"); }
                                                    catch { }
                                                    if (valueAsByteArray != null)
                                                    {
                                                        for (int n = 0; n < valueAsByteArray.Count(); n++)
                                                        {
                                                            nm += String.Format("{0:X2}", valueAsByteArray[n]);
                                                        }
                                                        if (string.Compare(nm, nmAID, true) == 0)
                                                        {
                                                            blnAIDFound = true;
                                                            if (!blhCustom)
                                                            {
                                                                this.OlReplyForwardSignature = this.GetStrValueFromRegistry("Reply-Forward Signature", ar2Key);
                                                                if (string.IsNullOrEmpty(this.OlReplyForwardSignature)) { this.OlReplyForwardSignature = sNone; }
                                                                this.OlSignature = this.GetStrValueFromRegistry("New Signature", ar2Key);
                                                                if (string.IsNullOrEmpty(this.OlSignature)) { this.OlSignature = sNone; }
                                                            }
                                                            else
                                                            {
                                                                this.OlAccount = this.GetStrValueFromRegistry("Account Name", ar2Key);
                                                            }
                                                        }
                                                    }
                                                    ar2Key.Close();
                                                }
                                                // The outer loop likewise stops after its first
                                                // StoreID match, whether or not an account entry was
                                                // found here.
                                                if (blnAIDFound)
                                                {
                                                    break;
                                                }
                                            }
                                            ar1Key.Close();
                                        }
                                    }
                                }
                            }
                            r2Key.Close();
                        }
                        if (blnFound)
                        {
                            break;
                        }
                    }
                    r1Key.Close();
                }
            }
        }
        /// <summary>
        /// Fallback lookup by display name, used when the StoreID lookup yields no account. A
        /// subkey's name is its 001f3006 string, or its 001f3001 string when the former equals
        /// "Microsoft Exchange Message Store". The name must equal sName ignoring case. The match
        /// supplies both signatures from its own key, and the account name through the same Service
        /// UID search as GetOLInfoByDeliveryStoreEntryID.
        /// </summary>
        private void GetOLInfoByStoreName(string sCurProfileName, 
                                            string sName)
        {
            this.OlSignature = sNone;
            this.OlReplyForwardSignature = sNone;
            this.OlAccount = "";

            if (!string.IsNullOrEmpty(sCurProfileName))
            {
                bool blnFound = false;
                string kname = @"Software\Microsoft\";
                if (this.iOLVersion > 14)
                {
                    kname += @"Office\" + this.sOLVersion + ".0" + @"\Outlook";
                }
                else
                {
                    kname += @"Windows NT\CurrentVersion\Windows Messaging Subsystem";
                }
                kname += @"\Profiles\" + sCurProfileName;

                RegistryKey RegKey = Registry.CurrentUser;
                RegistryKey r1Key = null;
                try { r1Key = RegKey.OpenSubKey(kname); }
                catch { }
                if (r1Key != null)
                {
                    string[] s1s = r1Key.GetSubKeyNames();
                    foreach (string s1 in s1s)
                    {
                        RegistryKey r2Key = null;
                        try { r2Key = r1Key.OpenSubKey(s1); }
                        catch { }
                        if (r2Key != null)
                        {
                            string nm = this.GetStrValueFromRegistry("001f3006", r2Key);
                            if (string.Compare(nm, @"Microsoft Exchange Message Store", true) == 0)
                            {
                                nm = this.GetStrValueFromRegistry("001f3001", r2Key);
                            }
                            if (string.Compare(sName, nm, true) == 0)
                            {
                                byte[] valueAsByteArray = null;
                                try { valueAsByteArray = (Byte[])r2Key.GetValue("01020fff"); }
                                catch { }
                                // Only a name match that has no 01020fff value ends the search. A
                                // name match that carries the value lets the loop go on to later
                                // subkeys.
                                if (valueAsByteArray == null)
                                {
                                    blnFound = true;
                                    this.OlReplyForwardSignature = this.GetStrValueFromRegistry("Reply-Forward Signature", r2Key);
                                    if (string.IsNullOrEmpty(this.OlReplyForwardSignature)) { this.OlReplyForwardSignature = sNone; }
                                    this.OlSignature = this.GetStrValueFromRegistry("New Signature", r2Key);
                                    if (string.IsNullOrEmpty(this.OlSignature)) { this.OlSignature = sNone; }

                                    string nmAID = ""; valueAsByteArray = null;
                                    try { valueAsByteArray = (Byte[])r2Key.GetValue("01023d0c"); }
                                    catch { }
                                    if (valueAsByteArray != null)
                                    {
                                        for (int n = 0; n < valueAsByteArray.Count(); n++)
                                        {
                                            nmAID += String.Format("{0:X2}", valueAsByteArray[n]);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(nmAID))
                                    {
                                        bool blnAIDFound = false;
                                        kname = @"9375CFF0413111d3B88A00104B2A6676";
                                        RegistryKey ar1Key = null;
                                        try { ar1Key = r1Key.OpenSubKey(kname); }
                                        catch { }
                                        if (ar1Key != null)
                                        {
                                            string[] as1s = ar1Key.GetSubKeyNames();
                                            foreach (string as1 in as1s)
                                            {
                                                RegistryKey ar2Key = null;
                                                try { ar2Key = ar1Key.OpenSubKey(as1); }
                                                catch { }
                                                if (ar2Key != null)
                                                {
                                                    nm = ""; valueAsByteArray = null;
                                                    try { valueAsByteArray = (Byte[])ar2Key.GetValue("Service UID"); }
                                                    catch { }
                                                    if (valueAsByteArray != null)
                                                    {
                                                        for (int n = 0; n < valueAsByteArray.Count(); n++)
                                                        {
                                                            nm += String.Format("{0:X2}", valueAsByteArray[n]);
                                                        }
                                                        if (string.Compare(nm, nmAID, true) == 0)
                                                        {
                                                            blnAIDFound = true;
                                                            this.OlAccount = this.GetStrValueFromRegistry("Account Name", ar2Key);
                                                        }
                                                    }
                                                    ar2Key.Close();
                                                }
                                                if (blnAIDFound)
                                                {
                                                    break;
                                                }
                                            }
                                            ar1Key.Close();
                                        }
                                    }
                                }
                            }
                            r2Key.Close();
                        }
                        if (blnFound)
                        {
                            break;
                        }
                    }
                    r1Key.Close();
                }
            }
        }
        /// <summary>
        /// Reads a registry value as text, whatever its type. A binary value is decoded as UTF-16LE
        /// with trailing NULs removed; a string value fails the byte[] cast and goes through
        /// ToString. A missing value makes ToString throw on null, which is caught, so the result
        /// is "". For example, bytes 57 00 6F 00 00 00 give "Wo". Surrounding whitespace is trimmed
        /// in every case.
        /// </summary>
        private string GetStrValueFromRegistry(string sV, RegistryKey rkey)
        {
            string p = "";
            byte[] valueAsByteArray = null;
            try { valueAsByteArray = (Byte[])rkey.GetValue(sV); }
            catch { }
            if (valueAsByteArray != null)
            {
                p = System.Text.Encoding.Unicode.GetString(valueAsByteArray).TrimEnd(new char[] { '\0' });
            }
            else
            {
                try { p = rkey.GetValue(sV).ToString(); }
                catch { }
            }
            return p.Trim();
        }
        /// <summary>
        /// Writes the two signature names into the profile subkey whose 01020fff value, hex-encoded
        /// as in GetOLInfoByDeliveryStoreEntryID, matches the StoreID, and then stops. Each name is
        /// stored as REG_BINARY UTF-16LE with one NUL appended, which GetStrValueFromRegistry
        /// strips again. An empty profile name, or no matching subkey, means nothing is written.
        /// </summary>
        private void SetCustomSignatures(string sCurProfileName, 
                                           string sDeliveryStoreEntryID, 
                                           string sNewSig, 
                                           string sRFSig)
        {
            if (!string.IsNullOrEmpty(sCurProfileName))
            {
                bool blnFound = false;
                string kname = @"Software\Microsoft\";
                if (this.iOLVersion > 14)
                {
                    kname += @"Office\" + this.sOLVersion + ".0" + @"\Outlook";
                }
                else
                {
                    kname += @"Windows NT\CurrentVersion\Windows Messaging Subsystem";
                }
                kname += @"\Profiles\" + sCurProfileName;

                RegistryKey RegKey = Registry.CurrentUser;
                RegistryKey r1Key = null;
                try { r1Key = RegKey.OpenSubKey(kname); }
                catch { }
                if (r1Key != null)
                {
                    string[] s1s = r1Key.GetSubKeyNames();
                    foreach (string s1 in s1s)
                    {
                        RegistryKey r2Key = null;
                        // Opened writable because the matching key needs SetValue; every subkey is
                        // opened this way while searching.
                        try { r2Key = r1Key.OpenSubKey(s1, true); }
                        catch { }
                        if (r2Key != null)
                        {
                            string nm = "";
                            byte[] valueAsByteArray = null;
                            try { valueAsByteArray = (Byte[])r2Key.GetValue("01020fff"); }
                            catch { }
                            if (valueAsByteArray != null)
                            {
                                for (int n = 0; n < valueAsByteArray.Count(); n++)
                                {
                                    nm += String.Format("{0:X2}", valueAsByteArray[n]);
                                }
                                if (string.Compare(nm, sDeliveryStoreEntryID, true) == 0)
                                {
                                    blnFound = true;

                                    // Turns the placeholder back into an empty name before
                                    // encoding. "Work" becomes "Work\0", which is 10 bytes, and
                                    // "(none)" becomes the NUL alone, 2 bytes, which reads back as
                                    // "" and shows as "(none)" on the next load.
                                    if (string.Compare(sRFSig, sNone, true) == 0) { sRFSig = ""; }
                                    sRFSig = sRFSig + '\0';
                                    valueAsByteArray = System.Text.Encoding.Unicode.GetBytes(sRFSig);
                                    r2Key.SetValue("Reply-Forward Signature", valueAsByteArray, RegistryValueKind.Binary);

                                    if (string.Compare(sNewSig, sNone, true) == 0) { sNewSig = ""; }
                                    sNewSig = sNewSig + '\0';
                                    valueAsByteArray = System.Text.Encoding.Unicode.GetBytes(sNewSig);
                                    r2Key.SetValue("New Signature", valueAsByteArray, RegistryValueKind.Binary);
                                }
                            }
                            try { r2Key.Close(); }
                            catch { }
                        }
                        if (blnFound)
                        {
                            break;
                        }
                    }
                    r1Key.Close();
                }
            }
        }
        /// <summary>
        /// Returns the folder name stored in the Signatures value under
        /// Software\Microsoft\Office\&lt;ver&gt;.0\Common\General; callers place it below
        /// ApplicationData\Microsoft. Falls back to "Signatures" when the version, key or value is
        /// missing or empty. For example, sVer "14" reads the 14.0 key.
        /// </summary>
        private string GetSigFolderName(string sVer)
        {
            string sFldName = "";
            if (!string.IsNullOrEmpty(sVer))
            {
                string kname = @"Software\Microsoft\Office\" + sVer + ".0" + @"\Common\General";
                RegistryKey RegKey = Registry.CurrentUser;
                RegistryKey r1Key = null;
                try { r1Key = RegKey.OpenSubKey(kname); }
                catch { }
                if (r1Key != null)
                {
                    // A missing value makes ToString throw on null; the catch leaves "", which the
                    // default below replaces.
                    try { sFldName = r1Key.GetValue("Signatures").ToString(); }
                    catch { }
                    r1Key.Close(); r1Key = null;
                }
            }
            if (string.IsNullOrEmpty(sFldName))
            {
                sFldName = "Signatures";
            }
            return sFldName;
        }

        /// <summary>
        /// Starts the IExplore program with the vendor address as its argument.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("IExplore", " http://www.vendor.example");
        }

        /// <summary>
        /// Applies a new-message signature choice to the selected lower row, its label and its
        /// preview. For "(none)", the preview uses the new signature of the currently selected
        /// upper row, not an account-matched row as RefreshPreview does, and stays empty when no
        /// upper row is selected. The blnRealClick guard makes programmatic combo changes made
        /// inside list handlers do nothing here.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                if (this.listView2.SelectedItems.Count > 0)
                {
                    this.listView2.SelectedItems[0].SubItems[1].Text = this.comboBox1.Text;

                    this.label101.Text = this.comboBox1.Text;
                    this.Text2.Text = "";
                    if (string.Compare(this.label101.Text, sNone, true) == 0)
                    {
                        if (this.listView1.SelectedItems.Count > 0)
                        {
                            this.PopulateSigTextBoxes(this.Text2, this.listView1.SelectedItems[0].SubItems[1].Text);
                        }
                    }
                    else
                    {
                        this.PopulateSigTextBoxes(this.Text2, this.label101.Text);
                    }

                    this.listView2.Focus();
                    // Together with the matching call in comboBox2_SelectedIndexChanged, this is
                    // the only place the page is marked dirty; the host is told through
                    // SetIsDirty.
                    this.SetIsDirty(true);
                }
                blnRealClick = true;
            }
        }

        /// <summary>
        /// Mirrors comboBox1_SelectedIndexChanged for the reply-forward column, label201 and Text3.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                if (this.listView2.SelectedItems.Count > 0)
                {
                    this.listView2.SelectedItems[0].SubItems[2].Text = this.comboBox2.Text;

                    this.label201.Text = this.comboBox2.Text;
                    this.Text3.Text = "";
                    if (string.Compare(this.label201.Text, sNone, true) == 0)
                    {
                        if (this.listView1.SelectedItems.Count > 0)
                        {
                            this.PopulateSigTextBoxes(this.Text3, this.listView1.SelectedItems[0].SubItems[2].Text);
                        }
                    }
                    else
                    {
                        this.PopulateSigTextBoxes(this.Text3, this.label201.Text);
                    }

                    this.listView2.Focus();
                    this.SetIsDirty(true);
                }
                blnRealClick = true;
            }
        }
        /// <summary>
        /// Returns the row under the pointer. If the mouse is released over empty space in a
        /// non-empty list, it returns the row selected at mouse down, or the last row if none was
        /// selected then. For example, with three rows and no earlier selection, a click below them
        /// yields Items[2]. Returns null for an empty list.
        /// </summary>
        private ListViewItem GetLVIMouse(ListView lv, MouseEventArgs e)
        {
            ListViewItem oLVI = lv.GetItemAt(e.X, e.Y);
            if (oLVI == null && lv.Items.Count > 0)
            {
                if (this.intLastSelectedItemsCount < 1)
                {
                    if (lv.Items.Count > 0)
                    {
                        oLVI = lv.Items[lv.Items.Count - 1];
                    }
                }
                else
                {
                    if (intLastSelectedItemIndex >= 0)
                    {
                        oLVI = lv.Items[intLastSelectedItemIndex];
                    }
                }
            }
            return oLVI;
        }
        /// <summary>
        /// Handles upper-list clicks and keys; here lv is the lower list. It selects the upper row,
        /// then clears every lower selection. That way RefreshPreview, which prefers the lower
        /// list, shows the upper row, and SelectItemInCombo disables the combos.
        /// </summary>
        private void selListViewItem1(ListView lv, ListViewItem lvi)
        {
            if (lvi != null) { lvi.Selected = true; }

            foreach (ListViewItem lviSel in lv.SelectedItems)
            {
                lviSel.Selected = false;
            }

            this.RefreshPreview();
            this.SelectItemInCombo();
        }
        /// <summary>
        /// Handles lower-list clicks and keys; here lv is the upper list. It selects the lower row
        /// and, when its Account column is non-empty, selects each upper row whose Account text
        /// equals it exactly, case included, and deselects the rest. If lvi is null, nothing
        /// changes, not even the preview.
        /// </summary>
        private void selListViewItem2(ListView lv, ListViewItem lvi)
        {
            string sTag = "";
            if (lvi != null)
            {
                lvi.Selected = true;
                sTag = lvi.SubItems[3].Text;
                if (!string.IsNullOrEmpty(sTag))
                {
                    foreach (ListViewItem lviT in lv.Items)
                    {
                        lviT.Selected = lviT.SubItems[3].Text == sTag;
                    }
                }
                this.RefreshPreview();
                this.SelectItemInCombo();
            }
        }
        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            lvMouseDown(listView1);
        }
        private void listView2_MouseDown(object sender, MouseEventArgs e)
        {
            lvMouseDown(listView2);
        }
        /// <summary>
        /// Records how many rows are selected, and the first one's index or -1, before the click
        /// changes the selection. GetLVIMouse reads both values on mouse up.
        /// </summary>
        private void lvMouseDown(ListView lv)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                this.intLastSelectedItemsCount = lv.SelectedItems.Count;
                if (this.intLastSelectedItemsCount > 0)
                {
                    this.intLastSelectedItemIndex = lv.SelectedItems[0].Index;
                }
                else
                {
                    this.intLastSelectedItemIndex = -1;
                }

                blnRealClick = true;
            }
        }
        /// <summary>
        /// After any key release, does for the upper selection what a click would do to the other
        /// list, the preview and the combos. Does nothing when the upper list has no selection.
        /// </summary>
        private void listView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                ListViewItem lvi = null;
                if (this.listView1.Items.Count > 0)
                {
                    if (this.listView1.SelectedItems.Count > 0)
                    {
                        lvi = this.listView1.SelectedItems[0];
                        selListViewItem1(this.listView2, lvi);
                    }
                }
                blnRealClick = true;
            }
        }
        /// <summary>
        /// Lower-list counterpart of listView1_KeyUp. It syncs the upper list, preview and combos
        /// to the selected lower row.
        /// </summary>
        private void listView2_KeyUp(object sender, KeyEventArgs e)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                ListViewItem lvi = null;
                if (this.listView2.SelectedItems.Count > 0)
                {
                    lvi = this.listView2.SelectedItems[0];
                    selListViewItem2(this.listView1, lvi);
                }
                blnRealClick = true;
            }
        }
        private void listView1_MouseUp(object sender, MouseEventArgs e)
        {
            lvMouseUp(this.listView2, this.listView1, e);
        }
        private void listView2_MouseUp(object sender, MouseEventArgs e)
        {
            lvMouseUp(this.listView1, this.listView2, e);
        }
        /// <summary>
        /// lv2 is the clicked list and lv1 is the other one. The branch depends on the clicked
        /// list's Name being "listView1", as set in InitializeComponent. If that Name changed,
        /// upper-list clicks would take the lower-list path.
        /// </summary>
        private void lvMouseUp(ListView lv1, ListView lv2, MouseEventArgs e)
        {
            if (blnRealClick)
            {
                blnRealClick = false;
                if (lv2.Name == "listView1")
                {
                    selListViewItem1(lv1, GetLVIMouse(lv2, e));
                }
                else
                {
                    selListViewItem2(lv1, GetLVIMouse(lv2, e));
                }

                blnRealClick = true;
            }
        }
        /// <summary>
        /// Arms the one-time Paint skip so that opening the list does not lose focus to a list
        /// view.
        /// </summary>
        private void comboBox1_DropDown(object sender, EventArgs e)
        {
            blnComboClicked = true;
        }

        /// <summary>
        /// Does the same as comboBox1_DropDown for the reply-forward combo.
        /// </summary>
        private void comboBox2_DropDown(object sender, EventArgs e)
        {
            blnComboClicked = true;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listView2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
