//Dependencies
using System.Collections;
using UnityEngine;

namespace Carrom
{
    public class PuckHighlightLerp : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the most recently awakened instance wins.
        /// </summary>
        public static PuckHighlightLerp Instance;
        //--------------------------------
        private readonly float LerpTime = 2f;
        //------------------------------------
        [SerializeField]
        private Vector2 StartPos = Vector2.zero;
        [SerializeField]
        private Vector2 EndPos = Vector2.zero;
        //-------------------------------------

        public void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            // The glide starts on every enable and stops on disable.
            StartCoroutine(Lerp());
        }
        void OnDisable()
        {
            StopAllCoroutines();
        }
        //-----------------------------
        IEnumerator Lerp()
        {
            // Jumps to StartPos and glides linearly to EndPos over 2 seconds, both in local space.
            // It snaps to the end, waits 0.25 seconds and restarts as a new coroutine, so each
            // cycle lasts about 2.25 seconds.
            transform.localPosition = StartPos;
            //-----------------------------------
            float ETime = 0f;
           
            while(ETime<=LerpTime)
            {
                transform.localPosition = Vector2.Lerp(StartPos, EndPos, ETime / LerpTime);
                ETime += Time.deltaTime;
                yield return null;
            }
            //.........................
            transform.localPosition = EndPos;
            yield return new WaitForSeconds(0.25f);
            StartCoroutine(Lerp());
            yield return null;
        }
        /// <summary>
        /// Called when board is updated
        /// </summary>
        /// <param name="WhiteTurn"></param>
        public void OnTurnUpdated(bool WhiteTurn)
        {

        }
    }
}
