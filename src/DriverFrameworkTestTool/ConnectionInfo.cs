/*
 * Turns a host name or IP address, an HTTPS flag, a port and credentials into the URI, user name
 * and secure password used to connect to a driver. Initialize clears all three fields first, so
 * after a failed call they stay null instead of holding the previous connection.
 */
using System;
using System.Security;

namespace DriverFrameworkTestTool
{
    internal class ConnectionInfo
    {
        public Uri Uri;
        public string Username;
        public SecureString Password;

        public void Initialize(string ip, bool useHttps, uint port, string username, string password)
        {
            Clear();
            try
            {
                var result = Uri.CheckHostName(ip);
                if (result == UriHostNameType.Unknown)
                {
                    try
                    {
                        // This inner try only decides whether to log the scheme. Parse failures
                        // are swallowed, and the throw below runs either way.
                        new UriBuilder(ip);
                        Uri uri = new Uri(ip);
                        // Arriving here means that passed ip was a correct URI, but we expect only IP adress and/or computername.
                        Logger.SetError($"Unexpected URI Scheme '{uri.Scheme}' found in Hostname/IP '{ip}'");
                    }
                    catch
                    {
                    }
                    throw new Exception($"Invalid IP or Hostname: '{ip}'");
                }

                var uriBuilder = new UriBuilder();
                uriBuilder.Host = ip;
                // A port of -1 makes UriBuilder use the scheme's default port, for example 80 for
                // the default http scheme.
                uriBuilder.Port = port > 0 ? (int)port : -1;       // In case port is 0, ignore
                if (useHttps)
                    uriBuilder.Scheme = Uri.UriSchemeHttps;
                this.Uri = uriBuilder.Uri;
            }
            catch (Exception e)
            {
                // This also wraps the invalid-host exception thrown above, so the caller sees both
                // messages joined.
                throw new Exception($"Failed create connection URI: {e.Message}");
            }

            this.Username = username;

            // A null or empty password still gives an empty, non-null SecureString.
            this.Password = new SecureString();
            if (!string.IsNullOrEmpty(password))
            {
                foreach (var c in password)
                    this.Password.AppendChar(c);
            }
        }

        private void Clear()
        {
            this.Uri = null;
            this.Username = null;
            this.Password = null;
        }
    }
}
