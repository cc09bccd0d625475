// Stand-in for 003's command service (OutProcCommandServer hosting OutProcCommandService), which needs the Outlook
// add-in's WPF panel and does not run here: it listens on the same pipe with the same contract and keeps what it
// is sent instead of placing the call.
namespace CalriRo.OfficeSmartTag.Example
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using System.ServiceModel;

    /// <summary>
    /// Listens at the address the smart tag action sends to and keeps each command as "action data".
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class CommandListener : IOutProcCommandService, IDisposable
    {
        private ServiceHost host;

        private CommandListener()
        {
            this.Received = new BlockingCollection<string>();
        }

        public BlockingCollection<string> Received { get; private set; }

        /// <summary>
        /// Opens the listener for the actions created so far. Mono's named-pipe client cannot build the channel
        /// of the default (buffered) binding, so there the actions are handed a streamed channel to the same
        /// address, which Mono builds, and the listener takes the streamed binding too.
        /// </summary>
        public static CommandListener Start()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            var address = (EndpointAddress)typeof(SmartTagAction).GetField("ServiceAddress", flags).GetValue(null);
            var binding = new NetNamedPipeBinding();
            if (Type.GetType("Mono.Runtime") != null)
            {
                binding.TransferMode = TransferMode.Streamed;
                typeof(SmartTagAction).GetField("ServiceProxy", flags)
                    .SetValue(null, ChannelFactory<IOutProcCommandService>.CreateChannel(binding, address));
            }

            var listener = new CommandListener();
            listener.host = new ServiceHost(listener);
            listener.host.AddServiceEndpoint(typeof(IOutProcCommandService), binding, address.Uri);
            listener.host.Open();
            return listener;
        }

        public string SendCommand(string action, string data)
        {
            this.Received.Add(action + " " + data);
            return "true";
        }

        public void Dispose()
        {
            this.host.Close();
        }
    }
}
