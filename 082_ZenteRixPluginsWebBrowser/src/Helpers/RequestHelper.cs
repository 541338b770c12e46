/*
 * Checks whether a URL answers an HTTP request with status 200 within five seconds, going through
 * the system proxy with the default network credentials; any exception, such as a bad URL, a
 * timeout or an error status, is reported as false.
 */
using System.Net;

namespace ZenteRix.Plugins.WebBrowser.Helpers
{
    class RequestHelper
    {
        const int WebRequestTimeoutMs = 5000; // timeout in milliseconds

        internal static bool DoesRemoteLocationExist(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                
                request.Timeout = WebRequestTimeoutMs;
                var proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                request.Proxy = proxy;
                // GetResponse throws for 4xx and 5xx statuses, so those reach the catch. Other
                // successful statuses such as 204 fall through to return false.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
