namespace ZenviNia.MellaVex
{
  [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [System.ServiceModel.ServiceContract(ConfigurationName = "MellaVex.IServiceRalbeTia")]
  public interface IServiceRalbeTia
  {
    [System.ServiceModel.OperationContract(Action = "http://tempuri.org/IServiceRalbeTia/LicenseRequest", ReplyAction = "http://tempuri.org/IServiceRalbeTia/LicenseRequestResponse")]
    string LicenseRequest(string client, string xmlString, string appName, string userName);

    [System.ServiceModel.OperationContract(Action = "http://tempuri.org/IServiceRalbeTia/LicenseRequest", ReplyAction = "http://tempuri.org/IServiceRalbeTia/LicenseRequestResponse")]
    System.Threading.Tasks.Task<string> LicenseRequestAsync(string client, string xmlString, string appName, string userName);

    [System.ServiceModel.OperationContract(Action = "http://tempuri.org/IServiceRalbeTia/SignScript", ReplyAction = "http://tempuri.org/IServiceRalbeTia/SignScriptResponse")]
    string SignScript(string client, string xmlString, string userName);

    [System.ServiceModel.OperationContract(Action = "http://tempuri.org/IServiceRalbeTia/SignScript", ReplyAction = "http://tempuri.org/IServiceRalbeTia/SignScriptResponse")]
    System.Threading.Tasks.Task<string> SignScriptAsync(string client, string xmlString, string userName);
  }
}
