using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using SABnzbdMonitor.Properties;

namespace SABnzbdMonitor.Tests
{
    /// <summary>
    /// The tray icon and its menu as Program.Main joins them, run on its own thread (the only one
    /// with windows) against the stand-in; the first start, which ends the process, runs the
    /// program in its own. Needs a display (the README's test command runs under xvfb-run).
    /// </summary>
    [TestFixture]
    public class TrayTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

        static object Field(string name)
        {
            return typeof(Program).GetField(name, Private).GetValue(null);
        }

        /// <summary>
        /// Returns on time-out without failing; the asserts that follow report what was not
        /// reached.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
        }

        [Test]
        public void FirstStartWritesTheDefaultConfigAndOpensThatFileInNotepad()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The working directory is a new empty folder, so no config is found there and the
            // program writes sabnzbdmonitor.cfg into it.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\"");
            startInfo.WorkingDirectory = folder;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            // The Notepad stand-in says which file it was asked to open.
            startInfo.EnvironmentVariables["PATH"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs")) + ":" + startInfo.EnvironmentVariables["PATH"];

            try
            {
                using (Process monitor = Process.Start(startInfo))
                {
                    // Answers "Configuration not found" with Enter once it shows.
                    Process.Start("xdotool", "search --sync --name \"Configuration not found\" windowfocus --sync key Return").WaitForExit(10000);
                    // The process is expected to end by itself once the dialog is answered.
                    Assert.IsTrue(monitor.WaitForExit(10000));
                    Assert.AreEqual("notepad.exe: asked to open " + Path.Combine(folder, "sabnzbdmonitor.cfg"), monitor.StandardOutput.ReadToEnd().Trim());
                }
                Assert.AreEqual(Resources.DEFAULT_CONFIG, File.ReadAllText(Path.Combine(folder, "sabnzbdmonitor.cfg")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Test]
        public void TrayFollowsTheServerAndRunsItsMenu()
        {
            string startDirectory = Environment.CurrentDirectory;
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Main is private and static, so it is invoked by reflection with no arguments.
            Thread main = new Thread(delegate() { typeof(Program).GetMethod("Main", Private).Invoke(null, null); });

            try
            {
                using (StubServer server = new StubServer("512 2048 First.Job\n"))
                {
                    // "SABnzbdApiKey" differs in case from the name ConfigTests reads, so the
                    // config is expected to match names without regard to case.
                    File.WriteAllText(Path.Combine(folder, "sabnzbdmonitor.cfg"), "SABnzbdAddress=localhost:" + server.Port + "\nSABnzbdApiKey=" + StubServer.APIKey + "\npollinterval=300\n");
                    // Program reads its config from the current directory; the finally block puts
                    // the old one back.
                    Environment.CurrentDirectory = folder;
                    main.Start();

                    // uiThread is set once Main has built the tray, and the tooltip turns to
                    // "Downloading" after the first poll.
                    WaitFor(delegate { return Field("uiThread") != null && ((NotifyIcon)Field("trayIcon")).Text.StartsWith("Downloading"); });
                    NotifyIcon trayIcon = (NotifyIcon)Field("trayIcon");
                    Control uiThread = (Control)Field("uiThread");
                    Assert.That(trayIcon.Text, Is.StringStarting("Downloading 2.00GB @ 750.00KB/s, done at "));

                    // The indices follow the order in which Program builds its menu: the first
                    // item of the third entry's submenu is pause.
                    MenuItem pauseItem = trayIcon.ContextMenu.MenuItems[2].MenuItems[0];
                    uiThread.Invoke(new MethodInvoker(pauseItem.PerformClick));
                    Assert.AreEqual("1 job queued, 2.00GB total, 512.00MB done", trayIcon.Text);
                    Assert.IsTrue(pauseItem.Checked);

                    server.Dispose();
                    WaitFor(delegate { return trayIcon.Text == "SABnzbd is not running"; });
                    Assert.AreEqual("SABnzbd is not running", trayIcon.Text);
                    Assert.IsFalse(pauseItem.Checked);

                    // BeginInvoke returns at once, so the test can go on to look for the About
                    // window while the click is handled.
                    uiThread.BeginInvoke(new MethodInvoker(trayIcon.ContextMenu.MenuItems[4].PerformClick));
                    WaitFor(delegate { return Application.OpenForms["AboutBox"] != null; });
                    Form aboutBox = Application.OpenForms["AboutBox"];
                    Assert.AreEqual("SABnzbd Monitor (rev4)", aboutBox.Controls["AboutHeader"].Text);
                    Assert.IsNotNull(((PictureBox)aboutBox.Controls["picture_logo"]).Image);
                    uiThread.Invoke(new MethodInvoker(aboutBox.Close));
                    WaitFor(delegate { return aboutBox.IsDisposed; });

                    // This menu item is expected to end Main, which Join waits for up to 5 s.
                    uiThread.Invoke(new MethodInvoker(trayIcon.ContextMenu.MenuItems[5].PerformClick));
                    Assert.IsTrue(main.Join(5000));
                }
            }
            finally
            {
                Environment.CurrentDirectory = startDirectory;
                Directory.Delete(folder, true);
            }
        }
    }
}
