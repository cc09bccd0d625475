/*
 * Hosts one OutProcCommandService instance as a WCF service on a local named pipe so other
 * processes can reach it. Start builds and opens the host and Stop closes it; errors in either are
 * logged through the main user control's logger, not thrown.
 */
using System;
using System.ServiceModel;

namespace CalriRo
{
    internal static class OutProcCommandServer
    {
        #region [Private Constants & Variabels]

        private static readonly Uri ServiceUri = new Uri("net.pipe://localhost/Pipe");

        private static readonly String PipeName = "Command";

        /// <summary>
        /// Handing this one instance to ServiceHost makes every pipe client share it.
        /// </summary>
        private static OutProcCommandService _service = new OutProcCommandService();

        private static ServiceHost _host = null;

        #endregion

        #region [Public Functions]

        public static void Start()
        {
            try
            {
                _host = new ServiceHost(_service, new[] { ServiceUri });
                _host.AddServiceEndpoint(typeof(IOutProcCommandService), new NetNamedPipeBinding(), PipeName);
                _host.OpenTimeout = new TimeSpan(0, 15, 0);
                _host.Open();
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("Start", "Exception occured while starting out proc communication server ",  new object[] { "MESSAGE : " + ex.Message, "STACKTRACE : " + ex.StackTrace }); 
            }
        }

        public static void Stop()
        {
            try
            {
                // Skipping a null or closed host lets Stop run before Start or twice without
                // error.
                if (_host != null && _host.State != CommunicationState.Closed)
                {
                    _host.Close();
                    _host = null;
                }
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("Stop", "Exception occured while stopping out proc communication server ", new object[] { "MESSAGE : " + ex.Message, "STACKTRACE : " + ex.StackTrace }); 
            }
        }
        #endregion
    }
}
