// Plain stand-in for Unity's web requests and scene loading; requests are real HTTP, sent when asked.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

        public void AddField(string pName, string pValue)
        {
            mFields.Add(new KeyValuePair<string, string>(pName, pValue));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { isDone = true; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient sClient = new HttpClient();
        private HttpRequestMessage mRequest;

        public Result result { get; private set; } = Result.InProgress;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(HttpMethod pMethod, string pUrl)
        {
            // UNITY_WEB_REDIRECT="https://host=http://127.0.0.1:PORT" sends the code's fixed host to this machine.
            string[] lRedirect = (Environment.GetEnvironmentVariable("UNITY_WEB_REDIRECT") ?? "").Split('=', 2);
            if (lRedirect.Length == 2 && pUrl.StartsWith(lRedirect[0]))
                pUrl = lRedirect[1] + pUrl.Substring(lRedirect[0].Length);
            mRequest = new HttpRequestMessage(pMethod, pUrl);
        }

        public static UnityWebRequest Get(string pUrl)
        {
            return new UnityWebRequest(HttpMethod.Get, pUrl);
        }

        public static UnityWebRequest Post(string pUrl, WWWForm pForm)
        {
            UnityWebRequest lRequest = new UnityWebRequest(HttpMethod.Post, pUrl);
            lRequest.mRequest.Content = new FormUrlEncodedContent(pForm.mFields);
            return lRequest;
        }

        public void SetRequestHeader(string pName, string pValue)
        {
            mRequest.Headers.TryAddWithoutValidation(pName, pValue);
        }

        /// <summary>
        /// Sends the request and reads the whole reply before returning, so the operation it
        /// returns is already done. Unity's SendWebRequest returns at once, and the request
        /// completes over later frames.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using HttpResponseMessage lResponse = sClient.Send(mRequest);
                downloadHandler.text = lResponse.Content.ReadAsStringAsync().Result;
                result = lResponse.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (HttpRequestException)
            {
                result = Result.ConnectionError;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
            mRequest.Dispose();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene sActive;

        /// <summary>
        /// This only records the name, and GetActiveScene reports it at once. Unity loads the
        /// scene's content and makes the switch in the next frame.
        /// </summary>
        public static void LoadScene(string pName)
        {
            sActive = new Scene { name = pName };
        }

        public static Scene GetActiveScene()
        {
            return sActive;
        }
    }
}
