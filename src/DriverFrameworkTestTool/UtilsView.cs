/*
 * Binding support for the WPF window. BaseViewModel raises PropertyChanged through SetProperty
 * whenever a property really changes, and DriverInfo, LogItem and LogManager build their
 * properties on it. DelegateCommand wraps delegates as an ICommand, logging exceptions from the
 * action through Logger and treating a failing predicate as disabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DriverFrameworkTestTool
{
    // BaseViewModel used to let MainWindow to be refreshed based on binding (best to do it this way)
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Equality uses EqualityComparer&lt;T&gt;.Default, so assigning an equal value raises no
        /// event and returns false. CallerMemberName fills in the calling property's name, so from
        /// the Name setter the event carries "Name".
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                NotifyProperty(propertyName);
                return true;
            }
            return false;
        }
        protected void NotifyProperty(string name)
        {
            // The event is null when nothing is subscribed, and the null-conditional then skips
            // raising it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    // ICommand implementation to use when actions need to be tachen by UI (like button click)
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecuteAction;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecuteAction = null)
        {
            _executeAction = executeAction;
            _canExecuteAction = canExecuteAction;
        }

        public void Execute(object parameter)
        {
            try
            {
                // Exceptions from the action are logged through Logger.SetError and not rethrown,
                // so a failing UI action leaves the window running.
                _executeAction(parameter);
            }
            catch (Exception e)
            {
                Logger.SetError(e.Message);
            }
        }
        public bool CanExecute(object parameter)
        {
            try
            {
                    // No predicate means the command is always executable; a predicate that throws
                    // disables the command.
                    return _canExecuteAction == null || _canExecuteAction(parameter);
            }
            catch(Exception)
            {
                return false;
            }
        }

        public event EventHandler CanExecuteChanged;
        public void InvokeCanExecuteChanged()
        {
            // CanExecuteChanged fires only when this is called, so callers must invoke it after
            // any state that the predicate reads has changed.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    // ViewModel with driver information
    class DriverInfo : BaseViewModel
    {
        public DriverInfo()
        {
            // Starting with an empty collection gives bindings something to show. Items added
            // later notify through ObservableCollection itself, while replacing the whole
            // collection goes through SetProperty.
            SupportedProducts = new ObservableCollection<string>();
        }

        private string _id;
        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        private string _group;
        public string Group
        {
            get { return _group; }
            set { SetProperty(ref _group, value); }
        }
        private string _version;
        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }
        private ObservableCollection<string> _supportedProducts;
        public ObservableCollection<string> SupportedProducts
        {
            get { return _supportedProducts; }
            set { SetProperty(ref _supportedProducts, value); }
        }
    }

    // ViewModel for log
    // Using BaseViewModel allows to easily add log entries to log viewer based on binding
    public class LogItem : BaseViewModel
    {
        private LogLevel _level;
        public LogLevel Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }
        private string _text;
        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }
        private DateTime _timestamp;
        public DateTime Timestamp
        {
            get { return _timestamp; }
            set { SetProperty(ref _timestamp, value); }
        }
    }
    
    // Used by Logger to write log to form
    // On each received Log event new LogItem is added and thanks to binding it will be added to log view
    public class LogManager : BaseViewModel
    {
        public LogManager()
        {
            // LogList starts empty; each LogItem added to it reaches bound views through the
            // collection's own change notifications.
            LogList = new ObservableCollection<LogItem>();
        }
        private ObservableCollection<LogItem> _logList;
        public ObservableCollection<LogItem> LogList
        {
            get { return _logList; }
            set { SetProperty(ref _logList, value); }
        }
    }
}
