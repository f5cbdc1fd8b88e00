/*
 * Fetches text from the server at Conf.route plus a relative path, as an iterator driven frame by
 * frame. It yields null until the WWW request finishes, then yields the body once, and only stores
 * it in response when resumed after that yield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bramevex
{
    class BaseRoute
    {
        public String response;
        /// <summary>
        /// Read once when the object is built, so a later change to Conf.route does not affect an
        /// existing BaseRoute.
        /// </summary>
        String route = Conf.route;
        public BaseRoute()
        {
            
        }
        
        public IEnumerator<String> objectAction(String url) {

            // Reset before the request so text left over from an earlier call is not mistaken for
            // this one's result.
            response = " ";
            using (WWW www = new WWW(route + url))
            {
                Logger.Log("Try to use www...");
                while (!www.isDone)
                    yield return null;
                yield return www.text;
                Logger.Log("after www request...");
                try
                {
                    Logger.Log("resp: " + www.text);
                    response = www.text;
                }
                catch (Exception ex)
                {

                    // Only the message of the caught exception is carried into the new one.
                    throw new Exception("Erreur dans objectAction :" + ex.Message);
                }

            }
        }
    }
}
