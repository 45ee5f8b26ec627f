/*
 * Runs the screen through the stub viewer and checks it only by what can be seen from outside: the
 * combo boxes' items and selections, a label's text and the lines written to the console. xUnit
 * builds a new instance of this class for each test, so the constructor opens a fresh form every
 * time. SVSecurity.Load clears the users and profiles before reading users.txt, so a profile
 * changed by one test does not carry into the next. Tests pick entries through SelectedText or
 * SelectedIndex, press Button2 through its mouse-up, and read profiles back through
 * ProfileShownFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Graphics.Objects.ScriptObjects;
using SmartView.Viewer;
using Xunit;

namespace SmartView.CustomLogic.Tests
{
    // The viewer's API is static: the tests stay in this one class so that they run one after another.
    public class ScreenTests
    {
        private readonly StringWriter m_Output = new StringWriter();
        private readonly ScreenForm m_Form;

        public ScreenTests()
        {
            // Set before Open so that the lines written while the screen opens are captured too;
            // the first test reads them back in order.
            Console.SetOut(m_Output);
            m_Form = ScreenForm.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt"), "admin");
        }

        private IComboBox Combo(string name)
        {
            return (IComboBox)m_Form.getScriptGraphicObjectByName(name);
        }

        /// <summary>
        /// Selecting eng1 first means that selecting the user is a change of selection, so the
        /// profile combo is refreshed even if that user was already selected. For user "eng1"
        /// itself there is no change, so that user cannot be read back this way.
        /// </summary>
        private string ProfileShownFor(string user)
        {
            Combo("ComboBox1").SelectedText = "eng1";
            Combo("ComboBox1").SelectedText = user;
            return Combo("ComboBox2").SelectedText;
        }

        /// <summary>
        /// Calls the protected OnMouseUp through reflection with a left-button release at (5, 5),
        /// which raises the button's MouseUp event without a shown window or real input.
        /// </summary>
        private void ClickButton2()
        {
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(m_Form.getScriptGraphicObjectByName("Button2"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void OpeningListsUsersAndProfilesAndShowsTheFirstUser()
        {
            string[] profiles = { "Administrator", "Engineer", "Operator", "Guest" };
            Assert.Equal(new[] { "admin", "eng1", "op1", "op2" }, Combo("ComboBox1").Items.Cast<string>());
            Assert.Equal(profiles, Combo("ComboBox2").Items.Cast<string>());
            Assert.Equal("admin", Combo("ComboBox1").SelectedText);
            Assert.Equal("Administrator", Combo("ComboBox2").SelectedText);
            Assert.Equal("Current user: admin", ((Control)m_Form.getScriptGraphicObjectByName("Label2")).Text);
            // Startup is raised before OnOpen, so the service-client line comes first; the four
            // profile names follow in their order in users.txt.
            string[] output = m_Output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Service client Startup started", "On open ScrChangeUserProfileTpl02" }.Concat(profiles), output.Take(6));
        }

        [Fact]
        public void PickingAUserShowsThatUsersProfile()
        {
            // Index 2 is op1, the third user listed, whose profile is Operator.
            Combo("ComboBox1").SelectedIndex = 2;
            Assert.Equal("Operator", Combo("ComboBox2").SelectedText);
        }

        [Fact]
        public void Button2GivesTheSelectedUserTheSelectedProfile()
        {
            Combo("ComboBox1").SelectedText = "op1";
            Combo("ComboBox2").SelectedText = "Guest";
            ClickButton2();
            // Reading back through ProfileShownFor reselects op1, so "Guest" comes from the stored
            // profile and not from the combo left as the test set it.
            Assert.Equal("Guest", ProfileShownFor("op1"));
            Assert.Contains("Audit: Changing profile: Changed User Profile - User: op1", m_Output.ToString());
        }

        [Fact]
        public void Button2RefusesTheLoggedUser()
        {
            bool shown = false;
            // A Windows Forms timer ticks on the UI thread and keeps ticking while a dialog runs
            // its own message loop. It closes the error form so that ClickButton2 can return, and
            // shown records that the form appeared. ComboBox1 still holds admin, the logged-in
            // user, from opening.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error changing profile");
                if (box != null)
                {
                    timer.Stop();
                    shown = true;
                    box.Close();
                }
            };
            timer.Start();
            Combo("ComboBox2").SelectedText = "Guest";
            ClickButton2();
            Assert.True(shown);
            Assert.Equal("Administrator", ProfileShownFor("admin"));
            Assert.DoesNotContain("Audit", m_Output.ToString());
        }

        [Fact]
        public void Button2WithAnUnknownProfileChangesNothing()
        {
            Combo("ComboBox1").SelectedText = "op1";
            // Index -1 clears the selection, so SelectedText reads null as the chosen profile; op1
            // keeps Operator and no audit line is written.
            Combo("ComboBox2").SelectedIndex = -1;
            ClickButton2();
            Assert.Equal("Operator", ProfileShownFor("op1"));
            Assert.DoesNotContain("Audit", m_Output.ToString());
        }

        [Fact]
        public void ClosingTheWindowDisposesTheScreen()
        {
            Control button = (Control)m_Form.getScriptGraphicObjectByName("Button2");
            // Show creates the window so that Close goes through the closing events, FormClosed
            // included, which Open wired to dispose the logic; closing a shown form also disposes
            // its controls.
            m_Form.Show();
            m_Form.Close();
            Assert.True(button.IsDisposed);
            Assert.Null(typeof(ScrChangeUserProfileTpl02).GetField("m_oWindow", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }

        [Fact]
        public void ScreenTagsAnswerNull()
        {
            // A fresh instance with no Document assigned is enough to read a screen tag.
            Assert.Null(new ScrChangeUserProfileTpl02().getScreenTagValue("#Tag1.Value"));
        }
    }
}
