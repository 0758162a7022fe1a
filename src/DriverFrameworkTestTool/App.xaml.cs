using System.Windows;

namespace DriverFrameworkTestTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// base.OnStartup is not called, so the Startup event is not raised.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {

        }
    }
}
