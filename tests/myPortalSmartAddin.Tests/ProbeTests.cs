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

        [Fact]
        public void Probe()
        {
            _out.WriteLine("options at start " + _o.OptionsShownAtStart);
            _out.WriteLine(string.Join(",", _o.Ui(() => Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Visible + ":" + f.Text).ToArray())));
            _out.WriteLine(string.Join(",", _o.Ui(() => Outlook.All(_o.Window).OfType<Button>().Select(b => b.Text + "/" + b.Enabled).ToArray())));
            _o.LogIn();
            _out.WriteLine("logged in; status " + _o.Status);
            _out.WriteLine(Server.Log);
        }
    }
}
