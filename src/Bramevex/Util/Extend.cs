/*
 * Extension methods: string helpers for formatting, removing substrings and parsing ints, enums
 * and JSON; Transform helpers that destroy, show or hide, or trim children; and list helpers for
 * the last element and a size limit. The WSMessage and file-name helpers forward to KUtils.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Bramevex.Management.Game;
using Bramevex.Management.Net;

namespace Bramevex.Util
{
    public static class Extend
    {
        /// <summary>
        /// StringBuilder.AppendFormat() 처럼 문자열 포맷을 지정할 수 있다. 단 인덱스는 0번부터 시작한다.
        /// ex) "{0}-{1}-{2}".format("a","b","c")
        /// </summary>
        /// <param name="value"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static string format(this string value, params object[] elements)
        {
            string strResult = value;
            for (int i = 0; i < elements.Length; i++)
            {
                // Placeholders are replaced as plain text, in index order. So
                // "{0}{1}".format("{1}","x") first gives "{1}{1}" and then "xx". A null element
                // throws when ToString is called on it.
                strResult = strResult.Replace("{" + (i) + "}", elements[i].ToString());
            }
            return strResult;
        }

        public static string Remove(this string str, params string[] elm)
        {
            string result = str;
            foreach (string s in elm)
            {
                // Patterns are removed in argument order, and a removal can join text that a later
                // pattern then matches. For example "aabb" with "ab","ab" becomes "ab" and then
                // "".
                result = result.Replace(s, string.Empty);
            }
            return result;
        }

        public static T ToEnum<T>(this string value)
        {
            // Case is ignored. An unknown name throws ArgumentException.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        // 제거
        public static void ClearChilds(this Transform t)
        {
            if (t)
            {
                for (int i = 0; i < t.childCount; i++)
                {
                    // Destroy takes effect at the end of the frame, so childCount does not change
                    // during the loop and every child index is visited.
                    UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
                }
            }
        }

        public static void SetEnableChildren(this Transform t, bool enable)
        {
            if (t)
            {
                for (int i = 0; i < t.childCount; i++)
                {
                    t.GetChild(i).gameObject.SetActive(enable);
                }
            }
        }

        /// <summary>
        /// 최대값보다 큼 
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="max"></param>
        /// <param name="n"></param>
        public static void Clamp(this Transform transform, int max, int n = 1)
        {
            // When the child count is over max, it destroys the first n children by sibling order,
            // not down to max. For example max=10, 12 children and n=1 removes one child. n must
            // not be more than childCount.
            if (transform && transform.childCount > max)
            {
                for (int i = 0; i < n; i++)
                {
                    UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// 트랜스폼의 마지막 컴포넌트만 리턴
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static T GetLastComponentElement<T>(this Transform transform)
        {
            // Needs at least one child. With none, GetChild gets index -1.
            return transform.GetChild(transform.childCount - 1).GetComponent<T>();
        }

        public static void SetText(this Button button, string text)
        {
            // Inactive children are searched too. The first Text found is the one set.
            button.GetComponentInChildren<Text>(true).text = text;
        }

        // ======================================= 커스텀 메서드 ========================================  

        public static void Inject(this List<ChatManager.SMS> list, string message)
        {
            if (list.Count > 0)
            {
                // With an empty list the message is dropped. Last is the helper below.
                list.Last().Append(message);
            }
        }

        public static string getValueMessage(this WSMessage[] array, string key)
        {
            // Returns "[]" when no message has the key.
            return KUtils.getValueMessage(array, key);
        }

        public static Sprite GetTextureFromFile(this string fileName)
        {
            return KUtils.GetTextureFromFile(fileName);
        }

        public static T Last<T>(this List<T> list)
        {
            // An empty list gives default(T) instead of throwing.
            return list.Count > 0 ? list[list.Count - 1] : default(T);
        }

        public static int GetInt(this string text)
        {
            // Non-numeric text throws FormatException.
            return int.Parse(text);
        }

        public static void SetActive(this MonoBehaviour target, bool active)
        {
            target.gameObject.SetActive(active);
        }

        // Using Generics.
        public static T GetObject<T>(this string text)
        {
            // JsonUtility fills only public or serializable fields and can't read a top-level
            // array. JsonHelper handles arrays.
            return JsonUtility.FromJson<T>(text);
        }

        public static void Under<T>(this List<T> list, int max)
        {
            if (list.Count <= 0)
            {
                return;
            }
            if (list.Count > max)
            {
                // Removes only the first element, one per call. A list two over max is still one
                // over afterwards, so calling it after each Add keeps the count at max or below.
                list.RemoveAt(0);
            }
        }


    }
}
