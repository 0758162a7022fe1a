namespace DriverFrameworkTestTool.Constants
{
    /// <summary>
    /// Represents constants for test types.
    /// </summary>
    class Tests
    {
        /// <summary>
        /// Initializes an instance of Tests.
        /// </summary>
        public Tests()
        {

        }
        /// <summary>
        /// Constant for Streaming-test.
        /// </summary>
        public static readonly string Streaming = "Streaming";
        /// <summary>
        /// Constant for Playback-test.
        /// </summary>
        public static readonly string Playback = "Playback";
        /// <summary>
        /// Constant for Output-test.
        /// </summary>
        public static readonly string Output = "Output";
        /// <summary>
        /// Constant for Speaker-test.
        /// </summary>
        public static readonly string Speaker = "Speaker";
        /// <summary>
        /// Constant for PTZ-test.
        /// </summary>
        public static readonly string PTZ = "PTZ";
    }
}
