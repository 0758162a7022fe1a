/*
 * Sets up the main window by creating the view model, registering its log and test-result handlers
 * with Logger and TestResultsReporter, and making it the data context. Also checks the port text
 * box as the user types, and closing the window ends the whole application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DriverFrameworkTestTool
{
    /// <summary>
    /// Represents a main window.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of MainWindow.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            var model = new ViewModel();
            Logger.RegisterLogListener(model.LogHappenedMethod);
            TestResultsReporter.RegisterTestResultReporter(model.TestResultReceived);
            DataContext = model;

        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the old value.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Forces application to quit upon being closed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closing all other windows.
            Application.Current.Shutdown();
            // Shutting down the application domain.
            Environment.Exit(0);
        }

        private void tbPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each piece of typed text must parse as an unsigned number; otherwise it is dropped,
            // so "a" or "-" is rejected while "7" is kept.
            if(!uint.TryParse(e.Text, out uint port))
            {
                e.Handled = true;
            }
        }

        private bool TryParsePort(out uint port)
        {
            // Valid ports are 1 to 65535; "0" or "70000" parse but fail this range check, which
            // turns the box pink.
            return uint.TryParse(tbPort.Text, out port) && port <= 65535 && port >= 1;
        }

        private void tbPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TryParsePort(out _))
            {
                tbPort.Background = null;
            }
            else
            {
                tbPort.Background = new SolidColorBrush(Colors.Pink);
            }
        }
    }
}
