/*
 * Shows a UI message by animating the alpha of the CanvasGroup on the same object, which Start
 * hides at alpha 0. FadeOut makes it fully visible, waits one second, then fades it to 0 over one
 * second. FadeIn sets it to 0, waits one second, then fades it to 1 over half a second. Each call
 * first stops any fade still running, so the latest call wins.
 */
using System.Collections;
using UnityEngine;

namespace Carrom
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CarromFaderMessage : MonoBehaviour
    {
        private CanvasGroup canvasGroup;

        void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        public void FadeOut()
        {
            StopAllCoroutines();
            canvasGroup.alpha = 1f;
            StartCoroutine(_FadeOut(1f));
        }
        public void FadeIn()
        {
            StopAllCoroutines();
            canvasGroup.alpha = 0f;
            StartCoroutine(_FadeIn(0.5f));
        }

        private IEnumerator _FadeOut(float FadeDuration)
        {
            // Both fades hold the starting alpha for this fixed second before animating, whatever
            // FadeDuration is.
            yield return new WaitForSeconds(1f);

            float time = 0;
            float Alpha = canvasGroup.alpha;
            while (time < FadeDuration)
            {
                canvasGroup.alpha = Mathf.Lerp(Alpha, 0f, time / FadeDuration);
                time += Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = 0f;
        }
        private IEnumerator _FadeIn(float FadeDuration)
        {
            yield return new WaitForSeconds(1f);

            float time = 0;
            float Alpha = canvasGroup.alpha;
            while (time < FadeDuration)
            {
                canvasGroup.alpha = Mathf.Lerp(Alpha, 1f, time / FadeDuration);
                time += Time.deltaTime;
                yield return null;
            }
            canvasGroup.alpha = 1f;
        }
    }
}
