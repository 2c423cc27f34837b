/*
 * Checks the add-in's dial menus: the item menu of a contact, the item menu of a mail, and a
 * mail's contact card. Each test compares the labels offered with the phone numbers seeded for
 * that person, and some click an entry and wait for the server's record of the call. Dial marks
 * the server log before its click, and the line it waits for must carry the expected user, number
 * and answer. Each test logs in first, because other tests of the same collection log out and
 * leave that state behind.
 */
using System.Linq;
using OutlookStandIn.Model;
using Xunit;

namespace myPortalSmartAddin.Tests
{
    /// <summary>Dialling a contact, a mail's sender and a contact card, and the lookups they rest on.</summary>
    [Collection("Outlook")]
    public class DialTests
    {
        private readonly Outlook _o;

        public DialTests(Outlook outlook)
        {
            _o = outlook;
            _o.LogIn();
        }

        private OutlookMail Mail(string subject) => _o.Item<OutlookMail>(m => m.Subject == subject);

        /// <summary>Clicks the menu entry that starts with the label and returns the server's answer to the call.</summary>
        private string Dial(System.Collections.Generic.IEnumerable<System.Windows.Forms.ToolStripItem> entries, string label, string number)
        {
            // The mark is taken before the click, so the awaited call line is read from the log
            // written after this point and an earlier dial of the same number is not matched.
            var mark = Server.Mark();
            // An entry is matched by the start of its label and the first match wins. With Klaus's
            // menu, "Home" picks "Home: +49 89 123 4567", which comes before "Home2: ...".
            _o.Click(entries.First(e => _o.Labels(new[] { e })[0].StartsWith(label)));
            // The number is the form the server must receive, without spaces. For example, the
            // label "Car: +49 171 444 5566" must arrive as number=+491714445566.
            return Server.Line(mark, "MkCall user=alice", "number=" + number, "-> ok calling");
        }

        [Fact]
        public void ContactMenuListsTheContactsNumbers_ClickCalls_NoNumberGetsItsEntryAndMessage()
        {
            var menu = _o.ItemMenu(_o.Item<OutlookContact>(c => c.FirstName == "Klaus"));
            Assert.Equal(new[] { "Call contact" }, _o.Labels(menu.Cast<System.Windows.Forms.ToolStripItem>()));
            var numbers = _o.Open(menu[0]);
            // The labels appear in this order and are checked in this order. A contact with a
            // second home number gets "Home2" as its label.
            Assert.Equal(new[] { "Home: +49 89 123 4567", "Home2: +49 89 123 4568", "Car: +49 171 444 5566" }, _o.Labels(numbers));
            Dial(numbers, "Car", "+491714445566");

            // Tom has no phone number. His submenu still holds one entry, and clicking it shows a
            // message box.
            var none = _o.Open(_o.ItemMenu(_o.Item<OutlookContact>(c => c.FirstName == "Tom"))[0]);
            Assert.Equal(new[] { "No phone number found" }, _o.Labels(none));
            _o.Click(none[0]);
            var box = _o.Box("Phone Server Outlook Add-in");
            Assert.Equal("No phone number is known for this contact.", Outlook.Text(box));
            // The box is answered so that no modal dialog is left open for the next test.
            _o.Answer(box, "OK");
        }

        [Fact]
        public void MailMenuListsTheLocalContactsNumbers_ElseTheGlobalAddressListEntrys()
        {
            // Lena's numbers come from her local contact.
            var lena = _o.Open(_o.ItemMenu(Mail("Delivery dates"))[0]);
            Assert.Equal(new[] { "Business: +49 40 2211 300", "Mobile: +49 151 2233 4455" }, _o.Labels(lena));
            Dial(lena, "Mobile", "+4915122334455");

            // Carl has no local contact, so these numbers are expected from his address list
            // entry.
            var carl = _o.Open(_o.ItemMenu(Mail("Quarterly figures"))[0]);
            Assert.Equal(new[] { "Business: +49 89 7000 120", "Mobile: +49 170 555 0120" }, _o.Labels(carl));
        }

        [Fact]
        public void ContactCardListsTheAddressBookContactsNumbers_ElseTheExchangeUsers()
        {
            // The card may list more than the two numbers, so this only checks that one label is
            // present. It then dials Business here, where the item menu test dialled Mobile.
            var lena = _o.Open(_o.CardMenu(Mail("Delivery dates"))[0]);
            Assert.Contains("Mobile: +49 151 2233 4455", _o.Labels(lena));
            Dial(lena, "Business", "+49402211300");

            var carl = _o.Labels(_o.Open(_o.CardMenu(Mail("Quarterly figures"))[0]));
            Assert.Contains(carl, l => l.Contains("+49 89 7000 120"));
            Assert.Contains(carl, l => l.Contains("+49 170 555 0120"));
        }

        [Fact]
        public void ContactCardFindsTheMatchingContactInANestedFolder()
        {
            // Maria is an Exchange user without directory numbers; her contact is in Contacts\Suppliers
            var maria = _o.Labels(_o.Open(_o.CardMenu(Mail("Trade fair stand"))[0]));
            // Contains with a predicate matches the number inside any label, whatever its prefix.
            Assert.Contains(maria, l => l.Contains("+49 160 777 8899"));
        }

        [Fact]
        public void MailMenuOfASenderWithoutAddressShowsNoNumber_AlsoAfterASenderWithNumbers()
        {
            // The order matters: a sender with numbers is opened first, so the second menu proves
            // that those numbers do not carry over to a sender without an address.
            Assert.NotEmpty(_o.Open(_o.ItemMenu(Mail("Delivery dates"))[0]));
            Assert.Equal(new[] { "No phone number found" }, _o.Labels(_o.Open(_o.ItemMenu(Mail("Call me back"))[0])));
        }
    }
}
