/*
 * Runs an IEnumerator as a coroutine on the given owner and keeps the last value it yielded in
 * Data, cast to T. A yielded value of any other type throws InvalidCastException. Task can be
 * yielded on to wait until the enumerator ends.
 */
using System.Collections;
using UnityEngine;

namespace Bramevex.Util
{
    public class DataCoroutine<T>
    {
        public T Data { get; private set; }
        public Coroutine Task { get; private set; }

        public DataCoroutine(MonoBehaviour owner_, System.Collections.IEnumerator ie)
        {
            this.ie = ie;
            Task = owner_.StartCoroutine(Run());
        }

        IEnumerator ie;

        private IEnumerator Run()
        {
            while (ie.MoveNext())
            {
                Data = (T)ie.Current;
                yield return Data;
            }
        }
    }
}
