using System;
using System.Collections.Generic;

namespace DriverFrameworkTestTool
{
    // Used by test to give feedback when test is completed
    internal class TestResultsReporter
    {
        private static TestResultsReporter _instance = null;
        public static TestResultsReporter Instance
        {
            // Created lazily on first access.
            get { return _instance ?? (_instance = new TestResultsReporter()); }
        }
        public virtual void OnTestResultAdd(TestResultArgs e)
        {
            // With no handler registered, the event is null and the result is dropped.
            AddResultHappened?.Invoke(this, e);
        }

        // Instance is a singleton, but reporter is handled by main form, which may be recreated / disposed thus the reporter need to be able to be registered / unregistered
        public event AddTestResultEventHandler AddResultHappened;
        /// <summary>
        /// The event holds the handler, so it keeps the handler's target alive until unregistered
        /// with an equal delegate.
        /// </summary>
        public static void RegisterTestResultReporter(AddTestResultEventHandler handler)
        {
            Instance.AddResultHappened += handler;
        }
        public static void UnregisterTestResultReporter(AddTestResultEventHandler handler)
        {
            Instance.AddResultHappened -= handler;
        }
    }

    internal class TestResultArgs : EventArgs
    {
        public string TestType { get; set; }
        /// <summary>
        /// Identifies which device and stream, and whether PTZ, the Results belong to.
        /// </summary>
        public TestElementId ElementId { get; set; }
        public List<ItemTestResult> Results { get; set; }
    }

    // Class used to identify test result. Could be refactored to a struct, but having it as class should be more readable
    internal class TestElementId
    {
        public string DeviceId { get; set; }
        public string StreamId { get; set; }
        public bool IsPtz { get; set; }
    }
}
