namespace VideoOS.MIPSDK.TrayManager.Config
{
    /// <summary>
    /// Settings of this machine
    /// </summary>
    public static class LocalConfig
    {
        /// <summary>
        /// When set, the log view shows the one file <see cref="LogFilename.FullFilename"/>
        /// </summary>
        public static bool AllLogFiles { get; set; }
    }
}
