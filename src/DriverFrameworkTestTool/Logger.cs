using System;

namespace DriverFrameworkTestTool
{
    // Used by the tool and its tests to log messages; the main form listens to them
    internal class Logger
    {
        private static Logger _instance = null;
        public static Logger Instance
        {
            get { return _instance ?? (_instance = new Logger()); }
        }

        // Instance is a singleton, but the listener is handled by main form, which may be recreated
        public event LogHappenedEventHandler LogHappened;
        /// <summary>
        /// Each call adds another handler without removing any. Registering the same form twice
        /// delivers every message twice.
        /// </summary>
        public static void RegisterLogListener(LogHappenedEventHandler handler)
        {
            Instance.LogHappened += handler;
        }

        public static void SetInfo(string text)
        {
            Instance.OnLog(LogLevel.Info, text);
        }
        public static void SetWarning(string text)
        {
            Instance.OnLog(LogLevel.Warning, text);
        }
        public static void SetError(string text)
        {
            Instance.OnLog(LogLevel.Error, text);
        }

        protected virtual void OnLog(LogLevel level, string text)
        {
            // With no listener, the message is dropped. Handlers run synchronously on the logging
            // thread.
            LogHappened?.Invoke(this, new LogEventArgs { Level = level, Text = text });
        }
    }

    /// <summary>
    /// A logged message.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public LogLevel Level { get; set; }
        public string Text { get; set; }
    }
}
