using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Bramevex.Management.Net
{
    /// <summary>
    /// One HTTP request to Conf.route + route, run as a coroutine on its owner. A body makes it a
    /// JSON POST. With session, the JSESSIONID cookie kept in Conf.cookie is sent; any reply that
    /// sets that cookie replaces it.
    /// </summary>
    public class WebUtil : IDisposable
    {
        public Coroutine coroutine { get; private set; }
        public string URL { get; private set; }
        /// <summary>
        /// The reply's text, or null when no reply came.
        /// </summary>
        public string result { get; private set; }

        private WWW www;

        public WebUtil(MonoBehaviour owner, string route, bool session = true) : this(owner, route, null, session)
        {
        }

        public WebUtil(MonoBehaviour owner, string route, string data, bool session)
        {
            URL = Conf.route + route;
            var headers = new Dictionary<string, string>();
            if (session && !string.IsNullOrEmpty(Conf.cookie))
            {
                headers["Cookie"] = "JSESSIONID=" + Conf.cookie;
            }
            if (data != null)
            {
                headers["Content-Type"] = "application/json";
            }
            www = new WWW(URL, data == null ? null : Encoding.UTF8.GetBytes(data), headers);
            coroutine = owner.StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning(URL + ": " + www.error);
                yield break;
            }
            result = www.text;
            foreach (var header in www.responseHeaders)
            {
                int start = header.Value.IndexOf("JSESSIONID=", StringComparison.Ordinal);
                if (start >= 0 && string.Equals(header.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
                {
                    string cookie = header.Value.Substring(start + 11);
                    Conf.cookie = cookie.Split(';')[0];
                }
            }
        }

        public void Dispose()
        {
            www.Dispose();
        }
    }
}
