namespace VideoOS.MIPSDK.TrayManager.Config
{
    /// <summary>
    /// Names the log files that a <see cref="VideoOS.MIPSDK.TrayManager.UI.LogViewUserControl"/> shows
    /// </summary>
    public class LogFilename
    {
        /// <summary>
        /// Folder of the log files
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// What the names of the log files start with
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// The one file that is shown when <see cref="LocalConfig.AllLogFiles"/> is set
        /// </summary>
        public string FullFilename { get; set; }
    }
}
