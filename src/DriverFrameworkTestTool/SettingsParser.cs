/*
 * Turns driver setup fields into SettingVariant definitions and checks initial setting values
 * against them, reporting every problem through Logger rather than throwing. ParseSetting builds
 * one definition per ISetupField, copying the shared attributes first and then the type-specific
 * defaults, ranges and enum options. GetMappedSettings later pairs each key/value from the
 * initialization dictionary with exactly one definition in ctx.AllSettings, skipping built-in
 * keys. It hands each pair to ValidateSettingInstance, which dispatches on the definition's
 * FieldType to one of the type-specific Validate methods. Those methods return false with a
 * message, and only ValidateSettingInstance logs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Definitions;

namespace DriverFrameworkTestTool
{
    // Methods handling parsing and validation of settings provided by driver
    internal class SettingsParser
    {
        // Settings provided by GetInitializationData that must not be defined (already present attributes in driver definition) in order to pass test
        private static HashSet<string> BuiltInSettings = new HashSet<string>()
        {
            "FirmwareUpgradeSupported",
            "MIPResolution",
            "PasswordChangeSupported",
        };

        // Creates setting based on common and setting type specific settings
        // Preforms data validation
        public static SettingVariant ParseSetting(ISetupField field)
        {
            // Attributes common to every field type are copied first, so even an unrecognized
            // field type yields a variant with key, names and flags filled in.
            SettingVariant variant = new SettingVariant
            {
                Key = field.Key,
                DisplayName = field.DisplayName,
                DisplayNameReferenceId = field.DisplayNameReferenceId.ToString(),
                ReadOnly = field.IsReadOnly,
                Visible = field.IsVisible
            };

            Logger.SetInfo(String.Format("Parsing setting with Key: \"{0}\" and DisplayName: \"{1}\"",
                variant.Key, variant.DisplayName));

            // The runtime type of the field picks the branch; each branch sets FieldType and
            // stores DefaultValue as a string, which is the form the Validate methods later parse.
            switch (field)
            {
                case StringSetupField stringField:
                    variant.FieldType = SettingVariant.DataType.String;
                    variant.DefaultValue = stringField.DefaultValue;
                    break;
                case EnumSetupField enumField:
                    // Example: options ("a","Low") and ("b","High") with default key "b" give
                    // DefaultValue "High"; storing the display name keeps defaults comparable with
                    // ValidateEnumSettingValue, which matches on DisplayName. SingleOrDefault
                    // throws if two options share the default key.
                    variant.FieldType = SettingVariant.DataType.Enum;
                    // Default value of enum field is key of one of elements of option list ,so it needs to be replaced with DisplayName
                    variant.DefaultValue = enumField.EnumList.SingleOrDefault(s => s.Key == enumField.DefaultValue)?.DisplayName;
                    // A null here means no option carried the default key, which includes the case
                    // of an empty option list.
                    if (variant.DefaultValue == null)
                    {
                        Logger.SetError(String.Format("Key \"{0}\" of default value does not match any enumeration options for setting \"{1}\"", enumField.DefaultValue, enumField.DisplayName));
                    }
                    // Options are copied into the tool's own EnumOption type, keeping both key and
                    // display name.
                    variant.EnumOptions = enumField.EnumList.Select(s => new SettingVariant.EnumOption { Key = s.Key, DisplayName = s.DisplayName }).ToList();
                    if (variant.EnumOptions.Count == 0)
                    {
                        Logger.SetWarning(String.Format("Enum field with key \"{0}\" and display name \"{1}\": Empty enumeration", variant.Key, variant.DisplayName));
                    }
                    break;
                case BoolSetupField boolField:
                    variant.FieldType = SettingVariant.DataType.Bool;
                    // bool.ToString yields "True" or "False", which bool.TryParse accepts again
                    // during validation.
                    variant.DefaultValue = boolField.DefaultValue.ToString();
                    break;
                case NumberSetupField intField:
                    variant.FieldType = SettingVariant.DataType.Int;
                    // Min, max and resolution are stored on the variant; ValidateIntSettingValue
                    // reads only min and max.
                    variant.IntMinValue = intField.MinValue;
                    variant.IntMaxValue = intField.MaxValue;
                    variant.IntResolution = intField.Resolution;
                    variant.DefaultValue = intField.DefaultValue.ToString();
                    break;
                case DoubleSetupField doubleField:
                    variant.FieldType = SettingVariant.DataType.Double;
                    variant.DoubleMinValue = doubleField.MinValue;
                    variant.DoubleMaxValue = doubleField.MaxValue;
                    variant.DoubleResolution = doubleField.Resolution;
                    // Formatting here and double.TryParse during validation both use the current
                    // culture, so a default of 0.5 may appear as "0,5" and still parse back.
                    variant.DefaultValue = doubleField.DefaultValue.ToString();
                    break;
                default:
                    variant.FieldType = SettingVariant.DataType.Undefined;
                    Logger.SetError(String.Format("Field with key \"{0}\" and display name \"{1}\" is undefined", variant.Key, variant.DisplayName));
                    break;
            }

            // The null-conditional makes a null default compare as not equal to 0, so only an
            // empty string triggers this warning; a missing enum default was already logged as an
            // error above.
            if (variant.DefaultValue?.Length == 0 && variant.FieldType != SettingVariant.DataType.Undefined)
            {
                Logger.SetWarning(String.Format("{0} field with key \"{1}\" and display name \"{2}\" has empty default value",
                    variant.FieldType.ToString(), variant.Key, variant.DisplayName));
            }

            return variant;
        }

        // Matches setting given in dictionary (GetInitialization data) with setting provided by driver on definition request
        public static ICollection<SettingInstance> GetMappedSettings(DriverContext ctx, IDictionary<string, string> dict)
        {
            var allSettings = ctx.AllSettings;
            // Either input missing yields null rather than an empty list, so callers must handle
            // both.
            if (dict == null || allSettings == null)
            {
                return null;
            }

            ICollection<SettingInstance> settings = new List<SettingInstance>();

            foreach (var setting in dict)
            {
                // Where is deferred, so each Count() below scans AllSettings again.
                var defOfSetting = allSettings.Where(s => s.Key == setting.Key);
                // Built-in keys are never mapped to instances, and a driver definition that reuses
                // one of them is logged as an error.
                if (BuiltInSettings.Contains(setting.Key))
                {
                    if (defOfSetting != null && defOfSetting.Count() > 0)
                    {
                        Logger.SetError(String.Format("Redefinition found for build-in setting with key \"{0}\"", setting.Key));
                    }
                    continue;
                }

                if (defOfSetting == null || defOfSetting.Count() == 0)
                {
                    Logger.SetError(String.Format("No definition found for setting with key \"{0}\"", setting.Key));
                    continue;
                }

                // Ambiguous keys are skipped rather than resolved to the first match.
                if(defOfSetting.Count() > 1)
                {
                    Logger.SetError(String.Format("More than one definition found for setting with key \"{0}\"", setting.Key));
                    continue;
                }

                // RefCount is raised on the definition object found in ctx.AllSettings, counting
                // how many dictionary entries resolved to it.
                var variant = defOfSetting.First();
                variant.RefCount++;
                settings.Add(new SettingInstance { Definition = variant, InitialValue = setting.Value });
                // Validation only logs, so the instance stays in the result even when its value is
                // invalid.
                ValidateSettingInstance(settings.Last());
            }

            return settings;
        }

        // Validation SettingInstance value
        // each Validate method checks if there's proper data in definition and tries to parse value being tested
        public static bool ValidateIntSettingValue(SettingVariant setting, string stringValue, out string errMessage)
        {
            int parsed = 0;
            errMessage = "";
            // The range is inclusive: with min 0 and max 100, "100" passes, "101" fails with the
            // range message and "abc" fails as not int.
            if (!int.TryParse(stringValue, out parsed))
            {
                errMessage = String.Format("Value [{0}] is not int", stringValue);
                return false;
            }
            else if(parsed < setting.IntMinValue || parsed > setting.IntMaxValue)
            {
                errMessage = String.Format("Int value [{0}] is out of range [Min: {1}, Max{2}]", parsed, setting.IntMinValue, setting.IntMaxValue);
                return false;
            }

            return true;
        }
        public static bool ValidateDoubleSettingValue(SettingVariant setting, string stringValue, out string errMessage)
        {
            double parsed = 0;
            errMessage = "";
            if (!double.TryParse(stringValue, out parsed))
            {
                errMessage = String.Format("Value [{0}] is not double", stringValue);
                return false;
            }
            else if (parsed < setting.DoubleMinValue || parsed > setting.DoubleMaxValue)
            {
                errMessage = String.Format("Double value [{0}] is out of range [Min: {1}, Max{2}]", parsed, setting.DoubleMinValue, setting.DoubleMaxValue);
                return false;
            }

            return true;
        }
        public static bool ValidateEnumSettingValue(SettingVariant setting, string stringValue, out string errMessage)
        {
            errMessage = "";
            // Values are compared case-sensitively with option display names, not keys, matching
            // how ParseSetting stores enum defaults.
            if(!setting.EnumOptions.Any(s=> s.DisplayName == stringValue))
            {
                errMessage = String.Format("Value \"{0}\" is not an enumeration option", stringValue);
                return false;
            }

            return true;
        }
        public static bool ValidateBoolSettingValue(SettingVariant setting, string stringValue, out string errMessage)
        {
            errMessage = "";
            // bool.TryParse ignores case, so "true" and "FALSE" pass while "1" fails.
            if(!bool.TryParse(stringValue, out _))
            {
                errMessage = String.Format("Value [{0}] is not boolean", stringValue);
                return false;
            }

            return true;
        }

        public static bool ValidateSettingInstance(SettingInstance setting)
        {
            string errMessage = "";
            bool validationResult = true;

            // Dispatch follows the definition's FieldType; String and Undefined values are
            // accepted unchecked, leaving validationResult true.
            switch (setting.Definition.FieldType)
            {
                case SettingVariant.DataType.Enum:
                    validationResult = ValidateEnumSettingValue(setting.Definition, setting.InitialValue, out errMessage);
                    break;
                case SettingVariant.DataType.Bool:
                    validationResult = ValidateBoolSettingValue(setting.Definition, setting.InitialValue, out errMessage);
                    break;
                case SettingVariant.DataType.Int:
                    validationResult = ValidateIntSettingValue(setting.Definition, setting.InitialValue, out errMessage);
                    break;
                case SettingVariant.DataType.Double:
                    validationResult = ValidateDoubleSettingValue(setting.Definition, setting.InitialValue, out errMessage);
                    break;
                case SettingVariant.DataType.Undefined:
                case SettingVariant.DataType.String:
                default:
                    // No need to validate
                    break;
            }

            // Only a failed check is logged, together with the key, the display name and the
            // message from the chosen Validate method.
            if(!validationResult)
            {
                Logger.SetError(String.Format("Invalid initial value for setting with key: [{0}] and DisplayName: [{1}]: {2}", setting.Definition.Key, setting.Definition.DisplayName, errMessage));
            }

            return validationResult;
        }
    }
}
