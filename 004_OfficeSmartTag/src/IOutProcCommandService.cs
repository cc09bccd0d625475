/*
 * WCF contract used to send an action and its data over the pipe.
 */
using System.ServiceModel;

[ServiceContract(Namespace = "http://calriro.com/Command")]
interface IOutProcCommandService
{
    [OperationContract]
    string SendCommand(string action, string data);
}
