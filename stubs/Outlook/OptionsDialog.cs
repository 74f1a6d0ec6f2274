// Stand-in for Outlook's Options dialog and its property page interfaces (Microsoft.Office.Interop.Outlook): the host's part.
// It raises OptionsPagesAdd, shows each added page in a tab under its title, and hands every page a site
// whose OnStatusChange makes it read the pages' Dirty; Apply and OK apply the dirty pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook
{
    public interface PropertyPage
    {
        void Apply();

        bool Dirty { get; }

        void GetPageInfo(ref string HelpFile, ref int HelpContext);
    }

    public class PropertyPages
    {
        internal List<KeyValuePair<object, string>> oPages = new List<KeyValuePair<object, string>>();

        public void Add(object Page, string Title)
        {
            oPages.Add(new KeyValuePair<object, string>(Page, Title));
        }
    }

    public class PropertyPageSite
    {
        // The site of the Options dialog that is open, which Outlook hands to its pages as their ActiveX client site.
        internal static PropertyPageSite oOpenSite = null;

        private OptionsDialog oDialog = null;

        internal PropertyPageSite(Application oApplication, OptionsDialog oOptionsDialog)
        {
            Application = oApplication;
            oDialog = oOptionsDialog;
        }

        public Application Application { get; private set; }

        public void OnStatusChange()
        {
            oDialog.ReadDirty();
        }
    }

    public class OptionsDialog : Form
    {
        private PropertyPages oPages = new PropertyPages();
        private Button btnApply = null;

        public OptionsDialog(Application oApplication)
        {
            Text = "Outlook Options";
            ClientSize = new Size(540, 580);
            PropertyPageSite.oOpenSite = new PropertyPageSite(oApplication, this);
            AppDomain.CurrentDomain.TypeResolve += TypeResolve;
            oApplication.RaiseOptionsPagesAdd(oPages);

            TabControl tabPages = new TabControl();
            tabPages.SetBounds(4, 4, 532, 540);
            foreach (KeyValuePair<object, string> oPage in oPages.oPages)
            {
                TabPage tabPage = new TabPage(oPage.Value);
                tabPage.Controls.Add((Control)oPage.Key);
                tabPages.TabPages.Add(tabPage);
            }
            Controls.Add(tabPages);

            Button btnOK = AddButton("OK", 292);
            btnOK.Click += (sender, e) => { ApplyDirtyPages(); Close(); };
            AcceptButton = btnOK;
            Button btnCancel = AddButton("Cancel", 373);
            btnCancel.Click += (sender, e) => Close();
            CancelButton = btnCancel;
            btnApply = AddButton("Apply", 454);
            btnApply.Enabled = false;
            btnApply.Click += (sender, e) => ApplyDirtyPages();
        }

        private Button AddButton(string sText, int iLeft)
        {
            Button btn = new Button();
            btn.Name = "btn" + sText;
            btn.Text = sText;
            btn.SetBounds(iLeft, 548, 75, 24);
            Controls.Add(btn);
            return btn;
        }

        internal void ReadDirty()
        {
            btnApply.Enabled = oPages.oPages.Exists(oPage => ((PropertyPage)oPage.Key).Dirty);
        }

        private void ApplyDirtyPages()
        {
            foreach (KeyValuePair<object, string> oPage in oPages.oPages)
            {
                if (((PropertyPage)oPage.Key).Dirty)
                {
                    ((PropertyPage)oPage.Key).Apply();
                }
            }
            ReadDirty();
        }

        // Windows Forms on Windows finds the ActiveX client site through its internal UnsafeNativeMethods.IOleObject;
        // Mono's has no such type and asks here, where the stand-in below answers with this dialog's site.
        private static Assembly TypeResolve(object sender, ResolveEventArgs e)
        {
            return e.Name.StartsWith("System.Windows.Forms.UnsafeNativeMethods") ? typeof(OptionsDialog).Assembly : null;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            AppDomain.CurrentDomain.TypeResolve -= TypeResolve;
            PropertyPageSite.oOpenSite = null;
            base.OnFormClosed(e);
        }
    }
}

namespace System.Windows.Forms
{
    // Stand-in for the ActiveX hosting of Windows Forms on Windows, which hands a property page its client site.
    internal static class UnsafeNativeMethods
    {
        public class IOleObject
        {
            public static Microsoft.Office.Interop.Outlook.PropertyPageSite GetClientSite()
            {
                return Microsoft.Office.Interop.Outlook.PropertyPageSite.oOpenSite;
            }
        }
    }
}
