/*
 * An Image that animates its material's blur. When enabled with useEffect set, it tweens the
 * shader's _Radius from 0 to BlurSize and _MultiplyColor from white toward a grey over time
 * seconds, one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Bramevex.UI
{ 
    public class UIBlur : Image
    {

        public bool useEffect;
        public float BlurSize = 0.5f;
        public float Opacity = 0.75f;
        public float time = 0.2f;


        protected override void OnEnable()
        {
            base.OnEnable();
            if (useEffect)
            {
                Blur(0,BlurSize, Opacity, time);
            }


        }

        public void Blur(float from, float to, float opacity, float time)
        {
            StartCoroutine(IEBlur(from, to, opacity, time));
        }

        IEnumerator IEBlur(float from, float to, float opacity, float time)
        {
            float elapsedTime = 0.0f;
            Color A = Color.white;
            // A grey with red, green and blue all set to opacity and alpha 1; 0.75 gives (0.75,
            // 0.75, 0.75, 1).
            Color B = new Color(opacity, opacity, opacity);
            // If time is zero or less, the loop is skipped and only the final values below are
            // applied.
            while (elapsedTime < time)
            {
                // When m_Material is null, only the timer runs and nothing is drawn differently.
                if (m_Material != null)
                {
                    m_Material.SetFloat("_Radius", Mathf.Lerp(from, to, elapsedTime/time));
                    m_Material.SetColor("_MultiplyColor", Color.Lerp(A, B, elapsedTime / time));
                }
                // Uses scaled frame time, so the tween follows Time.timeScale.
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();

            }
            // The loop's last step stays below 1, so the end values are set here exactly.
            if (m_Material != null)
            {
                m_Material.SetFloat("_Radius", to);
                m_Material.color = B;
            }
                
        }

    }


}
