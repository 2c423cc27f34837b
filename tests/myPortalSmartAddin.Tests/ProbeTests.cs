using System.Linq;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

namespace myPortalSmartAddin.Tests
{
    [Collection("Outlook")]
    public class ProbeTests
    {
        private readonly Outlook _o;
        private readonly ITestOutputHelper _out;
        public ProbeTests(Outlook o, ITestOutputHelper output) { _o = o; _out = output; }
        void S(string at) => _out.WriteLine(at + ": LoggedIn=" + _o.Ui(() => _o.AddIn.Data.LoggedIn) + " TryLogin=" + _o.Ui(() => _o.AddIn.Data.TryLogin));

        [Fact]
        public void ProbeX()
        {
            _o.LogIn(); S("login");
            _o.Restart(); S("restart");
            Outlook.Until(() => _o.LoggedIn, "in"); S("in");
            _o.OpenOptions(); S("open");
            _o.Click(Outlook.Find<Button>(_o.Options, "cancelButton")); S("cancel");
            System.Threading.Thread.Sleep(500); S("later");
            var disposed = false;
            _o.Ui(() => ((System.ComponentModel.Component)Outlook.Get(_o.AddIn.ContactSyncer, "_bgwContactReaderChecker")).Disposed += (s, e) => disposed = true);
            _o.Restart();
            _out.WriteLine("disposed " + disposed);
        }
    }
}
