/*
 * WCF contract with one operation that takes an action and data and returns a string.
 */
using System.ServiceModel;

[ServiceContract(Namespace = "http://ipofficeplugin.example/Command")]
interface IOutProcCommandService
{
    [OperationContract]
    string SendCommand(string action, string data);
}
