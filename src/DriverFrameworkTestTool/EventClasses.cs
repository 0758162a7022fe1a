namespace DriverFrameworkTestTool
{
    /// <summary>
    /// Defines an event handler that receives Log messages.
    /// </summary>
    /// <param name="sender">The object which invoked the event.</param>
    /// <param name="e">LogEventArgs or other implementation of it.</param>
    public delegate void LogHappenedEventHandler(object sender, LogEventArgs e);

    /// <summary>
    /// Defines an event handler that receives TestResults.
    /// </summary>
    /// <param name="sender">The object invoked the event.</param>
    /// <param name="e">TestResultArgs</param>
    delegate void AddTestResultEventHandler(object sender, TestResultArgs e);

    /// <summary>
    /// Defines a function that represents a test logic of the vendor.
    /// </summary>
    delegate ResultInfo TestLogicDelegate();

    /// <summary>
    /// Defines the level of the logged messages.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Indicates that it is a notification message.
        /// </summary>
        Info,
        /// <summary>
        /// Indicates that it is a warning message.
        /// </summary>
        Warning,
        /// <summary>
        /// Indicates that it is an error message.
        /// </summary>
        Error
    }

    /// <summary>
    /// Defines the state of a performed test.
    /// </summary>
    public enum TestResultState
    {
        /// <summary>
        /// Indicates that the test's result is not available. Can indicate that the test has been interrupted.
        /// </summary>
        NotAvailable,
        /// <summary>
        /// Indicates that the test has not been executed.
        /// </summary>
        NotExecuted,
        /// <summary>
        /// Indicates that the test has passed.
        /// </summary>
        Passed,
        /// <summary>
        /// Indicates that the test has failed. 
        /// </summary>
        Failed,
    }

}
