/*
 * Tails a log file into a read-only rich text box and highlights each occurrence of a watch
 * string. On load it picks a file, then creates a LogFetch and stores it in the rich text box Tag.
 * That Tag doubles as the running flag: CheckLogView starts a fetcher only when the Tag is null,
 * and StopLogCheck clears it. The fetcher's MoreData callback runs off the UI thread and is
 * marshalled through BeginInvoke to ShowMoreData, which trims, appends, highlights and scrolls. A
 * timer re-selects the file when the date changes or a newer matching file appears.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VideoOS.MIPSDK.TrayManager.UI
{
    /// <summary>
    /// Summary description for LogViewUserControl.
    /// </summary>
    public class LogViewUserControl : UserControl
    {
        /// <summary>
        /// Contains the filename of the log file
        /// </summary>
        private VideoOS.MIPSDK.TrayManager.Config.LogFilename _logFilename = null;

        /// <summary>
        /// Contains the filename of the log file
        /// </summary>
        public string CurrentFileName
        {
            // Holds the path chosen by BuildLogFileNames; it stays empty before load or when no
            // matching file exists.
            get { return LogFileName; }
        }

        /// <summary>
        /// Full name of the log file currently shown
        /// </summary>
        private string LogFileName = "";

        /// <summary>
        /// Prefix for file name
        /// </summary>
        private string _startWith = "";

        /// <summary>
        /// Date of the log file currently shown
        /// </summary>
        private string LogFileDate = "";

        static DateTime UpdateLogForm = DateTime.Now;

        /// <summary>
        /// OnMinuteTick does a full reload when this instance stamp is earlier than the shared
        /// static UpdateLogForm.
        /// </summary>
        DateTime LastUpdatedLogForm = DateTime.Now;

        private System.ComponentModel.IContainer components;
        private RichTextBox richTextBox;
        private Timer timerDate;

        //Watch
        /// <summary>
        /// Text to be hilited in log
        /// </summary>
        public string WatchString
        {
            get
            {
                return _watchString;
            }
            set
            {
                _watchString = value;
                // Re-renders the whole text: the current text is cleared and appended again
                // through AppendText, so the highlighting follows the new watch string. The view
                // is then scrolled to the bottom and listeners are told whether anything matched.
                string newData = richTextBox.Text;
                richTextBox.Text = "";
                bool found = AppendText(newData);
                SendMessage(richTextBox.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
                if (WatchFoundEvent != null)
                {
                    WatchFoundEvent(_tabIndex, found);
                }
            }
        }

        /// <summary>
        /// Raised when the watch text has been searched for
        /// </summary>
        public event WatchFoundHandler WatchFoundEvent;

        /// <summary>
        /// Watch Handler
        /// </summary>
        public delegate void WatchFoundHandler(int tabIndex, bool found);

        /// <summary>
        /// Passed back in WatchFoundEvent so a listener handling several views can tell which view
        /// raised it.
        /// </summary>
        private int _tabIndex = 0;

        /// <summary>
        /// All finding earlier will not be shown later
        /// </summary>
        public void ClearFindings()
        {
            if (richTextBox.Tag != null)
            {
                LogFetch logFetch = (LogFetch)richTextBox.Tag;
                // Runs only while a fetcher is active; it records the fetcher's current seek
                // position and reports false to listeners.
                _minIxForWatch = logFetch.CurrentSeekPosition;
                if (WatchFoundEvent != null)
                {
                    WatchFoundEvent(_tabIndex, false);
                }
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// SendMessage with WM_VSCROLL and SB_BOTTOM scrolls the rich text box to its last line
        /// after each append.
        /// </summary>
        private const int WM_VSCROLL = 0x0115;
        private const int SB_BOTTOM = 7;
        private string _watchString = null;
        private long _minIxForWatch = 0;

        /// <summary>
        /// Constructor for the <see cref="LogViewUserControl"/>
        /// </summary>
        /// <param name="logFilename"></param>
        /// <param name="tabIndex"></param>
        public LogViewUserControl(VideoOS.MIPSDK.TrayManager.Config.LogFilename logFilename, int tabIndex)
        {
            InitializeComponent();
            _tabIndex = tabIndex;
            _logFilename = logFilename;
            _startWith = logFilename.Prefix;
            // The setter needs richTextBox, so it must run after InitializeComponent; no listener
            // can be subscribed yet, so only the empty re-render happens.
            WatchString = "";
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Order matters: the date stamp first, then the file choice, then starting the
            // fetcher, which reads LogFileName.
            LogFileDate = Today();
            BuildLogFileNames();
            CheckLogView();
            timerDate.Start();
        }

        /// <summary>
        /// Build the log file name(s) 
        /// </summary>
        private void BuildLogFileNames()
        {
            DateTime latest = DateTime.MinValue;
            string latestFilename = "";
            // With AllLogFiles set, the configured full filename is used as is. Otherwise the
            // newest file by UTC last-access time among those whose name starts with the prefix
            // wins, and the name stays empty if none match.
            if (VideoOS.MIPSDK.TrayManager.Config.LocalConfig.AllLogFiles)
            {
                latestFilename = _logFilename.FullFilename;
            }
            else
            {
                foreach (string filename in Directory.GetFiles(_logFilename.Path))
                {
                    if ((Path.GetFileName(filename)).StartsWith(_startWith) && File.GetLastAccessTimeUtc(filename) > latest)
                    {
                        latestFilename = filename;
                        latest = File.GetLastAccessTimeUtc(filename);
                    }
                }
            }
            LogFileName = latestFilename;
            Text = LogFileName;
        }

        private string Today()
        {
            DateTime today = DateTime.Today;
            // Concatenates the year with zero-padded month and day, so month 3 and day 7 give the
            // year followed by "0307".
            return today.Year + TwoDig(today.Month) + TwoDig(today.Day);
        }
        
        private string TwoDig(int n)
        {
            // Pads single digits, so 7 becomes "07" and 12 stays "12".
            if (n < 10)
                return "0" + n;
            return "" + n;
        }
       
        /// <summary>
        /// Maximum number of characters kept in the view
        /// </summary>
        private int maxChars = (128 * 1000);

        /// <summary>
        /// Runs on each timer tick, every 10000 ms. A date change or a stale stamp triggers a full
        /// stop-and-reopen; otherwise it only checks for a newer matching file.
        /// </summary>
        private void OnMinuteTick(object sender, EventArgs e)
        {
            if (Today() != LogFileDate || LastUpdatedLogForm < UpdateLogForm)
            {
                try
                {
                    StopLogCheck(); //close old
                    LogFileDate = Today();
                    BuildLogFileNames();
                    CheckLogView(); //try to open new
                    LastUpdatedLogForm = DateTime.Now;
                }
                catch (Exception)
                {
                    // Clearing the date makes the next tick's comparison fail again, so the reopen
                    // is retried; the timer is restarted because StopLogCheck disabled it.
                    LogFileDate = ""; //try again on the next tick
                    timerDate.Start();
                }
            }
            else if (!VideoOS.MIPSDK.TrayManager.Config.LocalConfig.AllLogFiles)
            {
                //Other all log files started? Just switch to new log file if found.                
                DateTime latest = DateTime.MinValue;
                string latestFilename = "";
                foreach (string filename in Directory.GetFiles(_logFilename.Path))
                {
                    if ((Path.GetFileName(filename)).StartsWith(_startWith) && File.GetLastAccessTimeUtc(filename) > latest)
                    {
                        latestFilename = filename;
                        latest = File.GetLastAccessTimeUtc(filename);
                    }
                }
                // Switches only when a match was found and it differs from the shown file, so an
                // unchanged directory causes no restart.
                if (!string.IsNullOrEmpty(latestFilename) && latestFilename != LogFileName)
                {
                    StopLogCheck(); //close old
                    LogFileName = latestFilename;             
                    CheckLogView(); //try to open new file
                    LastUpdatedLogForm = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// The null Tag check means repeated calls never start a second fetcher for the same view.
        /// </summary>
        private void CheckLogView()
        {
            //start a new
            if (richTextBox.Tag == null)
            {
                LogFetch logFetch = new LogFetch(LogFileName);
                richTextBox.Tag = logFetch;
                logFetch.MoreData += new LogFetch.MoreDataHandler(MoreData);
                logFetch.MaxBytes = maxChars;
                logFetch.Start();
            }
            timerDate.Start();
            ResumeLayout();
        }

        /// <summary>
        /// Turns off file processing
        /// </summary>
        internal void StopLogCheck()
        {
            if (richTextBox.Tag != null)
            {
                LogFetch logFetch = (LogFetch)richTextBox.Tag;
                // Removing a new delegate instance works because delegate removal matches on
                // target and method, so this detaches the handler added in CheckLogView.
                logFetch.MoreData -= new LogFetch.MoreDataHandler(MoreData);
                logFetch.MaxBytes = maxChars;
                logFetch.Stop(); //no more new actions
                // Clearing the Tag lets the next CheckLogView create a fresh fetcher.
                richTextBox.Tag = null;
            }
            timerDate.Enabled = false;
        }

        private bool MoreData(object logFetch, string newData)
        {
            //NOTE: This function is run on another thread then UI.
            BeginInvoke(new MoreDataEvent(ShowMoreData), new object[] { logFetch, newData });
            return true;
        }

        private delegate bool MoreDataEvent(object logFetch, string newData);

        private bool ShowMoreData(object logFetch, string newData)
        {
            try
            {
                if (newData.Length > maxChars)
                {
                    // Keeps only the newest maxChars characters; with the 128000 limit, a
                    // 130000-character chunk loses its first 2000.
                    newData = newData.Remove(0, newData.Length - maxChars);
                }
                long currentLength = richTextBox.Text.Length + newData.Length;
                if (currentLength > maxChars)
                {
                    // Drops the oldest text so the total fits; a box holding 100000 characters
                    // plus a 50000-character chunk gives 150000, so the first 22000 characters go.
                    // Assigning Text also discards earlier highlighting.
                    richTextBox.Text = richTextBox.Text.Remove(0, (int)(currentLength - maxChars));
                }

                bool found = AppendText(newData);

                //last line?
                if (!richTextBox.Text.EndsWith("\r\n"))
                    richTextBox.AppendText("\r\n");
                SendMessage(richTextBox.Handle, WM_VSCROLL, (IntPtr)SB_BOTTOM, IntPtr.Zero);
                if (WatchFoundEvent != null)
                {
                    WatchFoundEvent(_tabIndex, found);
                }
                
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Appends text with case-insensitive matches shown on a yellow background. For watch "err"
        /// and data "an ERR x", it appends "an " on Snow, "ERR" on Yellow in the data's own casing,
        /// and then " x" on the next pass. An empty watch string appends the text unchanged, and
        /// the return value is true when at least one match was found.
        /// </summary>
        private bool AppendText(string newData)
        {
            bool found = false;

            int ix = 0;
            if (string.IsNullOrEmpty(WatchString))
            {
                richTextBox.AppendText(newData);
            }
            else
            {

                while (ix < newData.Length)
                {
                    int position = newData.IndexOf(WatchString, ix, StringComparison.InvariantCultureIgnoreCase);
                    // IndexOf from ix returns either -1 or a position at or after ix, so this test
                    // means a match was found.
                    if (position >= ix)
                    {
                        found = true;

                        richTextBox.SelectionBackColor = Color.Snow;
                        richTextBox.AppendText(newData.Substring(ix, position - ix));

                        richTextBox.SelectionBackColor = Color.Yellow;
                        richTextBox.AppendText(newData.Substring(position, WatchString.Length));//use if ignorecase choice

                        richTextBox.SelectionBackColor = Color.Snow;
                        ix = position + WatchString.Length;
                    }
                    else
                    {
                        richTextBox.SelectionBackColor = Color.Snow;
                        richTextBox.AppendText(newData.Substring(ix));
                        ix = newData.Length;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer was created inside components, so disposing the container also disposes
            // the timer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the read-only, non-wrapping text box and the 10000 ms timer wired to
        /// OnMinuteTick, and hooks OnLoad to the Load event.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.timerDate = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // richTextBox
            // 
            this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox.Location = new System.Drawing.Point(0, 0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.Size = new System.Drawing.Size(589, 484);
            this.richTextBox.TabIndex = 0;
            this.richTextBox.Text = "";
            this.richTextBox.WordWrap = false;
            // 
            // timerDate
            // 
            this.timerDate.Interval = 10000;
            this.timerDate.Tick += new System.EventHandler(this.OnMinuteTick);
            // 
            // LogViewUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.richTextBox);
            this.Name = "LogViewUserControl";
            this.Size = new System.Drawing.Size(589, 484);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
        }
    }
}
