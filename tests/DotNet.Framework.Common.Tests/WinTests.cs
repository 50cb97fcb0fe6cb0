using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using DotNet.FrameWork.Common.Win;
using Xunit;

namespace DotNet.Framework.Common.Tests {
    /// <summary>
    /// Opens each dialog on a thread of its own and answers it as a person would, with xdotool on the
    /// display that xvfb-run gives.
    /// </summary>
    public class DialogHelperTests : TempFolderTests {
        private static bool Xdotool(string args) {
            using(Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false })) {
                if(!p.WaitForExit(20000)) {
                    p.Kill();
                    throw new InvalidOperationException("xdotool " + args + " timed out");
                }
                return p.ExitCode == 0;
            }
        }

        private static Form Find(string caption) {
            try {
                return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption && f.Visible);
            } catch(InvalidOperationException) {
                // The dialog's thread changed the list while it was read.
                return null;
            }
        }

        /// <summary>
        /// Runs show on its own thread, waits for the window with this caption, lets look see it, then
        /// answers it: types typed and presses Return, or presses Escape where typed is null. Gives
        /// back what show returned.
        /// </summary>
        private static T Answer<T>(Func<T> show, string caption, string typed, Action<Form> look = null) {
            T result = default(T);
            var thread = new Thread(() => result = show());
            thread.Start();
            Form form = null;
            for(int i = 0; i < 200 && (form = Find(caption)) == null; i++) {
                Thread.Sleep(100);
            }
            Assert.NotNull(form);
            look?.Invoke(form);
            // Focus fails until the window is mapped.
            for(int i = 0; i < 100 && !Xdotool("windowfocus --sync " + form.Handle); i++) {
                Thread.Sleep(100);
            }
            if(!string.IsNullOrEmpty(typed)) {
                Xdotool("type --delay 20 \"" + typed + "\"");
            }
            Xdotool(typed == null ? "key Escape" : "key Return");
            Assert.True(thread.Join(20000), caption + " did not close");
            return result;
        }

        [Fact]
        public void GetFileNameFromDialogGivesTheChosenPathOrEmpty() {
            string file = dir + "one.txt";
            File.WriteAllText(file, "");
            Assert.Equal(file, Answer(() => DialogHelper.GetFileNameFromDialog("Open one"), "Open one", file));
            Assert.Equal("", Answer(() => DialogHelper.GetFileNameFromDialog("Open text", "Text (*.txt)|*.txt"), "Open text", null));
        }

        [Fact]
        public void GetFileNamesFromDialogGivesTheChosenPathsOrOneEmpty() {
            string file = dir + "some.txt";
            File.WriteAllText(file, "");
            Assert.Equal(new[] { file }, Answer(() => DialogHelper.GetFileNamesFromDialog("Open some", "Text (*.txt)|*.txt"), "Open some", file));
            Assert.Equal(new[] { "" }, Answer(() => DialogHelper.GetFileNamesFromDialog("Open many"), "Open many", null));
        }

        /// <summary>
        /// Shows the box, reads what it shows from Mono's message box form, and closes it with Return.
        /// </summary>
        private static string[] Shown(Action show, string caption) {
            string[] seen = null;
            Answer(() => { show(); return 0; }, caption, "", form => {
                Func<string, string> field = name => form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form).ToString();
                seen = new[] { form.Text, field("msgbox_text"), field("msgbox_buttons"), field("alert_type") };
            });
            return seen;
        }

        [Fact]
        public void MessageBoxesShowTheirTextCaptionButtonsAndIcon() {
            Assert.Equal(new[] { "Ask", "Go on?", "YesNo", "Warning" }, Shown(() => DialogHelper.ShowBox("Go on?", "Ask", MessageBoxButtons.YesNo, MessageBoxIcon.Warning), "Ask"));
            Assert.Equal(new[] { "OK", "Saved", "OK", "Information" }, Shown(() => DialogHelper.ShowOkBox("Saved"), "OK"));
            Assert.Equal(new[] { "Done", "Saved", "OK", "Information" }, Shown(() => DialogHelper.ShowOkBox("Saved", "Done"), "Done"));
            Assert.Equal(new[] { "错误", "Failed", "OK", "Error" }, Shown(() => DialogHelper.ShowErrorBox("Failed"), "错误"));
        }
    }

    /// <summary>
    /// Mono has neither OLE DB nor a service manager, so only the helpers' own checks run here.
    /// </summary>
    public class WindowsHostTests {
        [Fact]
        public void AccessHelperNeedsADatabasePath() {
            Assert.Equal("database", Assert.Throws<ArgumentNullException>(() => new AccessHelper("")).ParamName);
            Assert.Equal("database", Assert.Throws<ArgumentNullException>(() => new AccessHelper(null, "pw")).ParamName);
        }

        [Fact]
        public void SendCommandIgnoresACommandOutsideItsRange() {
            var helper = new WinServiceHelper((ServiceController)null);
            helper.SendCommand(127);
            helper.SendCommand(256);
            Assert.Throws<NullReferenceException>(() => helper.SendCommand(128));
        }
    }
}
