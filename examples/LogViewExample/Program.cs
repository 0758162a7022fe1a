/*
 * Opens a resizable window that hosts a log view for the folder and prefix given on the command
 * line, optionally watching for a string. The control's watch event drives the window title.
 */
using System;
using System.Windows.Forms;
using VideoOS.MIPSDK.TrayManager.Config;
using VideoOS.MIPSDK.TrayManager.UI;

namespace LogViewExample
{
    /// <summary>
    /// Shows the newest log file of a folder: LogViewExample FOLDER PREFIX [WATCHSTRING]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Fewer than two arguments ends the program with exit code 2 before any window is
            // created.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LogViewExample.exe FOLDER PREFIX [WATCHSTRING]");
                return 2;
            }
            Application.EnableVisualStyles();
            var logView = new LogViewUserControl(new LogFilename { Path = args[0], Prefix = args[1] }, 0) { Dock = DockStyle.Fill };
            var form = new Form { Text = "Log: " + args[0], Width = 800, Height = 600 };
            form.Controls.Add(logView);
            if (args.Length > 2)
            {
                logView.WatchString = args[2];
            }
            // On each watch report, the title becomes the current file name, prefixed with
            // "[found] " when found. The tab index is ignored.
            logView.WatchFoundEvent += (tabIndex, found) => form.Text = (found ? "[found] " : "") + logView.CurrentFileName;
            Application.Run(form);
            return 0;
        }
    }
}
