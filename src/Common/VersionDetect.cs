/*
 * Fetches the newest published version text once per process and lets forms show it in their title
 * bar. The shared instance's constructor downloads text from the URL in the VersionUrl app
 * setting, and UpdateCaption compares that text with the running version.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace CybeDor.Common
{
    class VersionDetect
    {
        /// <summary>
        /// Built on first use of the class, so the web request runs once and every GetInstance
        /// caller shares its result.
        /// </summary>
        protected static VersionDetect versionDetect = new VersionDetect();

        /// <summary>
        /// Stays empty when the request throws, because the catch leaves it untouched, so no update
        /// hint is added.
        /// </summary>
        public string availableVersion = "";

        protected VersionDetect()
        {
            System.Net.HttpWebResponse httpWebResponse = null;
            try
            {
                System.Net.HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["VersionUrl"]);
                
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                Stream receiveStream = httpWebResponse.GetResponseStream();
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                Byte[] buffer = new Byte[8192];

                int byteCnt = 0;
                do
                {
                    // Read returns 0 only at the end of the stream, which ends the loop. ASCII
                    // uses one byte per character, so a chunk edge cannot split a character.
                    byteCnt = receiveStream.Read(buffer, 0, buffer.Length);
                    if (byteCnt != 0)
                    {
                        builder.Append(System.Text.Encoding.ASCII.GetString(buffer, 0, byteCnt));
                    }
                } while (byteCnt > 0);

                // Trim() also strips the newline that ends the served text.
                availableVersion = builder.ToString().Trim();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Closing the response also closes its stream and releases the connection.
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }
        }

        public static VersionDetect GetInstance()
        {
            return versionDetect;
        }

        public void UpdateCaption(Form form, String applicationName, String currentVersion)
        {
            form.Text = applicationName + " v" + currentVersion;
            // Exact text comparison: current 1.2 with available 1.2 adds nothing, while 1.2 with
            // 1.3 appends the hint.
            if (currentVersion != availableVersion && availableVersion.Length > 0)
            {
                form.Text = form.Text + " (Get v" + availableVersion + " from http://updates.example)";
            }
        }
    }
}
