using System.Collections.Generic;

namespace DriverFrameworkTestTool
{
    // Executor of tests.
    // Places necessary tests in chosen order, that will be run at the same time by calling Run()
    internal class TestSuite
    {
        // Collects tests
        public List<TestBase> Tests { get; set; } = new List<TestBase>();

        // Executes tests one by one
        public virtual void Run()
        {
            // Runs sequentially in list order. An exception escaping one test's Run stops the
            // remaining tests.
            foreach(var testToRun in Tests)
            {
                testToRun.Run();
            }
        }
    }
}
