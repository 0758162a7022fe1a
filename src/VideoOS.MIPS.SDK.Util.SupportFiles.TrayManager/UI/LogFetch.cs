using System;
using System.IO;
using System.Text;
using System.Threading;

namespace VideoOS.MIPSDK.TrayManager.UI
{
    /// <summary>
    /// Follows a log file on a background thread and hands on what is written to it
    /// </summary>
    public class LogFetch
    {
        /// <summary>
        /// Handler for new text of the file
        /// </summary>
        public delegate bool MoreDataHandler(object logFetch, string newData);

        /// <summary>
        /// Raised on the background thread with the text read from the file
        /// </summary>
        public event MoreDataHandler MoreData;

        /// <summary>
        /// How much of the end of the file is read at the start
        /// </summary>
        public int MaxBytes { get; set; }

        /// <summary>
        /// How far the file has been read
        /// </summary>
        public long CurrentSeekPosition { get; private set; }

        /// <summary>
        /// The file is reopened on every poll of this many milliseconds, so a log that is replaced
        /// or recreated is picked up without a restart.
        /// </summary>
        private readonly string _fileName;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;
        private const int PollMilliseconds = 250;

        /// <summary>
        /// Constructor for the <see cref="LogFetch"/>
        /// </summary>
        /// <param name="fileName">full name of the file to follow</param>
        public LogFetch(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Starts the background thread: the last MaxBytes of the file first, then what is appended
        /// </summary>
        public void Start()
        {
            // A stop signal left set by an earlier Stop would end the loop after one pass, so it
            // is cleared before each start.
            _stop.Reset();
            _thread = new Thread(Run) { IsBackground = true, Name = "LogFetch" };
            _thread.Start();
        }

        /// <summary>
        /// Ends the background thread
        /// </summary>
        public void Stop()
        {
            _stop.Set();
            // Stop may run on the fetch thread itself, for example from a MoreData handler, and
            // that thread cannot join itself.
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
            _thread = null;
        }

        private void Run()
        {
            bool first = true;
            // One decoder is kept across reads, so a UTF-8 character split between two reads is
            // completed on the next read.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            do
            {
                try
                {
                    // Sharing ReadWrite and Delete lets the writer keep appending, and lets the
                    // file be removed, while it is open here.
                    using (FileStream stream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        long length = stream.Length;
                        if (first)
                        {
                            // A 300,000-byte file with MaxBytes 128,000 starts at byte 172,000.
                            // With MaxBytes 0, only text appended later is shown.
                            CurrentSeekPosition = Math.Max(0, length - MaxBytes);
                            first = false;
                        }
                        else if (length < CurrentSeekPosition)
                        {
                            // A new log: read it again from its start
                            CurrentSeekPosition = 0;
                            // Bytes held back from the old file must not be joined to the new one.
                            decoder.Reset();
                        }
                        if (length > CurrentSeekPosition)
                        {
                            stream.Seek(CurrentSeekPosition, SeekOrigin.Begin);
                            byte[] bytes = new byte[length - CurrentSeekPosition];
                            int read = stream.Read(bytes, 0, bytes.Length);
                            // The position advances only by what was read; anything not read now
                            // is read on the next poll.
                            CurrentSeekPosition += read;
                            char[] chars = new char[decoder.GetCharCount(bytes, 0, read)];
                            decoder.GetChars(bytes, 0, read, chars, 0);
                            // This runs on the fetch thread, so handlers that touch controls must
                            // marshal to the UI thread.
                            MoreData?.Invoke(this, new string(chars));
                        }
                    }
                }
                catch (Exception)
                {
                    // The file can't be read (yet): try again on the next poll
                }
            } while (!_stop.WaitOne(PollMilliseconds));
        }
    }
}
