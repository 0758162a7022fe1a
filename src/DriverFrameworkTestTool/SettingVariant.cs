using System.Collections.Generic;

namespace DriverFrameworkTestTool
{
    // Definition of a setting provided by driver, as parsed by SettingsParser
    internal class SettingVariant
    {
        public enum DataType { Undefined, String, Enum, Bool, Int, Double }

        public class EnumOption
        {
            public string Key { get; set; }
            public string DisplayName { get; set; }
        }

        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string DisplayNameReferenceId { get; set; }
        public bool ReadOnly { get; set; }
        public bool Visible { get; set; }
        public DataType FieldType { get; set; }
        /// <summary>
        /// For Enum fields this holds the option's DisplayName, not its key, and is null when the
        /// driver's default key matches no option.
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// Set only for Enum fields; null for every other FieldType.
        /// </summary>
        public List<EnumOption> EnumOptions { get; set; }
        /// <summary>
        /// The Int* values are filled only for Int fields and the Double* values only for Double
        /// fields; all others keep 0.
        /// </summary>
        public int IntMinValue { get; set; }
        public int IntMaxValue { get; set; }
        public int IntResolution { get; set; }
        public double DoubleMinValue { get; set; }
        public double DoubleMaxValue { get; set; }
        public double DoubleResolution { get; set; }

        // Number of settings (of hardware, devices and streams) that use this definition
        public int RefCount { get; set; }
    }

    // A setting of hardware, device or stream: its definition and the value the driver gave it
    internal class SettingInstance
    {
        public SettingVariant Definition { get; set; }
        public string InitialValue { get; set; }
    }
}
