// Stand-in for the licence server behind the MellaVex service contract: no such server can be
// reached here, so this client answers every request with a refusal. It is compiled into the
// ZenviNia assembly, where the contract lives.
using System.Threading.Tasks;

namespace ZenviNia.MellaVex
{
    public class ServiceRalbeTiaClient : IServiceRalbeTia
    {
        internal const string Refusal = "<licence status=\"refused\" reason=\"No licence server is available\"/>";

        public string LicenseRequest(string client, string xmlString, string appName, string userName)
        {
            return Refusal;
        }

        public Task<string> LicenseRequestAsync(string client, string xmlString, string appName, string userName)
        {
            return Task.FromResult(Refusal);
        }

        public string SignScript(string client, string xmlString, string userName)
        {
            return Refusal;
        }

        public Task<string> SignScriptAsync(string client, string xmlString, string userName)
        {
            return Task.FromResult(Refusal);
        }
    }
}
