/*
 * Drives the installer's location screen in new-install mode to check the site name proposed from
 * a customer name. For each name it clicks a free slot, answers the customer-name form, and reads
 * the proposed site name on the start form before backing out. The test compares that name and any
 * message box texts with the expected values.
 */
using System;
using System.Windows.Forms;
using WebBussSetup;
using Xunit;

namespace Backend.Tests.Setup
{
    /// <summary>The rule a new install rests on: the customer's name, required, gives the proposed site name.</summary>
    [Collection("Setup")]
    public class InstallerRuleTests
    {
        private readonly SetupFixture _fx;

        public InstallerRuleTests(SetupFixture fx)
        {
            _fx = fx;
            // Fails each test at once when no X display is available, instead of hanging on the
            // forms.
            Assert.True(fx.HasDisplay, "no X display: install Xvfb or set DISPLAY");
        }

        [Theory]
        [InlineData("示例超市", "WebBuss_SLCS")]
        [InlineData("Acme 2", "WebBuss_ACME2")]
        [InlineData("★", "WebBuss_3")]
        [InlineData("", null)]
        public void TheCustomerNameGivesTheSiteName(string cust, string site)
        {
            _fx.NewScene("name");
            string proposed = null;
            User user = null;
            _fx.Ui(() =>
            {
                // Mode "0" is the mode in which free slots can be clicked.
                FrmLocation loc = new FrmLocation(new FrmWelcome(), "0");
                loc.Show();
                User.Wait(() => loc.Visible);
                // The script types the name and presses OK. An empty name raises a message box,
                // which User answers, and then the script cancels, so FrmStart never appears and
                // proposed stays null.
                using (user = new User(f =>
                    f is FrmCustName ? () => { User.Type(f, "txtCustName", cust); User.Click(f, "btnOK"); if (cust == "") User.Click(f, "btnCancel"); } :
                    f is FrmStart ? () => { proposed = User.Get<TextBox>(f, "txtWebSite").Text; User.Click(f, "btnReturn"); } :
                    (Action)null))
                {
                    // The slot is clicked while User is active, so User handles the forms this
                    // click opens.
                    User.Click(loc, "lc3");
                }
                loc.Close();
            });

            Assert.Equal(site, proposed);
            // Only the empty name produces a message, and exactly one. For example, "Acme 2" gives
            // WebBuss_ACME2 with no message.
            Assert.Equal(cust == "" ? new[] { "请输入客户名称！" } : new string[0], user.Messages.ToArray());
        }
    }
}
