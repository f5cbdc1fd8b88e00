/*
 * Runs the sports section's server calls. Each public loader starts a coroutine that builds a
 * WebUtil request for one Sport action and waits on its coroutine. It then parses the result into
 * a WSMessage array, where element 0 holds the status and element 1 the payload. Instance is set
 * in Start, so callers that run before that see null.
 */
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bramevex.Management.Sport
{
    public class SportManager : MonoBehaviour
    {
        /// <summary>
        /// Static handle set in Start; if several exist, the last one started replaces the others.
        /// </summary>
        public static SportManager Instance = null;

        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// Filtering reloads the whole match list; no filter value is passed on.
        /// </summary>
        internal void OnFilterMatch()
        {
            OnMatchLoad();
        }

        internal void OnFilterPari()
        {
            
        }

        /// <summary>
        /// Starts loading the MainMenu scene in the background; the returned operation is not kept.
        /// </summary>
        public void ToMainMenu()
        {
            SceneManager.LoadSceneAsync("MainMenu");
        }
        internal void OnLoadPari()
        {
            StartCoroutine(_onLoadPari());
        }

        internal void OnMatchLoad()
        {
            StartCoroutine(_onLoadMatch());
        }

        internal void OnLoadActualite()
        {
            StartCoroutine(_onLoadActualite());
        }

        internal void OnLoadActivite()
        {
            StartCoroutine(_onLoadActivite());
        }

        /// <summary>
        /// Passes the settings tab on to the UI manager.
        /// </summary>
        internal void onSetting()
        {
            UISportManager.Instance.OnSetting();
        }




        /// <summary>
        /// Bet list loader: request, wait, parse, then pass the payload to UISportManager.OnPari.
        /// </summary>
        IEnumerator _onLoadPari()
        {
            WebUtil web = new WebUtil(this, "Sport?action=listePari");
            // Waiting on the request's coroutine makes sure web.result is read only after the call
            // has ended.
            yield return web.coroutine;
            print(web.result.ToString());
            try
            {
                WSMessage[] msg = JsonHelper.ToArray<WSMessage>(web.result.ToString());
                // An empty array is logged as a service error; a non-Success status is logged as
                // no data.
                if (msg.Length > 0)
                {
                    // Exact, case-sensitive match. A reply with "Success" but no second element
                    // makes msg[1] throw, which the catch below logs.
                    if (msg[0].value == "Success")
                    {
                        print(msg[1].value);
                        // The bet and match lists reach the UI; the news and activity loaders
                        // below only print their payload.
                        UISportManager.Instance.OnPari(msg[1].value);
                    }
                    else
                    {
                        Logger.LogError("No data founded");
                    }
                }
                else
                {
                    Logger.LogError("Service call error");
                }

            }
            catch (System.Exception ex)
            {
                // Parse and UI errors are logged and swallowed, so the coroutine ends without
                // rethrowing.
                Logger.LogException(ex);

            }
        }

        /// <summary>
        /// Same flow as the bet loader, for the match list.
        /// </summary>
        IEnumerator _onLoadMatch()
        {
            WebUtil web = new WebUtil(this, "Sport?action=listeMatch");
            yield return web.coroutine;
            print(web.result.ToString());
            try
            {
                WSMessage[] msg = JsonHelper.ToArray<WSMessage>(web.result.ToString());
                if (msg.Length > 0)
                {
                    if (msg[0].value == "Success")
                    {
                        print(msg[1].value);
                        // The match payload string goes to the UI manager as it is.
                        UISportManager.Instance.OnMatch(msg[1].value);
                    }
                    else
                    {
                        Logger.LogError("No data founded");
                    }
                }
                else
                {
                    Logger.LogError("Service call error");
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);

            }
        }

        /// <summary>
        /// Same flow for the news action.
        /// </summary>
        IEnumerator _onLoadActualite()
        {
            WebUtil web = new WebUtil(this, "Sport?action=actualite");
            yield return web.coroutine;
            print(web.result.ToString());
            try
            {
                WSMessage[] msg = JsonHelper.ToArray<WSMessage>(web.result.ToString());
                if (msg.Length > 0)
                {
                    if (msg[0].value == "Success")
                    {
                        print(msg[1].value);
                    }
                    else
                    {
                        Logger.LogError("No data founded");
                    }
                }
                else
                {
                    Logger.LogError("Service call error");
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);

            }
        }

        /// <summary>
        /// Same flow for the activity action.
        /// </summary>
        IEnumerator _onLoadActivite()
        {
            WebUtil web = new WebUtil(this, "Sport?action=activite");
            yield return web.coroutine;
            print(web.result.ToString());
            try
            {
                WSMessage[] msg = JsonHelper.ToArray<WSMessage>(web.result.ToString());
                if (msg.Length > 0)
                {
                    if (msg[0].value == "Success")
                    {
                        print(msg[1].value);
                    }
                    else
                    {
                        Logger.LogError("No data founded");
                    }
                }
                else
                {
                    Logger.LogError("Service call error");
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);

            }
        }
    }
}
