/*
 * Wraps JSON arrays in an object with an "Items" field, because JsonUtility can't parse a
 * top-level array, and reads or writes the array through the private Wrapper.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bramevex.Util
{
    public static class JsonHelper
    {
        public static T[] ToArray<T>(this string json, bool debug = false)
        {
            if (debug)
            {
                Debug.LogWarning(json);
            }
            Wrapper<T> wrapper = null;
            // For example [1,2] becomes {"Items":[1,2]}.
            string newJson = "{\"Items\":" + json + "}";

            if (debug)
            {
                Logger.Log("LoggerED: " + newJson);
            }

            wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.Items;
        }

        public static T[] getJsonArray<T>(string json)
        {
            string newJson = "{ \"Items\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.Items;
        }

        public static T[] FromJsonArrayString<T>(string json, bool debug = false)
        {
            Wrapper<T> wrapper = null;
            // Strips every backslash before parsing. This undoes escaped quotes in JSON sent as a
            // string, but also removes backslashes inside values.
            string newJson = ("{\"Items\":" + json + "}").Replace("\\", string.Empty);

            if (debug)
            {
                Logger.Log(newJson);
            }

            wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.Items;
        }

        public static List<T> FromJsonArrayList<T>(this string json)
        {
            // ToList comes from System.Linq.
            return ToArray<T>(json).ToList();
        }

        public static string ToJson<T>(List<T> array, bool prettyPrint = false)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array.ToArray();
            return JsonUtility.ToJson(wrapper, prettyPrint);
        }

        /// <summary>
        /// JsonUtility needs Serializable to fill or write Items. The field name must match the
        /// "Items" key added above.
        /// </summary>
        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
