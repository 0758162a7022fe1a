using System;
using System.Collections.Generic;

namespace DriverFrameworkTestTool
{
    // Represents result of completion of single task/action.
    internal class ResultInfo
    {
        /// <summary>
        /// Info is optional and may be null for any state.
        /// </summary>
        public TestResultState State { get; set; }
        public string Info { get; set; }

        public static ResultInfo Pass(string info = null)
        {
            return new ResultInfo { State = TestResultState.Passed, Info = info };
        }
        public static ResultInfo Fail(string info = null)
        {
            return new ResultInfo { State = TestResultState.Failed, Info = info };
        }
        public static ResultInfo NotExecuted(string info = null)
        {
            return new ResultInfo { State = TestResultState.NotExecuted, Info = info };
        }
        public static ResultInfo NotAvailable(string info = null)
        {
            return new ResultInfo { State = TestResultState.NotAvailable, Info = info };
        }
    }

    // Base class for all type of tests
    internal class TestBase
    {
        // Collects testItems to be executed
        protected List<TestItem> tests = new List<TestItem>();

        // Executes test logic based on collected testItems
        public virtual void Run()
        {
            // Derived classes fill the tests list here, so this must run before the loop.
            InitializeTestRun();

            foreach (var item in tests)
            {
                // An item with a null Func is skipped without calling ProcessResult, so it
                // produces no result at all.
                if (item.Func == null)
                {
                    continue;
                }

                Logger.SetInfo("Executing test " + item.Name);

                ResultInfo result;
                // Derived exception types must be caught before their base types. Every exception
                // becomes a Fail, so the remaining items still run.
                try
                {
                    result = item.Func();
                }
                catch (VideoOS.Platform.DriverFramework.Exceptions.AuthenticationException e)
                {
                    result = ResultInfo.Fail("AuthenticationException: " + e.Message);
                }
                catch (VideoOS.Platform.DriverFramework.Exceptions.ConnectionLostException e)
                {
                    result = ResultInfo.Fail("ConnectionLostException: " + e.Message);
                }
                catch (VideoOS.Platform.DriverFramework.Exceptions.MIPDriverException e)
                {
                    result = ResultInfo.Fail("MIPDriverException: " + e.Message);
                }
                catch (Exception e)
                {
                    result = ResultInfo.Fail("Exception: " + e.Message);
                }

                ProcessResult(item, result);
            }

            // Skipped if InitializeTestRun or ProcessResult throws, because those calls are
            // outside the try.
            FinalizeTestRun();
        }

        /// <summary>
        /// Called once per executed item, with exceptions already converted to Fail results.
        /// </summary>
        public virtual void ProcessResult(TestItem item, ResultInfo result)
        {
            // to be override in derived class to do something with result
        }

        // Default implementation of initializing and finalization of test
        // To be override in derived classes whenever some preparation needs to be done before and after collection of testItems
        protected virtual void InitializeTestRun()
        { }
        protected virtual void FinalizeTestRun()
        { }
    }
}
