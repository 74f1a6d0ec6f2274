using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace RightFrom2010_shared.Tests
{
    public class ConnectTests
    {
        private const string sSalesMailbox = "/o=Contoso/ou=Exchange Administrative Group/cn=Recipients/cn=sales";

        /// <summary>
        /// Version 14 keeps the profile under the Windows Messaging Subsystem key and version 16
        /// keeps it under Office\16.0\Outlook, so the same expectations must hold with the profile
        /// under either key.
        /// </summary>
        [Theory]
        [InlineData("14.0.7015.1000")]
        [InlineData("16.0.4266.1001")]
        public void NewMessageInAdditionalMailboxIsFromItWithItsCustomSignature(string sVersion)
        {
            Outlook.Application oOutlook = OutlookSession.Start(sVersion);
            // Sales gets the custom New signature "Sales" and an empty Reply-Forward signature,
            // which is written as just a NUL.
            OutlookSession.SetCustomSignatures(oOutlook, "Sales", "Sales", "");
            OutlookSession.Connect(oOutlook);

            Outlook.MailItem oMailItem = OutlookSession.NewMail(oOutlook);
            oMailItem.HTMLBody = "<p>Hello</p>";
            OutlookSession.Open(oOutlook, "Sales", oMailItem);

            // The From is the Sales store's display name, its mailbox DN and the Exchange address
            // type EX, rather than the primary mailbox's.
            Assert.Equal("Sales", OutlookSession.From(oMailItem, "0x0042001F"));
            Assert.Equal(sSalesMailbox, OutlookSession.From(oMailItem, "0x0065001F"));
            Assert.Equal("EX", OutlookSession.From(oMailItem, "0x0064001F"));
            // An empty subject still gets the demo prefix, so only the prefix and its trailing
            // space remain.
            Assert.Equal("RightFrom DEMO VERSION ", oMailItem.Subject);
            // The signature's HTML goes ahead of the existing body, separated by CRLF, with its
            // image path pointing into the signatures folder under the test's config folder.
            Assert.Equal("<p><img src=\"" + OutlookSession.sSignaturesFolder + "/Sales_files/image001.png\" alt=\"Contoso\">" +
                         "<br>Contoso Sales<br>sales@contoso.example</p>\r\n<p>Hello</p>", oMailItem.HTMLBody);

            // Saved as a draft and opened again: left as it was saved.
            oMailItem.Save();
            // Save gives the item an EntryID. The second Open must change neither the subject nor
            // the body, so the prefix and signature are not added twice.
            string sSavedBody = oMailItem.HTMLBody;
            OutlookSession.Open(oOutlook, "Sales", oMailItem);
            Assert.Equal("RightFrom DEMO VERSION ", oMailItem.Subject);
            Assert.Equal(sSavedBody, oMailItem.HTMLBody);
        }

        [Fact]
        public void ReplyInAdditionalMailboxTakesTheReplyForwardSignatureCustomElseTheAccounts()
        {
            Outlook.Application oOutlook = OutlookSession.Start();
            OutlookSession.SetCustomSignatures(oOutlook, "Sales", "Sales", "John");
            OutlookSession.Connect(oOutlook);
            Outlook.MailItem oReceived = OutlookSession.NewMail(oOutlook);
            oReceived.Subject = "Quarterly figures";
            oReceived.Sent = true;

            // Each call to Reply makes a new item whose subject is "RE: " plus the received
            // subject, so the reply starts with an empty body.
            Outlook.MailItem oReply = OutlookSession.Open(oOutlook, "Sales", oReceived.Reply());
            Assert.Equal("RightFrom DEMO VERSION RE: Quarterly figures", oReply.Subject);
            // The custom Reply-Forward signature "John" is used even though the New signature is
            // "Sales", so a reply's body is that signature alone.
            Assert.Equal("<p>John Doe<br>Contoso Ltd.</p>\r\n", oReply.HTMLBody);

            OutlookSession.SetCustomSignatures(oOutlook, "Sales", "Sales", "");
            oReply = OutlookSession.Open(oOutlook, "Sales", oReceived.Reply());
            // With the custom Reply-Forward signature empty, the reply takes the account's own
            // Reply-Forward signature, which gives this different body.
            Assert.Equal("<p>John</p>\r\n", oReply.HTMLBody);
        }

        [Fact]
        public void MessagesTheAddInDoesNotHandleAreLeftAsTheyWere()
        {
            // Neither a new message in the primary "John Doe" store nor a received message opened
            // as it is gets the From, prefix or signature, even though Sales has custom signatures
            // of both kinds.
            Outlook.Application oOutlook = OutlookSession.Start();
            OutlookSession.SetCustomSignatures(oOutlook, "Sales", "Sales", "Sales");
            OutlookSession.Connect(oOutlook);

            Outlook.MailItem oPrimary = OutlookSession.NewMail(oOutlook);
            oPrimary.Subject = "Lunch";
            OutlookSession.Open(oOutlook, "John Doe", oPrimary);

            Outlook.MailItem oReceived = OutlookSession.NewMail(oOutlook);
            oReceived.Subject = "Quarterly figures";
            oReceived.Sent = true;
            OutlookSession.Open(oOutlook, "Sales", oReceived);

            foreach (Outlook.MailItem oMailItem in new[] { oPrimary, oReceived })
            {
                Assert.Null(OutlookSession.From(oMailItem, "0x0042001F"));
                Assert.DoesNotContain("DEMO", oMailItem.Subject);
                Assert.Equal("", oMailItem.HTMLBody);
            }
        }
    }
}
