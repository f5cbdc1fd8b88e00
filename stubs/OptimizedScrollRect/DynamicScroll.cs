// Stand-in for the OptimizedScrollRect asset: a scroll rect whose rows are created from a prefab and
// filled through DynamicScrollObject.updateScrollObject. No pooling: one row per item.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OptimizedScrollRect
{
    public class DynamicScrollRect : ScrollRect { }

    public class DynamicScrollObject<T> : MonoBehaviour
    {
        public virtual string objectName { get { return name; } }
        public float currentHeight { get; set; }
        public float currentWidth { get; set; }

        public virtual void updateScrollObject(T item, int index) { }
    }

    public class DynamicScroll<TData, TObject> where TObject : DynamicScrollObject<TData>
    {
        public float spacing;
        readonly List<TObject> objects = new List<TObject>();

        /// <summary>Destroys the rows made so far.</summary>
        public void ResetPoolObject()
        {
            foreach (var o in objects)
                if (o != null)
                    Object.Destroy(o.gameObject);
            objects.Clear();
        }

        /// <summary>One active copy of objReference under the content per item from startIndex.</summary>
        public void InitiateV2(DynamicScrollRect scrollRect, IList<TData> infoList, int startIndex, GameObject objReference)
        {
            for (int i = startIndex; i < infoList.Count; i++)
            {
                GameObject row = Object.Instantiate(objReference, scrollRect.content);
                row.SetActive(true);
                TObject o = row.GetComponent<TObject>();
                o.updateScrollObject(infoList[i], i);
                objects.Add(o);
            }
        }
    }
}
