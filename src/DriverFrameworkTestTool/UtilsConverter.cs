/*
 * WPF value converters that bindings use to colour log levels and test states, to show test states
 * as text and to show UTC times as local time. The three enum converters throw ArgumentException
 * from Convert when given a value of the wrong type. Their ConvertBack methods map any
 * unrecognised colour or text to a fallback value. The time converter works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DriverFrameworkTestTool
{
    [ValueConversion(typeof(LogLevel), typeof(SolidColorBrush))]
    public class LogLevelColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LogLevel))
            {
                throw new ArgumentException("value not of type LogLevel");
            }

            // Warning and Error get their own brushes; Info and any other level fall to the
            // default dark blue.
            LogLevel status = (LogLevel)value;
            switch (status)
            {
                case LogLevel.Warning:
                    return new SolidColorBrush(Colors.DarkOrange);
                case LogLevel.Error:
                    return new SolidColorBrush(Colors.DarkRed);
                default:
                    return new SolidColorBrush(Colors.DarkBlue);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The inverse compares brush colours only, so dark blue or any unlisted colour maps
            // back to Info. The value must be a SolidColorBrush for Color to be read.
            var color = (value as SolidColorBrush).Color;
            if (color == Colors.DarkRed)
            {
                return LogLevel.Error;
            }
            if (color == Colors.DarkOrange)
            {
                return LogLevel.Warning;
            }
            return LogLevel.Info;
        }
    }

    [ValueConversion(typeof(TestResultState), typeof(SolidColorBrush))]
    public class TestResultStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TestResultState))
            {
                throw new ArgumentException("value not of type LogLevel");
            }

            TestResultState status = (TestResultState)value;
            // NotExecuted and any state not listed take orange.
            switch (status)
            {
                case TestResultState.Passed:
                    return new SolidColorBrush(Colors.Green);
                case TestResultState.Failed:
                    return new SolidColorBrush(Colors.Red);
                case TestResultState.NotAvailable:
                    return new SolidColorBrush(Colors.DarkGray);
                default:
                    return new SolidColorBrush(Colors.Orange);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Orange and any unlisted colour map back to NotExecuted, mirroring the default branch
            // of Convert.
            var color = (value as SolidColorBrush).Color;
            if (color == Colors.Green)
            {
                return TestResultState.Passed;
            }
            if (color == Colors.Red)
            {
                return TestResultState.Failed;
            }
            if (color == Colors.DarkGray)
            {
                return TestResultState.NotAvailable;
            }
            return TestResultState.NotExecuted;
        }
    }

    [ValueConversion(typeof(TestResultState), typeof(string))]
    public class TestResultStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TestResultState))
            {
                throw new ArgumentException("value not of type LogLevel");
            }

            TestResultState status = (TestResultState)value;
            // These labels round-trip through ConvertBack; any state not listed shows as "Not
            // Available".
            switch (status)
            {
                case TestResultState.Passed:
                    return "Passed";
                case TestResultState.Failed:
                    return "Failed";
                case TestResultState.NotExecuted:
                    return "Not Executed";
                default:
                    return "Not Available";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unknown or null text falls through to NotAvailable.
            switch(value as string)
            {
                case "Passed":
                    return TestResultState.Passed;
                case "Failed":
                    return TestResultState.Failed;
                case "Not Executed":
                    return TestResultState.NotExecuted;
                case "Not Available":
                default:
                    return TestResultState.NotAvailable;
            }
        }
    }

    class UtcToLocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value's string form is parsed with current-culture rules, marked as UTC without
            // shifting the clock time, and then converted; in a UTC+2 zone, 10:00 becomes 12:00.
            return DateTime.SpecifyKind(DateTime.Parse(value.ToString()), DateTimeKind.Utc).ToLocalTime();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, since any write-back throws.
            throw new NotSupportedException();
        }
    }
}
