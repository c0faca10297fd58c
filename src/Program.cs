using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using SABnzbdMonitor.Properties;

namespace SABnzbdMonitor
{
    static class Program
    {
        static Poller poller;
        static NotifyIcon trayIcon;
        // Created on the UI thread, so that status events from the poll timer's thread can be
        // handed to it.
        static Control uiThread;

        static Config config;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // First read the configuration
            config = new Config();

            try
            {
                config.ReadConfig("sabnzbdmonitor.cfg");
            }
            catch (ConfigNotFoundException)
            {
                // On first run, a default file is written and the program exits, so the user can
                // edit the file before the tray icon starts.
                MessageBox.Show("Configuration file not found\n\nA default configuration file has been created, you should edit it before running SABnzbd Monitor again", "Configuration not found", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // FileMode.Create overwrites any existing file with this name.
                FileStream configurationFile = new FileStream("sabnzbdmonitor.cfg", FileMode.Create);
                StreamWriter configStream = new StreamWriter(configurationFile);

                configStream.Write(Resources.DEFAULT_CONFIG);

                configStream.Close();
                configurationFile.Close();

                Process launchNotepad = new Process();
                launchNotepad.StartInfo.FileName = "notepad.exe";
                launchNotepad.StartInfo.Arguments = Path.GetFullPath("sabnzbdmonitor.cfg");
                try
                {
                    launchNotepad.Start();
                }
                catch
                {
                    MessageBox.Show("Could not launch Notepad to edit the configuration file\n\n" + Path.GetFullPath("sabnzbdmonitor.cfg"), "Error");
                }

                // Exit here rather than continue, because the other settings would still be
                // defaults.
                Environment.Exit(0);
            }

            // Check if API key has been set in the configuration
            if (config.GetSetting("SABnzbdAPIKey") == "")
            {
                MessageBox.Show("Your API key has not been set in the configuration file\n\nIt can be found in the General section of the SABnzbd settings", "API key not set", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Process launchNotepad = new Process();
                launchNotepad.StartInfo.FileName = "notepad.exe";
                launchNotepad.StartInfo.Arguments = Path.GetFullPath("sabnzbdmonitor.cfg");
                try
                {
                    launchNotepad.Start();
                }
                catch
                {
                    MessageBox.Show("Could not launch Notepad to edit the configuration file\n\n" + Path.GetFullPath("sabnzbdmonitor.cfg"), "Error");
                }

                Environment.Exit(0);
            }

            // Initialize the tray icon and context menu / events
            trayIcon = new NotifyIcon();
            trayIcon.MouseClick += new MouseEventHandler(trayIcon_Click);
            trayIcon.Text = "SABnzbd Monitor";
            trayIcon.Icon = Resources.ICON_DEFAULT;

            ContextMenu trayIconMenu = new ContextMenu();

            // Item 0: Open in browser
            trayIconMenu.MenuItems.Add(0, new MenuItem("", new EventHandler(contextMenuClick_OpenBrowser)));

            // The default item is shown in bold and holds the daemon address, which is set once
            // the poller exists.
            trayIconMenu.MenuItems[0].DefaultItem = true;

            // Item 1: Separator
            trayIconMenu.MenuItems.Add(1, new MenuItem("-"));

            // Item 2: Control
            trayIconMenu.MenuItems.Add(2, new MenuItem("SABnzbd control"));

            // The other handlers reach this item as MenuItems[2].MenuItems[0], and its Checked
            // state marks the daemon as paused. Moving items breaks that lookup.
            trayIconMenu.MenuItems[2].MenuItems.Add(0, new MenuItem("&Pause download", new EventHandler(contextMenuClick_Pause)));
            trayIconMenu.MenuItems[2].MenuItems.Add(1, new MenuItem("-"));
            trayIconMenu.MenuItems[2].MenuItems.Add(2, new MenuItem("&Shutdown daemon", new EventHandler(contextMenuClick_Shutdown)));

            // Item 3: Separator
            trayIconMenu.MenuItems.Add(3, new MenuItem("-"));

            // Item 4: About
            trayIconMenu.MenuItems.Add(4, new MenuItem("About", new EventHandler(contextMenuClick_About)));

            // Item 5: Exit
            trayIconMenu.MenuItems.Add(5, new MenuItem("&Quit", new EventHandler(contextMenuClick_Quit)));

            trayIcon.ContextMenu = trayIconMenu;
            // The icon is visible before the first poll, showing ICON_DEFAULT until a status
            // arrives.
            trayIcon.Visible = true;

            // Second, initialize the poll instance
            poller = new Poller();
            poller.DaemonAddress = config.GetSetting("SABnzbdAddress", "http://localhost:8080/");
            poller.DaemonUsername = config.GetSetting("SABnzbdUsername", "");
            poller.DaemonPassword = config.GetSetting("SABnzbdPassword", "");
            poller.DaemonAPIKey = config.GetSetting("SABnzbdAPIKey", "");
            // int.Parse throws on a non-numeric pollinterval value, and that ends startup.
            poller.PollInterval = int.Parse(config.GetSetting("pollinterval", "5000"));

            // Can only be set now, because the address comes from the poller settings above.
            trayIconMenu.MenuItems[0].Text = poller.DaemonAddress;

            // Third, specify the event sink for monitoring status changes
            uiThread = new Control();
            uiThread.CreateControl();
            poller.SABStatusChangeEvent += new Poller.SABStatusChangeDelegate(poller_SABStatusChangeEvent);

            // Fourth, force a poll to see what's going on
            poller.PollSABnzbd();

            // Loop
            Application.Run();

            // Quit stuff
            trayIcon.Visible = false;
            // Disposing the icon removes it from the tray at once instead of leaving a stale icon
            // behind.
            trayIcon.Dispose();
        }


        /// <summary>
        /// The event handler for SAB status changes
        /// </summary>
        static void poller_SABStatusChangeEvent()
        {
            string ToolTipText = "";

            // The poll timer raises this on a thread-pool thread, and the tray icon may only be
            // changed on the UI thread (under Mono a change from another thread can crash it).
            if (uiThread.InvokeRequired)
            {
                uiThread.Invoke(new Poller.SABStatusChangeDelegate(poller_SABStatusChangeEvent));
                return;
            }

            // Each status sets the icon and tooltip. It also syncs the pause check mark, which is
            // true only while paused.
            switch (poller.DaemonStatus)
            {
                case SABStatus.STATUS_IDLE:
                    trayIcon.Icon = Resources.ICON_IDLE;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipIdle", "SABnzbd is idle"));
                    trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked = false;
                    break;
                case SABStatus.STATUS_DOWNLOADING:
                    trayIcon.Icon = Resources.ICON_DOWNLOADING;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipDownloading", "Downloading [!TOTALTOTAL] @ [!DOWNLOADSPEED], done at [!TOTALFINISH]"));
                    trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked = false;
                    break;
                case SABStatus.STATUS_PAUSED:
                    trayIcon.Icon = Resources.ICON_PAUSED;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipPaused", "[!JOBSINQUEUE] [!JOBJOBS] queued, [!TOTALTOTAL] total, [!TOTALLEFT] done"));
                    trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked = true;
                    break;
                case SABStatus.STATUS_WRONGLOGIN:
                    trayIcon.Icon = Resources.ICON_ATTENTION;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipWrongLogin", "SABnzbd needs your attention"));
                    trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked = false;
                    break;
                // The pause check mark is left as it was, so a failed poll keeps the last known
                // pause state.
                case SABStatus.STATUS_ERRORPOLLING:
                    trayIcon.Icon = Resources.ICON_ATTENTION;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipErrorPolling", "SABnzbd needs your attention"));
                    break;
                case SABStatus.STATUS_NOTRUNNING:
                    trayIcon.Icon = Resources.ICON_NOTRUNNING;
                    ToolTipText = FormatToolTip(config.GetSetting("ToolTipNotRunning", "SABnzbd is not running"));
                    trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked = false;
                    break;
            }

            // Truncate the tooltip text if it is too long
            if (ToolTipText.Length > 63)
            {
                ToolTipText = ToolTipText.Substring(0, 63);
            }

            // And update the tooltip
            trayIcon.Text = ToolTipText;

            // Alert of new job in queue?
            if (config.GetSetting("AlertOnNewQueueItem", "1") == "1" && poller.NewJobsInQueue)
            {
                // Tell the user
                trayIcon.ShowBalloonTip(2000, "New jobs", FormatBalloonPopup(config.GetSetting("BalloonPopupNewJobs", "The following jobs have been added to the queue[!NEWLINE][!NEWLINE][!NEWJOBS]")), ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// The event handler for clicks on the tray icon.
        /// </summary>
        /// <remarks>
        /// 
        /// Handle two cases of clicks:
        /// 
        /// Left Click: Display balloon popup with details.
        /// Middle Click: Open SABnzbd in browser
        /// 
        /// </remarks>
        static void trayIcon_Click(object sender, EventArgs e)
        {
            string BalloonPopupText = "";
            ToolTipIcon BalloonPopupIcon = ToolTipIcon.Info;

            // Subscribed to NotifyIcon.MouseClick, which hands MouseEventArgs, so the cast gives
            // access to which button was pressed.
            switch (((MouseEventArgs)e).Button)
            {
                case MouseButtons.Left :

                    switch (poller.DaemonStatus)
                    {
                        case SABStatus.STATUS_IDLE :
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupIdle", "SABnzbd is idle"));
                            BalloonPopupIcon = ToolTipIcon.Info;
                            break;
                        case SABStatus.STATUS_DOWNLOADING:
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupDownloading", "Currently downloading: [!CURRENTNAME][!NEWLINE][!CURRENTDONE] of [!CURRENTTOTAL] downloaded[!NEWLINE]Speed [!DOWNLOADSPEED][!NEWLINE][!JOBSINQUEUE] [!JOBJOBS] in queue, totalling [!TOTALTOTAL][!NEWLINE]Estimated finish at [!TOTALFINISH]"));
                            BalloonPopupIcon = ToolTipIcon.Info;
                            break;
                        case SABStatus.STATUS_PAUSED:
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupPaused", "[!JOBSINQUEUE] [!JOBJOBS] in queue, totalling [!TOTALTOTAL][!NEWLINE]Downloaded [!TOTALDONE][!NEWLINE]Next in queue: [!CURRENTNAME]"));
                            BalloonPopupIcon = ToolTipIcon.Info;
                            break;
                        case SABStatus.STATUS_WRONGLOGIN:
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupWrongLogin", "SABnzbd username/password is not configured correctly"));
                            BalloonPopupIcon = ToolTipIcon.Error;
                            break;
                        case SABStatus.STATUS_ERRORPOLLING:
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupErrorPolling", "Error polling SABnzbd"));
                            BalloonPopupIcon = ToolTipIcon.Error;
                            break;
                        case SABStatus.STATUS_NOTRUNNING:
                            BalloonPopupText = FormatBalloonPopup(config.GetSetting("BalloonPopupNotRunning", "SABnzbd is not running"));
                            BalloonPopupIcon = ToolTipIcon.Info;
                            break;
                    }

                    // Display the balloon tooltip
                    trayIcon.ShowBalloonTip(2000, "SABnzbd Status", BalloonPopupText, BalloonPopupIcon);
                    break;
                // Right clicks fall through the switch because the context menu handles them.
                case MouseButtons.Middle :
                    // Open in browser

                    Process process = new Process();

                    // Use the browser
                    process.StartInfo = new ProcessStartInfo(poller.DaemonAddress + "sabnzbd/");

                    // Start the process
                    process.Start();
                    process.Dispose();
                    break;
            }
        }

        /// <summary>
        /// Context menu click: Pause/Resume
        /// </summary>
        static void contextMenuClick_Pause(object sender, EventArgs e)
        {
            // The check mark stands in for the paused state, so this item toggles between pause
            // and resume.
            if (trayIcon.ContextMenu.MenuItems[2].MenuItems[0].Checked)
                poller.ResumeSABnzbd();
            else
                poller.PauseSABnzbd();
        }

        /// <summary>
        /// Context menu click: Shutdown
        /// </summary>
        static void contextMenuClick_Shutdown(object sender, EventArgs e)
        {
            // Let user confirm the shutdown
            if (MessageBox.Show("Do you want to shut down SABnzbd?", "Really shutdown?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                // Continue shutdown!
                poller.ShutdownSABnzbd();
        }

        /// <summary>
        /// Context menu click: Open in browser
        /// </summary>
        static void contextMenuClick_OpenBrowser(object sender, EventArgs e)
        {
            Process process = new Process();

            // Use the browser
            process.StartInfo = new ProcessStartInfo(poller.DaemonAddress + "sabnzbd/");

            // Start the process
            process.Start();
            process.Dispose();
        }

        /// <summary>
        /// Context menu click: About
        /// </summary>
        static void contextMenuClick_About(object sender, EventArgs e)
        {
            // Show aboutbox
            using (AboutBox aboutbox = new AboutBox())
            {
                aboutbox.ShowDialog();
            }
        }

        /// <summary>
        /// Context menu click: Quit
        /// </summary>
        static void contextMenuClick_Quit(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Data size types
        /// </summary>
        enum DataSizeUnits
        {
            /// <summary>
            /// Each value is the unit size in bytes. GB is 1073741824, which still fits in an int.
            /// </summary>
            B = 1,
            KB = 1024,
            MB = 1024 * 1024,
            GB = 1024 * 1024 * 1024
        }

        /// <summary>
        /// Format string matching function
        /// </summary>
        static string FormatToken(System.Text.RegularExpressions.Match formatToken)
        {
            // Tooltips can be formatted before the poller exists, so every token renders as ERROR
            // in that case.
            if (poller != null)
            {
                // Tokens are matched case-insensitively, so [!newline] works as well as
                // [!NEWLINE].
                switch (formatToken.ToString().ToUpper())
                {
                    case "[!CURRENTNAME]":
                        return poller.CurrentDownloadName;
                    case "[!CURRENTDONE]":
                        // Sizes from the poller are in MB and speed is in KB/s.
                        // ConvertDataSizeUnit may promote either to a larger unit.
                        return (ConvertDataSizeUnit(poller.CurrentDownloadMBTotal - poller.CurrentDownloadMBLeft, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!CURRENTLEFT]":
                        return (ConvertDataSizeUnit(poller.CurrentDownloadMBLeft, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!CURRENTTOTAL]":
                        return (ConvertDataSizeUnit(poller.CurrentDownloadMBTotal, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!TOTALDONE]":
                        return (ConvertDataSizeUnit(poller.TotalDownloadMBTotal - poller.TotalDownloadMBLeft, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!TOTALLEFT]":
                        return (ConvertDataSizeUnit(poller.TotalDownloadMBLeft, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!TOTALTOTAL]":
                        return (ConvertDataSizeUnit(poller.TotalDownloadMBTotal, DataSizeUnits.MB, DataSizeUnits.MB, true, true));
                    case "[!DOWNLOADSPEED]":
                        return (ConvertDataSizeUnit(poller.DownloadSpeed, DataSizeUnits.KB, DataSizeUnits.KB, true, true)+"/s");
                    case "[!JOBSINQUEUE]":
                        return (poller.JobsInQueue.ToString());
                    case "[!JOBJOBS]":
                        return (poller.JobsInQueue == 1 ? "job" : "jobs");
                    case "[!CURRENTFINISH]":
                        // MB left divided by speed in MB/s gives seconds after the last poll. For
                        // example, 512 MB left at 2048 KB/s (2 MB/s) finishes 256 s after
                        // LastPoll.
                        if (poller.DownloadSpeed > 0)
                            return (poller.LastPoll.AddSeconds(Convert.ToDouble(poller.CurrentDownloadMBLeft) / (Convert.ToDouble(poller.DownloadSpeed) / 1024.0)).ToString());
                        else
                            return "never";
                    case "[!TOTALFINISH]":
                        if (poller.DownloadSpeed > 0)
                            return (poller.LastPoll.AddSeconds(Convert.ToDouble(poller.TotalDownloadMBLeft) / (Convert.ToDouble(poller.DownloadSpeed) / 1024.0)).ToString());
                        else
                            return "never";
                    case "[!LASTPOLLED]":
                        return (poller.LastPoll.ToString());
                    case "[!NEWJOBS]":
                        // Job names are joined by newlines, with no trailing newline.
                        string newJobsList = "";
                        foreach (string jobName in poller.NewJobs)
                        {
                            newJobsList += jobName + "\n";
                        }
                        // Remove trailing newline
                        if (newJobsList.Length > 0)
                            newJobsList = newJobsList.Remove(newJobsList.Length - 1);
                        return (newJobsList);
                    case "[!NEWLINE]":
                        return "\n";
                    default:
                        // Unknown tokens are left in the text unchanged.
                        return (formatToken.ToString());
                }
            }
            else
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Format the tooltip string using regex replace magic
        /// </summary>
        static string FormatToolTip(string rawToolTipText)
        {
            // \w* also matches an empty token, so "[!]" reaches FormatToken and falls through
            // to the default case.
            System.Text.RegularExpressions.Regex regexTextFormatter = new System.Text.RegularExpressions.Regex(@"(?<VARIABLE>\[!\w*\])", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // For tooltips all line breaks ([!NEWLINE]) should be removed
            rawToolTipText = rawToolTipText.Replace(@"[!NEWLINE]", @"");

            return regexTextFormatter.Replace(rawToolTipText, new System.Text.RegularExpressions.MatchEvaluator(FormatToken));
        }

        /// <summary>
        /// Format the balloon popup string using regex replace magic
        /// </summary>
        static string FormatBalloonPopup(string rawBalloonPopupText)
        {
            System.Text.RegularExpressions.Regex regexTextFormatter = new System.Text.RegularExpressions.Regex(@"(?<VARIABLE>\[!\w*\])", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            return regexTextFormatter.Replace(rawBalloonPopupText, new System.Text.RegularExpressions.MatchEvaluator(FormatToken));
        }

        /// <summary>
        /// Convert and round a data size from one unit to another
        /// </summary>
        /// <remarks>
        /// 
        /// If RoundUnitUp is chosen, the delivered data size might not be the same as the requested one, always the preferred type.
        /// For example, a datasize of 2048 MB converted to GB will give 2 GB.
        /// 
        /// </remarks>
        static string ConvertDataSizeUnit(decimal value, DataSizeUnits from, DataSizeUnits to, bool IncludeUnit, bool RoundUnitUp)
        {
            // First convert the value to bytes (by multiplying with its unit factor)
            value *= (int)from;

            // Now start from the bottom
            if (RoundUnitUp)
            {
                // We should round up, so convert the bytes to the highest required unit
                while ((value / (int)to > 1024) && (to != DataSizeUnits.GB))
                {
                    to = (DataSizeUnits)((int)to * 1024);
                }
            }

            // Rounded to two decimals. The unit suffix is the enum name, such as "KB" or "GB".
            value = Math.Round(value / (int)to, 2);

            // Return the converted value, with or without the unit included
            if (IncludeUnit)
                return (value.ToString() + to.ToString());
            else
                return (value.ToString());
        }
    }
}
