// Stand-in for Unity's WWW: offline unless UNITY_WWW_BASE names a local server; not Unity's code.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWW {
        static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        readonly Task<string> task;   // null = offline, ended at once with an error

        // With UNITY_WWW_BASE the scheme, host and port of the URL are replaced by it.
        public WWW(string url) {
            if (Application.wwwBase != null) {
                task = Get(Application.wwwBase.TrimEnd('/') + new System.Uri(url).PathAndQuery);
            }
        }

        static async Task<string> Get(string url) {
            HttpResponseMessage r = await client.GetAsync(url);
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadAsStringAsync();
        }

        // A coroutine that yields this resumes once isDone. The frame loop waits for the answer
        // (a local server answers at once), so runs do not depend on timing.
        internal bool isDone {
            get {
                if (task != null) {
                    Task.WhenAny(task).Wait();
                }
                return true;
            }
        }

        public string error {
            get {
                if (task == null) {
                    return "Could not resolve host: offline";
                }
                return task.IsFaulted ? task.Exception.InnerException.Message : task.IsCanceled ? "canceled" : null;
            }
        }

        public string text { get { return task != null && task.IsCompletedSuccessfully ? task.Result : ""; } }

        // No pixels: a blank texture (src/Webrequest.cs reads it).
        public Texture2D texture { get { return new Texture2D(); } }

        public static string EscapeURL(string s) {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
