using VideoOS.Platform.DriverFramework.Utilities;

namespace DriverFrameworkTestTool.Util
{
    /// <summary>
    /// Represents a logger that discards all messages.
    /// </summary>
    class DummyLogger : ILog
    {
        /// <summary>
        /// Logs the test
        /// </summary>
        /// <param name="isError">If true, test is an error.</param>
        /// <param name="where">Name of the test's file.</param>
        /// <param name="text">Text to be logged.</param>
        /// <param name="args">Parameters.</param>
        public void Log(bool isError, string where, string text, params object[] args)
        {

        }

        /// <summary>
        /// Logs the test
        /// </summary>
        /// <param name="where">Name of the test's file.</param>
        /// <param name="text">Text to be logged.</param>
        /// <param name="args">Parameters.</param>
        public void LogDebug(string where, string text, params object[] args)
        {

        }

        /// <summary>
        /// Logs the test
        /// </summary>
        /// <param name="where">Name of the test's file.</param>
        /// <param name="text">Text to be logged.</param>
        /// <param name="args">Parameters.</param>
        public void LogError(string where, string text, params object[] args)
        {

        }

        /// <summary>
        /// Logs the test
        /// </summary>
        /// <param name="text">Text to be logged.</param>
        /// <param name="args">Parameters.</param>
        public void Trace(string text, params object[] args)
        {

        }
    }
    
}
