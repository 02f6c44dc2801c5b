//Dependencies
using System.Collections;
using UnityEngine;

namespace Carrom
{
    public class HighlightRotator : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second around the Z axis; the default 0 leaves it still.
        /// </summary>
        public float RotationSpeed=0;
        //------------------------------------------------
        private readonly float LerpTime = 0.33f;
        private float ETime = 0;
        private float scale = 1;
        //----------------------
        public float minScale = 0.5f;
        public float maxScale = 0.75f;
        //------------------------
        void OnEnable()
        {
            // Each enable starts a fresh pulse. OnDisable stops all coroutines, so re-enabling
            // never runs two pulses at once.
            StartCoroutine(LerpScale());
        }
        void OnDisable()
        {
            StopAllCoroutines();
        }
        //-----------------------------
        void Update()
        {
            // Frame-rate independent: at 90 degrees per second and 60 fps, each frame adds 1.5
            // degrees.
            transform.localEulerAngles+=new Vector3(0, 0, RotationSpeed* Time.deltaTime);
        }
        IEnumerator LerpScale()
        {
            // The scale grows from minScale to maxScale over 0.33 seconds and then shrinks back.
            // Each half snaps to its exact end value. The routine then starts a new copy of
            // itself, so the pulse repeats until the object is disabled.
            scale = minScale;
            ETime = 0;
            transform.localScale = new Vector2(scale, scale);
            //......................................
            while (ETime <= LerpTime)
            {
                ETime += Time.deltaTime;
                scale = Mathf.Lerp(minScale, maxScale,ETime/LerpTime);
                transform.localScale = new Vector2(scale, scale);
                yield return null;
            }
            //----------------------------------------
            transform.localScale = new Vector2(maxScale, maxScale);
            ETime = 0;
            
            while (ETime <= LerpTime)
            {
                ETime += Time.deltaTime;
                scale = Mathf.Lerp(maxScale, minScale, ETime / LerpTime);
                transform.localScale = new Vector2(scale, scale);
                yield return null;
            }
            //-----------------------
            transform.localScale = new Vector2(minScale, minScale);
            StartCoroutine(LerpScale());
            //-----------------------
        }
    }

}
