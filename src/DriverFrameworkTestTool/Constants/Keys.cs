namespace DriverFrameworkTestTool.Constants
{
    /// <summary>
    /// Represents constants for tests' keys and attributes.
    /// </summary>
    public class Keys
    {
        /// <summary>
        /// Initializes an instance of Keys.
        /// </summary>
        public Keys()
        {

        }

        #region General Keys
        
        /// <summary>
        /// Constant for ID-key.
        /// </summary>
        public static readonly string ID = "ID";
        /// <summary>
        /// Constant for Stream-key.
        /// </summary>
        public static readonly string Stream = "Stream";
        /// <summary>
        /// Constant for Streams-key.
        /// </summary>
        public static readonly string Streams = "Streams";
        /// <summary>
        /// Constant for Event-key.
        /// </summary>
        public static readonly string Event = "Event";
        /// <summary>
        /// Constant for Events-key.
        /// </summary>
        public static readonly string Events = "Events";
        /// <summary>
        /// Constant for Remote Playback Support- key.
        /// </summary>
        public static readonly string RemotePlaybackSupport = "Remote Playback Support";
        /// <summary>
        /// Constant for Metadata Support-key.
        /// </summary>
        public static readonly string MetadataSupport = "Metadata Support";
        
        #endregion

        #region PTZ Keys
        /// <summary>
        /// Constant for PTZ-key.
        /// </summary>
        public static readonly string PTZ = "PTZ";
        /// <summary>
        /// Constant for Pan-key.
        /// </summary>
        public static readonly string Pan = "Pan";
        /// <summary>
        /// Constant for Tilt-key.
        /// </summary>
        public static readonly string Tilt = "Tilt";
        /// <summary>
        /// Constant for Zoom-key.
        /// </summary>
        public static readonly string Zoom = "Zoom";
        /// <summary>
        /// Constant for General-key.
        /// </summary>
        public static readonly string General = "General";
        /// <summary>
        /// Constant for Absolute-key.
        /// </summary>
        public static readonly string Absolute = "Absolute";
        /// <summary>
        /// Constant for Relative-key.
        /// </summary>
        public static readonly string Relative = "Relative";
        /// <summary>
        /// Constant for Center-key.
        /// </summary>
        public static readonly string Center = "Center";
        /// <summary>
        /// Constant for Home-key.
        /// </summary>
        public static readonly string Home = "Home";
        /// <summary>
        /// Constant for Diagonal-key.
        /// </summary>
        public static readonly string Diagonal = "Diagonal";
        /// <summary>
        /// Constant for Rectangle-key.
        /// </summary>
        public static readonly string Rectangle = "Rectangle";
        /// <summary>
        /// Constant for Preset-key.
        /// </summary>
        public static readonly string Preset = "Preset";
        /// <summary>
        /// Constant for Presets-key.
        /// </summary>
        public static readonly string Presets = "Presets";
        /// <summary>
        /// Constant for Load from Device-key.
        /// </summary>
        public static readonly string LoadFromDevice = "Load from Device";
        /// <summary>
        /// Constant for Set preset-key.
        /// </summary>
        public static readonly string SetPreset = "Set preset";
        /// <summary>
        /// Constant for Speed-key.
        /// </summary>
        public static readonly string Speed = "Speed";
        /// <summary>
        /// Constant for Query Absolute Position-key.
        /// </summary>
        public static readonly string QueryAbsolutePosition = "Query Absolute Position";
        /// <summary>
        /// Constant for Absolute Speed-key.
        /// </summary>
        public static readonly string AbsoluteSpeed = "Absolute Speed";
        /// <summary>
        /// Constant for Start-key.
        /// </summary>
        public static readonly string Start = "Start";
        /// <summary>
        /// Constant for Stop-key.
        /// </summary>
        public static readonly string Stop = "Stop";
        /// <summary>
        /// Constant for Automatic-key.
        /// </summary>
        public static readonly string Automatic = "Automatic";
        #endregion

        #region Speaker Keys
        /// <summary>
        /// Constant for Settings-key.
        /// </summary>
        public static readonly string Settings = "Settings";
        /// <summary>
        /// Constant for Initial Value-key.
        /// </summary>
        public static readonly string InitialValue = "Initial Value";
        /// <summary>
        /// Constant for Default Value-key.
        /// </summary>
        public static readonly string DefaultValue = "Default Value";
        /// <summary>
        /// Constant for Min Value-key.
        /// </summary>
        public static readonly string MinValue = "Min Value";
        /// <summary>
        /// Constant for Max Value-key.
        /// </summary>
        public static readonly string MaxValue = "Max Value";
        /// <summary>
        /// Constant for Resolution-key.
        /// </summary>
        public static readonly string Resolution = "Resolution";
        #endregion

        #region Output Keys

        /// <summary>
        /// Constant for Values-key.
        /// </summary>
        public static readonly string Values = "Values";
        /// <summary>
        /// Constant for Valid Time-key.
        /// </summary>
        public static readonly string ValidTime = "Valid Time";
        /// <summary>
        /// Constant for Common Hardware-key.
        /// </summary>
        public static readonly string CommonHardware = "Common Hardware";
        /// <summary>
        /// Constant for Output-key.
        /// </summary>
        public static readonly string Output = "Output";


        #endregion
        #region RelayOutputKeys
        /// <summary>
        /// Only this key and SupportTrigger have no spaces, and they match the property names of
        /// OutputDeviceDefinition that ModelDataParser reads for output devices. Their text is both
        /// the attribute label in the device tree and the key it is stored under. The keys in this
        /// class are static readonly fields, not const, so callers read them at run time. A changed
        /// value shows up in the tree without other edits. AddTestResult compares node keys against
        /// the same fields (ID, Streams, PTZ), so renaming one of those keeps lookups consistent.
        /// </summary>
        public static readonly string SupportSetState = "SupportSetState";
        /// <summary>
        /// The value shown beside this key is bool.ToString of
        /// OutputDeviceDefinition.SupportTrigger, so it is "True" or "False". The attribute appears
        /// only on output devices, because OutputSupport is null for every other definition type.
        /// Devices without it show neither SupportSetState nor SupportTrigger.
        /// </summary>
        public static readonly string SupportTrigger = "SupportTrigger";
        #endregion
    }
}
