/*
 * Wraps a test suite run in a device connection. Run connects first, runs the tests only if that
 * succeeds and closes the connection afterwards. SetConnectionDetails must be called before Run.
 */
namespace DriverFrameworkTestTool
{
    internal class DriverTestSuite : TestSuite
    {
        DeviceConnection connection;

        public void SetConnectionDetails(DriverContext ctx, System.Collections.Generic.IDictionary<string, string> hwSettings)
        {
            this.connection = new DeviceConnection(ctx, hwSettings);
        }

        public override void Run()
        {
            if (!connection.TryConnect())
            {
                Logger.SetError("Failed to connect to device");
                connection.TryClose();
                return;
            }
            base.Run();
            connection.TryClose();
        }
    }
}
