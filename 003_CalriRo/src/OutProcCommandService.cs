using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace CalriRo
{
    /// <summary>
    /// A WCF service class that other processes connect to in order to send commands, such as making a call.
    /// 
    /// The instance context mode is single and concurrency is multiple because making a call takes time
    /// and other requests must still be served meanwhile.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single,
                 ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    class OutProcCommandService : IOutProcCommandService
    {
        /// <summary>
        /// Returns "true" only for a "Call" action that finished without throwing; an unknown
        /// action or a failure returns null, so callers cannot tell those two cases apart.
        /// </summary>
        public string SendCommand(string action, string data)
        {
            try
            {
                switch (action)
                {
                    case "Call":
                        UserControlMain.GetInstance().MakeCall(data, "","");
                        return "true";
                    default:
                        break;
                };
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so it never reaches the calling
                // process as a fault.
                UserControlMain.GetInstance().CalriRoLogger.LogError("SendCommand", "Error while servicing the command.", "EXCEPTION:" + e.ToString());
            }
            return null;
        }
    }
}
