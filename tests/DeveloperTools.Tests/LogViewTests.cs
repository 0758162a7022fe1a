/*
 * Tests the log viewer control and the LogFetch reader behind it against real files in a temporary
 * folder, which the constructor creates and Dispose deletes. The control tests put the control on
 * a shown Form and pump Windows messages with PumpUntil, because the control updates itself from
 * timers and events. They check that only files with the given prefix are shown, that appended
 * text appears, that the watch string matches regardless of case, and that the control moves on to
 * a newer file. The LogFetch tests check the byte limit on the first read and that a file which
 * shrank is read again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VideoOS.MIPSDK.TrayManager.Config;
using VideoOS.MIPSDK.TrayManager.UI;
using Xunit;

namespace DeveloperTools.Tests
{
    public class LogViewTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so no test sees another test's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "logview-" + Guid.NewGuid().ToString("N"));

        public LogViewTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Processes pending messages and sleeps 20 ms between checks, for up to 15 seconds. It
        /// then returns the condition's final value, so a condition that became true during the
        /// last sleep still counts.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(15))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        [Fact]
        public void ControlShowsTheLogAndWhatIsAppendedAndReportsTheWatchString()
        {
            string logFile = Path.Combine(_folder, "app_1.log");
            File.WriteAllText(logFile, "first line\n");
            // This file lacks the app_ prefix, so its text must never appear in the control.
            File.WriteAllText(Path.Combine(_folder, "other.log"), "not shown\n");
            // The second argument, 3, is the tab index that WatchFoundEvent reports back, as
            // checked below.
            var view = new LogViewUserControl(new LogFilename { Path = _folder, Prefix = "app_" }, 3);
            view.WatchString = "alarm";
            int foundTab = -1;
            bool found = false;
            // Or-ing keeps found true once any event has reported a match, even if a later event
            // reports none.
            view.WatchFoundEvent += (tabIndex, isFound) => { foundTab = tabIndex; found |= isFound; };
            using (var form = new Form())
            {
                form.Controls.Add(view);
                form.Show();
                // The first child control is taken to be the one that shows the log text.
                Control text = view.Controls[0];
                Assert.True(PumpUntil(() => text.Text.Contains("first line")), text.Text);
                Assert.False(found);
                Assert.DoesNotContain("not shown", text.Text);

                // The watch string is "alarm" but the appended line has "ALARM", so the match must
                // ignore case.
                File.AppendAllText(logFile, "second line with an ALARM\n");
                Assert.True(PumpUntil(() => text.Text.Contains("second line with an ALARM")), text.Text);
                Assert.True(found);
                Assert.Equal(3, foundTab);
                Assert.Equal(logFile, view.CurrentFileName);
            }
        }

        [Fact]
        public void ControlSwitchesToEachNewerLogFileOnTheTimer()
        {
            File.WriteAllText(Path.Combine(_folder, "app_1.log"), "first file\n");
            var view = new LogViewUserControl(new LogFilename { Path = _folder, Prefix = "app_" }, 0);
            using (var form = new Form())
            {
                form.Controls.Add(view);
                form.Show();
                Control text = view.Controls[0];
                Assert.True(PumpUntil(() => text.Text.Contains("first file")), text.Text);
                for (int i = 2; i <= 3; i++)
                {
                    string newer = Path.Combine(_folder, "app_" + i + ".log");
                    File.WriteAllText(newer, "file " + i + "\n");
                    // Each new file's last access time is set i minutes into the future, so that
                    // by this timestamp it is always the most recent file.
                    File.SetLastAccessTimeUtc(newer, DateTime.UtcNow.AddMinutes(i));
                    Assert.True(PumpUntil(() => view.CurrentFileName == newer && text.Text.Contains("file " + i)), view.CurrentFileName);
                }
            }
        }

        /// <summary>
        /// Keeps only the first chunk handed to MoreData and signals the wait on it. The test fails
        /// if nothing arrives within 10 seconds.
        /// </summary>
        private static string FetchFirst(LogFetch fetch)
        {
            string first = null;
            var arrived = new ManualResetEventSlim();
            fetch.MoreData += (sender, data) =>
            {
                if (first == null)
                {
                    first = data;
                    arrived.Set();
                }
                return true;
            };
            fetch.Start();
            Assert.True(arrived.Wait(TimeSpan.FromSeconds(10)));
            return first;
        }

        [Fact]
        public void LogFetchHandsOnOnlyTheLastMaxBytes()
        {
            string logFile = Path.Combine(_folder, "big.log");
            var content = new StringBuilder();
            // Each line is 9 digits plus a newline, 10 bytes, so the file holds 1000 bytes. With
            // MaxBytes 100 the first chunk is the last 100 bytes, Substring(900), which is the
            // last ten lines, and the seek position ends at 1000.
            for (int i = 0; i < 100; i++)
            {
                content.Append(i.ToString("D9")).Append('\n');
            }
            File.WriteAllText(logFile, content.ToString());
            var fetch = new LogFetch(logFile) { MaxBytes = 100 };
            string first = FetchFirst(fetch);
            fetch.Stop();
            Assert.Equal(content.ToString().Substring(900), first);
            Assert.Equal(1000, fetch.CurrentSeekPosition);
        }

        [Fact]
        public void LogFetchReadsAShrunkFileAgainFromItsStart()
        {
            string logFile = Path.Combine(_folder, "roll.log");
            File.WriteAllText(logFile, "an old log that is long\n");
            var fetch = new LogFetch(logFile) { MaxBytes = 1000 };
            // A blocking collection lets the test wait, up to 10 seconds each, for chunks that the
            // handler receives.
            var texts = new System.Collections.Concurrent.BlockingCollection<string>();
            fetch.MoreData += (sender, data) => { texts.Add(data); return true; };
            fetch.Start();
            Assert.True(texts.TryTake(out string first, 10000));
            // The file shrinks from 24 bytes to 8, below the position already read. The next chunk
            // is therefore the whole new text from offset 0, not text read from the old position.
            File.WriteAllText(logFile, "new log\n");
            Assert.True(texts.TryTake(out string next, 10000));
            fetch.Stop();
            Assert.Equal("new log\n", next);
        }
    }
}
