/*
 * Tracks whether a licence has been granted in this process, through a singleton created on first
 * use. requestLicense sends an XML request to the service client and stores the answer when its
 * status is granted. Every check method only looks at that stored answer, so each reports
 * NotLicensed until a request succeeds.
 */
using System;
using System.Xml.Linq;
using ZenviNia.MellaVex;

namespace ZenviNia
{
    /// <summary>
    /// The licence: valid only once the licence service has granted one to this user on this
    /// machine.
    /// </summary>
    public class LicenseManager
    {
        public enum Status
        {
            Valid,
            NotLicensed,
            Refused,
            Unavailable
        }

        /// <summary>
        /// Created on the first access of Instance and reused afterwards.
        /// </summary>
        private static LicenseManager mInstance;
        /// <summary>
        /// Holds the granting answer; a non-null value means valid, and nothing here clears it.
        /// </summary>
        private XElement mGranted;
        private readonly IServiceRalbeTia mService = new ServiceRalbeTiaClient();
        internal static string AppName = "ggMidas";

        public static LicenseManager Instance { get { return mInstance ?? (mInstance = new LicenseManager()); } }

        /// <summary>
        /// Returns Valid without touching msg. Otherwise it fills msg with the user and application
        /// names.
        /// </summary>
        public Status checkLicense(ref string msg)
        {
            if (mGranted != null)
                return Status.Valid;
            msg = "No licence has been granted to " + Environment.UserName + " for " + AppName + ". ";
            return Status.NotLicensed;
        }

        public Status checkLicense()
        {
            string msg = "";
            return checkLicense(ref msg);
        }

        /// <summary>
        /// Delegates to the same check on the stored grant.
        /// </summary>
        public Status checkProfileLicense(ref string msg)
        {
            return checkLicense(ref msg);
        }

        /// <summary>
        /// Delegates to the same check on the stored grant, without a message.
        /// </summary>
        public Status checkOfflineLicense()
        {
            return checkLicense();
        }

        /// <summary>
        /// Asks the licence service for a licence; valid only when its answer grants one.
        /// </summary>
        public Status requestLicense(ref string msg)
        {
            string request = new XElement("request", new XAttribute("app", AppName), new XAttribute("machine", Environment.MachineName), new XAttribute("version", ggAssembly.Version)).ToString();
            XElement answer;
            try
            {
                // Any exception, from the service call or from parsing its reply, is reported as
                // Unavailable along with its message.
                answer = XElement.Parse(mService.LicenseRequest(Environment.MachineName, request, AppName, Environment.UserName));
            }
            catch (Exception ex)
            {
                msg = "The licence service could not be reached: " + ex.Message;
                return Status.Unavailable;
            }
            if ((string)answer.Attribute("status") == "granted")
            {
                mGranted = answer;
                return Status.Valid;
            }
            // Reports the reason attribute, or the whole answer when there is none.
            msg = "The licence service refused: " + ((string)answer.Attribute("reason") ?? answer.ToString());
            return Status.Refused;
        }
    }
}
