using System;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Windows.Forms;
using BelbeTia.Core.Configuration;

namespace BelbeTia.Core.Diagnostics
{
    /// <summary>
    /// Usage-reporting entry points. The async form returns at once, and a failed report is not
    /// passed back to the caller.
    /// </summary>
    public class Tracking
    {
        // URL for VerCheck service
        private const string VERCHECK_URL = "http://motd.service.example:28900/motd/vercheck.asp";

        // Delegate for establishing an async method call
        private delegate void TrackUsageDelegate(int productID, string versionUniqueID, int distributionID, int userID, string uniqueID);

        /// <summary>
        /// Tracks usage
        /// </summary>
        public static void TrackUsage(int productID,
                                      string versionUniqueID,
                                      int distributionID,
                                      int userID,
                                      string uniqueID)
        {
            // One GET of the usage-check page, the five values as query parameters named after
            // the arguments; the answer's content is not used.
            string url = VERCHECK_URL +
                "?productID=" + productID +
                "&versionUniqueID=" + HttpUtility.UrlEncode(versionUniqueID) +
                "&distributionID=" + distributionID +
                "&userID=" + userID +
                "&uniqueID=" + HttpUtility.UrlEncode(uniqueID);
            using (WebClient client = new WebClient())
            {
                client.DownloadString(url);
            }
        }

        /// <summary>
        /// Tracks usage of given product id
        /// </summary>
        public static void TrackUsageAsync(int productID,
                                           string versionUniqueID,
                                           int distributionID,
                                           int userID,
                                           string uniqueID)
        {
            // TrackUsage runs on a thread-pool thread through the delegate's BeginInvoke. Each
            // BeginInvoke is paired with EndInvoke in TrackUsageCompleted.
            TrackUsageDelegate trackUsage =
                        new TrackUsageDelegate(TrackUsage);
            // TrackUsageCompleted is the callback, and no state object is passed.
            trackUsage.BeginInvoke(productID, versionUniqueID,
                distributionID, userID, uniqueID, TrackUsageCompleted, null);
        }

        /// <summary>
        /// Method called when async processing completes
        /// </summary>
        private static void TrackUsageCompleted(IAsyncResult ar)
        {
            // Retrieve the delegate
            TrackUsageDelegate trackUsage =
                        (TrackUsageDelegate)((AsyncResult)ar).AsyncDelegate;
            // EndInvoke rethrows anything TrackUsage threw. Swallowing it keeps a tracking failure
            // from going unhandled on the pool thread and ending the process.
            try
            {
                trackUsage.EndInvoke(ar);
            }
            catch
            {
                /* do nothing */
            }
        }
    }
}
