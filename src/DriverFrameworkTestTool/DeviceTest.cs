/*
 * Base for per-device tests. A derived InitializeTestRun adds named items, each result comes back
 * through ProcessResult into Results, and FinalizeTestRun publishes the results for the device,
 * stream and PTZ flag and resets the per-run state. When TestFallback is set during
 * initialization, it replaces the logic of every item added afterwards, so all of them report the
 * same outcome, such as a missing connection.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.DriverFramework.Managers;

namespace DriverFrameworkTestTool
{
    internal class DeviceTest : TestBase
    {
        protected ConnectionManager connectionManager;
        protected string TestType;
        protected DriverDevice Device;
        protected string StreamId;
        protected bool IsPtz;
        protected List<ItemTestResult> Results;
        /// <summary>
        /// AddTestItem reads this when an item is added, so it must be set before items are added.
        /// </summary>
        protected TestLogicDelegate TestFallback;

        public DeviceTest(DriverContext ctx, string testType, DriverDevice device, string streamId=null, bool isPtz=false)
        {
            this.connectionManager = ctx.ConnectionManager;
            this.TestType = testType;
            this.Device = device;
            this.StreamId = streamId;
            this.IsPtz = isPtz;
            Results = new List<ItemTestResult>();
        }

        public override void ProcessResult(TestItem item, ResultInfo res)
        {
            Results.Add(new ItemTestResult()
            {
                Name = item.Name,
                Result = res.State,
                Info = res.Info
            });
        }

        protected override void InitializeTestRun()
        {
            // Derived overrides call this first and may then replace this fallback with their own.
            if (!connectionManager.IsConnected)
                TestFallback = () => ResultInfo.Fail("Connection with device not established");
        }

        protected override void FinalizeTestRun()
        {
            // The published args hold the current list. A new list is assigned afterwards, so the
            // next run does not append to the published one.
            TestResultsReporter.Instance.OnTestResultAdd(new TestResultArgs
            {
                TestType = TestType,
                ElementId = CreateElementId(),
                Results = Results
            });
            Results = new List<ItemTestResult>();
            TestFallback = null;
            tests = new List<TestItem>();
        }

        protected void AddTestItem(string name, TestLogicDelegate func)
        {
            if (TestFallback == null)
                tests.Add(new TestItem() {Name = name, Func = func});
            else
                tests.Add(new TestItem() {Name = name, Func = TestFallback});
        }

        protected bool IsImplemented(Type instanceType, string methodName)
        {
            // True only when instanceType itself declares the method. A method inherited unchanged
            // from the base manager, or overridden only in an intermediate class, returns false.
            return instanceType.GetMethod(methodName).DeclaringType == instanceType;
        }

        protected bool IsGuidDefined(Guid id)
        {
            return id != Guid.Empty;
        }

        /// <summary>
        /// Camera expects Video, Microphone expects Audio and Metadata expects Metadata; any other
        /// device type returns false.
        /// </summary>
        protected bool CheckFrameHeaderType(VideoOS.Platform.DriverFramework.Data.HeaderType header)
        {
            if ((this.Device.Type == DriverDevice.DeviceType.Camera && header == VideoOS.Platform.DriverFramework.Data.HeaderType.Video) ||
                (this.Device.Type == DriverDevice.DeviceType.Microphone && header == VideoOS.Platform.DriverFramework.Data.HeaderType.Audio) ||
                (this.Device.Type == DriverDevice.DeviceType.Metadata && header == VideoOS.Platform.DriverFramework.Data.HeaderType.Metadata))
                return true;
            return false;
        }

        private TestElementId CreateElementId()
        {
            return new TestElementId()
            {
                DeviceId = Device.DeviceId,
                StreamId = StreamId,
                IsPtz = IsPtz
            };
        }
    }
}
