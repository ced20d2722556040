// Stand-in for the licence server: it refuses every request.
namespace Licensing
{
    /// <summary>
    /// Answers licence checks, requests and updates in-process; every answer is a refusal with its reason.
    /// </summary>
    public class LicenseServer
    {
        public bool Check(string product, out string message) { return refuse("check", product, out message); }
        public bool Request(string product, out string message) { return refuse("request", product, out message); }
        public bool Update(string product, out string message) { return refuse("update", product, out message); }

        static bool refuse(string request, string product, out string message)
        {
            message = "Licence " + request + " for " + product + " refused: this licence server is a stand-in that grants no licence.";
            return false;
        }
    }
}
