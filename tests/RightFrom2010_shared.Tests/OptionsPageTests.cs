using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RightFrom2010_shared.Tests
{
    public class OptionsPageTests
    {
        [Fact]
        public void PageListsTheMailboxesAndApplySavesTheSignatureChosenForAnAdditionalMailbox()
        {
            Outlook.Application oOutlook = OutlookSession.Start();
            OutlookSession.Connect(oOutlook);
            Outlook.OptionsDialog oDialog = new Outlook.OptionsDialog(oOutlook);
            // Show rather than ShowDialog keeps control in the test. DoEvents processes pending
            // messages so that the page is laid out and filled before the lists are read.
            oDialog.Show();
            Application.DoEvents();

            ListView listView1 = (ListView)oDialog.Controls.Find("listView1", true).Single();
            ListView listView2 = (ListView)oDialog.Controls.Find("listView2", true).Single();
            // Each list must hold exactly one row, as Row requires: the primary mailbox in
            // listView1 and the additional Sales mailbox in listView2.
            Assert.Equal(new[] { "John Doe", "John", "John short", "John Doe" }, Row(listView1));
            Assert.Equal(new[] { "Sales", "(none)", "(none)", "John Doe" }, Row(listView2));
            Button btnApply = (Button)oDialog.Controls.Find("btnApply", true).Single();
            Assert.False(btnApply.Enabled);

            // The user clicks Sales, then picks the New signature "Sales".
            Rectangle rcSales = listView2.Items[0].Bounds;
            // OnMouseUp is protected, so it is invoked by reflection. The click point lies 5
            // pixels inside the Sales item's bounds.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(listView2,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, rcSales.X + 5, rcSales.Y + 5, 0) });
            ComboBox comboBox1 = (ComboBox)oDialog.Controls.Find("comboBox1", true).Single();
            comboBox1.SelectedItem = "Sales";
            Assert.Equal("Contoso Sales\r\nsales@contoso.example\r\n", oDialog.Controls.Find("Text2", true).Single().Text);
            // Apply is enabled only after the page reports its change through the site, whose
            // OnStatusChange makes the dialog read Dirty.
            Assert.True(btnApply.Enabled);

            btnApply.PerformClick();
            // After the dirty pages are applied, the dialog reads Dirty again and disables Apply.
            Assert.False(btnApply.Enabled);
            oDialog.Close();

            // A new message opened in Sales carries the signature chosen on the page, so Apply
            // saved it where the add-in reads it.
            Outlook.MailItem oMailItem = OutlookSession.Open(oOutlook, "Sales", OutlookSession.NewMail(oOutlook));
            Assert.Contains("Contoso Sales", oMailItem.HTMLBody);
        }

        private static string[] Row(ListView lv)
        {
            // Returns the texts of the one item's subitems in column order. Single throws unless
            // the list has exactly one item.
            return lv.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(lvsi => lvsi.Text).ToArray();
        }
    }
}
