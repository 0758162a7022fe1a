/*
 * Plain holders for the PTZ capabilities of a camera, filled by DriverDeviceInfoParser.ParsePtz
 * from the driver's capability flags. PtzSupport groups the general abilities, one PtzMoveSupport
 * per axis and the preset abilities.
 */
namespace DriverFrameworkTestTool
{
    internal class PtzSupport
    {
        public bool CenterSupport { get; set; }
        public bool DiagonalSupport { get; set; }
        public bool HomeSupport { get; set; }
        public bool RectangleSupport { get; set; }
        /// <summary>
        /// Null when the driver gives this axis no move capabilities at all; the same holds for
        /// tilt and zoom.
        /// </summary>
        public PtzMoveSupport PanSupport { get; set; }
        public PtzMoveSupport TiltSupport { get; set; }
        public PtzMoveSupport ZoomSupport { get; set; }
        public PtzPresetSupport PresetSupport { get; set; }
    }

    internal class PtzMoveSupport
    {
        public bool AbsoluteSupport { get; set; }
        public bool RelativeSupport { get; set; }
        public bool StartSupport { get; set; }
        public bool StopSupport { get; set; }
        public bool SpeedSupport { get; set; }
        public bool AutomaticSupport { get; set; }
    }

    internal class PtzPresetSupport
    {
        public bool LoadFromDeviceSupport { get; set; }
        public bool SetPresetSupport { get; set; }
        public bool SpeedSupport { get; set; }
        public bool QueryAbsolutePositionSupport { get; set; }
        public bool AbsoluteSpeedSupport { get; set; }
    }
}
