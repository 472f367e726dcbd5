// Stand-in for the Unity engine's web requests (a real HTTP GET, done at once through HttpClient,
// which honours http_proxy and HttpClient.DefaultProxy) and for the ad service, which always has a
// rewarded video ready and reports it watched to the end.
using System;
using System.Net;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequest : IDisposable
    {
        string url;
        public bool chunkedTransfer;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public UnityWebRequest(string url) => this.url = url;

        public void Dispose() { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        /// <summary>
        /// Completes the request before returning and gives back the request itself, not the async
        /// operation Unity returns, so yielding it waits only one engine frame.
        /// </summary>
        public UnityWebRequest SendWebRequest()
        {
            error = Fetch(url, out downloadHandler.text);
            return this;
        }

        internal static string Fetch(string url, out string text)
        {
            text = null;
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = client.GetAsync(url).Result)
                {
                    text = response.Content.ReadAsStringAsync().Result;
                    return response.IsSuccessStatusCode ? null : "HTTP " + (int)response.StatusCode;
                }
            }
            catch (Exception e)
            {
                return e.GetBaseException().Message;
            }
        }
    }
}

namespace UnityEngine
{
    public class WWW
    {
        public string error;

        public WWW(string url) => error = Networking.UnityWebRequest.Fetch(url, out _);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions showOptions) => showOptions.resultCallback(ShowResult.Finished);
    }
}
