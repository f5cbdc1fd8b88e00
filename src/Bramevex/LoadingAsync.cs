/*
 * Shows a loading overlay while a scene loads in the background, fills an Image and, if set, a
 * JuicedText with the load progress, then switches to the new scene. The static LoadScene works
 * through the instance stored by Init or Start, so one of those must run first. LoadScene turns
 * the GameObject on and starts the coroutine. Update is a second way in: setting isLoading makes
 * the next frame turn targetActive on, start the same coroutine for the stored sceneName and clear
 * the flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using BrunoMikoski.TextJuicer;

namespace Bramevex
{
    public class LoadingAsync : MonoBehaviour
    {
        public JuicedText jtext;
        public Image progress;                 // 비쥬얼 출력
        public GameObject targetActive;
        private AsyncOperation sceneAO;
        private static LoadingAsync _instance = null;
        public bool isLoading;
        private string sceneName;

        /// <summary>
        /// Unity stops reporting async load progress at 0.9 while scene activation is held back, so
        /// reaching this value means the scene is ready to activate.
        /// </summary>
        private const float LOAD_READY_PERCENTAGE = 0.9f;               // 로딩 한계 퍼센테이지

        internal void Init()
        {
            _instance = this;
        }

        // Use this for initialization
        void Start()
        {
            _instance = this;
        }

        void Update()
        {
            if (isLoading)
            {
                targetActive.SetActive(true);
                StartCoroutine(LoadingSceneRealProgress(sceneName));
                isLoading = false;
            }
        }

        public static void LoadScene(string sceneName)
        {
            _instance.gameObject.SetActive(true);
            _instance.sceneName = sceneName;
            _instance.StartCoroutine(_instance.LoadingSceneRealProgress(sceneName));
        }

        IEnumerator LoadingSceneRealProgress(string sceneName)
        {
            yield return new WaitForSeconds(1f);

            sceneAO = SceneManager.LoadSceneAsync(sceneName);
            // Holding activation back keeps the new scene from replacing this one until the bar
            // has been shown full.
            sceneAO.allowSceneActivation = false;

            while (!sceneAO.isDone)
            {
                if (jtext)
                {
                    jtext.SetProgress(sceneAO.progress);
                }
                progress.fillAmount = sceneAO.progress;

                // Once progress reaches 0.9 the bar is forced to full, and one second later
                // activation is allowed. isDone turns true only after activation, and that ends
                // the loop.
                if (sceneAO.progress >= LOAD_READY_PERCENTAGE)
                {
                    if (jtext)
                    {
                        jtext.SetProgress(1);
                    }
                    progress.fillAmount = 1f;

                    yield return new WaitForSeconds(1f);
                    sceneAO.allowSceneActivation = true;
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
