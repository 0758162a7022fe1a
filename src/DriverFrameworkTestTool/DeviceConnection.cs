/*
 * Connects the driver's ConnectionManager using the stored connection info and hardware settings,
 * then waits for it to report connected; TryClose disconnects. Both methods swallow failures, so a
 * test run can carry on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Managers;

namespace DriverFrameworkTestTool
{
    internal class DeviceConnection
    {
        private ConnectionManager connectionManager;
        private ConnectionInfo connectionInfo;
        private ICollection<HardwareSetting> hwSettings;

        public DeviceConnection(DriverContext ctx, IDictionary<string, string> settings)
        {
            this.connectionManager = ctx.ConnectionManager;
            this.connectionInfo = ctx.ConnectionInfo;
            // ToArray copies the settings at construction, so later changes to the dictionary are
            // not sent on connect.
            this.hwSettings = settings.Select(s => new HardwareSetting(s.Key,s.Value)).ToArray();
        }

        public bool TryConnect()
        {
            try
            {
                connectionManager.Connect(connectionInfo.Uri, connectionInfo.Username, connectionInfo.Password, hwSettings);
                // Polls IsConnected up to 100 times, 50 ms apart, for about 5 seconds in all,
                // because Connect may return before the connection is up.
                for (int i=0; i<100; i++)
                {
                    if (connectionManager.IsConnected)
                        return true;
                    Thread.Sleep(50);
                }
                // One last check after the final sleep.
                return connectionManager.IsConnected;
            }
            catch (Exception ex)
            {
                Logger.SetError($"Exception was thrown during connect: {ex.Message}");
                return false;
            }
        }

        public void TryClose()
        {
            try
            {
                connectionManager.Close();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
