/*
 * Plain data holders: TestItem names a delegate that TestBase.Run calls, and ItemTestResult
 * records one named outcome with its state and note.
 */
using System;

namespace DriverFrameworkTestTool
{
    internal class TestItem
    {
        // Item of test to be executed
        public string Name { get; set; }
        public TestLogicDelegate Func { get; set; }
    }

    internal class ItemTestResult
    {
        public string Name { get; set; }
        public TestResultState Result { get; set; }
        public string Info { get; set; }
    }
}
