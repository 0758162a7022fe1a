/*
 * Holds the connection details typed in for the device under test, and remembers the HTTP and
 * HTTPS ports separately so that toggling UseHttps brings back the port last used for that scheme.
 * Changes to DeviceIP and Port make the owning ViewModel's RunCommand recheck whether it can run.
 */
using System;

namespace DriverFrameworkTestTool
{
    internal class DeviceInfo : BaseViewModel
    {
        private string _deviceIP;
        private bool _useHttps;
        UInt32? _lastPort;
        UInt32? _lastHttpsPort;
        private UInt32? _port;
        private string _username;
        private string _password;

        ViewModel _vm;

        internal DeviceInfo(ViewModel vm)
        {
            _vm = vm;
            // Starts with port 80 for plain HTTP and 443 for HTTPS; UseHttps starts false, so Port
            // shows 80.
            _port = _lastPort = 80;
            _lastHttpsPort = 443;
        }

        public string DeviceIP
        {
            get => _deviceIP;
            set
            {
                SetProperty(ref _deviceIP, value.Trim());
                _vm.RunCommand.InvokeCanExecuteChanged();
            }
        }

        public bool UseHttps
        {
            get => _useHttps;
            set
            {
                // _useHttps must be stored before Port is assigned, because the Port setter files
                // the value under the current scheme; e.g. with plain port 8080, turning HTTPS on
                // shows 443, and turning it off again shows 8080.
                SetProperty(ref _useHttps, value);

                if (value)
                {
                    Port = _lastHttpsPort;
                }
                else
                {
                    Port = _lastPort;
                }
            }
        }

        public UInt32? Port
        {
            get => _port;
            set
            {
                SetProperty(ref _port, value);
                _vm.RunCommand.InvokeCanExecuteChanged();
                if (UseHttps)
                {
                    _lastHttpsPort = value;
                }
                else
                {
                    _lastPort = value;
                }
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                SetProperty(ref _username, value?.Trim());
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value?.Trim());
            }
        }
    }
}
