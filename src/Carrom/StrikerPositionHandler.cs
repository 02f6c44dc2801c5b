/*
 * Turns horizontal drags on a UI bar into the striker's x position on its baseline. The bar's
 * anchored x is clamped to ±235 and mapped linearly onto ±1.25 board units. That value is written
 * to the striker's local position at PlayerStrikerY, and the striker then re-checks puck overlaps.
 * Reset eases the bar back to the centre over LerpTime. Striker runs Fade to dim or restore the
 * bar through its CanvasGroup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Photon.Pun;

namespace Carrom
{
    public class StrikerPositionHandler : MonoBehaviour, IDragHandler
    {
        public GameObject PlayerStriker;
        public CanvasGroup canvasGroup;
        public RectTransform _rt;
        public Striker striker;
        /// <summary>
        /// Bar and board limits for the linear map; changing either pair shifts every mapped
        /// position.
        /// </summary>
        readonly float RectTransformMinX = -235;
        readonly float RectTransformMaxX = 235;
        readonly float StrikerMinX = -1.25f;
        readonly float StrikerMaxX = 1.25f;

        bool isMasterClient;

        public float PlayerStrikerY = -1.825f;
        readonly float LerpTime = 0.25f;

        void Start()
        {
            _rt = GetComponent<RectTransform>();
            Init();

            isMasterClient = PhotonNetwork.IsMasterClient;

            striker = PlayerStriker.GetComponent<Striker>();
        }
        void Init()
        {
            Reset();
        }

        public void Reset()
        {
            if (!_rt) print("NULL");

            // Eases from wherever the bar is back to the centre. This path does not move the
            // striker; Striker.Reset places the striker itself.
            StartCoroutine(LerpToPos(_rt.anchoredPosition, new Vector2(0f, 0f)));
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (CarromManager.Instance.GameState != CarromManager.E_GameState.PlayerTurn)
                return;

            // The striker is put into trigger mode so it can slide over pucks and register
            // overlaps instead of pushing them.
            if (PlayerStriker)
                PlayerStriker.GetComponent<Collider>().isTrigger = true;

            if (CarromManager.PlayingOnline)
            {
                float FinalPos = _rt.anchoredPosition.x;
                FinalPos += eventData.delta.x;
                FinalPos = Mathf.Clamp(FinalPos, RectTransformMinX, RectTransformMaxX);
                _rt.anchoredPosition = new Vector2(FinalPos, 0f);

                // Example: a bar x of 117.5 gives 2.5 × (117.5 + 235) / 470 − 1.25 = 0.625. Bar
                // values of −235, 0 and 235 give −1.25, 0 and 1.25.
                float StrikerPos = (StrikerMaxX - StrikerMinX) * (FinalPos - RectTransformMinX) / (RectTransformMaxX - RectTransformMinX) + StrikerMinX;

                // isMasterClient is read once in Start. The non-master client writes the negated
                // value, so the same bar movement moves its striker the opposite way along x.
                if (!isMasterClient)
                    PlayerStriker.transform.localPosition = new Vector3(-StrikerPos, PlayerStrikerY);
                else
                    PlayerStriker.transform.localPosition = new Vector3(StrikerPos, PlayerStrikerY);

                striker.CheckOverLappingPucks();
            }
            else
            {
                float FinalPos = _rt.anchoredPosition.x;
                FinalPos += eventData.delta.x;
                FinalPos = Mathf.Clamp(FinalPos, RectTransformMinX, RectTransformMaxX);
                _rt.anchoredPosition = new Vector2(FinalPos, 0f);

                float StrikerPos = (StrikerMaxX - StrikerMinX) * (FinalPos - RectTransformMinX) / (RectTransformMaxX - RectTransformMinX) + StrikerMinX;

                if (CarromManager.Instance.CurrentPlayerTurn == CarromManager.Instance.LocalPlayer.UserId)
                {
                    PlayerStriker.transform.localPosition = new Vector3(StrikerPos, PlayerStrikerY);
                }
                else
                {
                    PlayerStriker.transform.localPosition = new Vector3(StrikerPos, PlayerStrikerY);
                }

                striker.CheckOverLappingPucks();
            }
        }
        public IEnumerator Fade(float StartAlpha, float EndAlpha)
        {
            float eTime = 0f;

            // A fade whose target already equals the current alpha is skipped, so repeated calls
            // do not snap the bar back to StartAlpha.
            if (canvasGroup.alpha == EndAlpha) yield break;

            canvasGroup.alpha = StartAlpha;

            // Time is advanced before each sample and Lerp clamps past 1, so the bar reaches
            // EndAlpha within about LerpTime. The final line sets the exact end value.
            while (eTime <= LerpTime)
            {
                eTime += Time.deltaTime;
                float lerpAlpha = Mathf.Lerp(StartAlpha, EndAlpha, eTime / LerpTime);
                canvasGroup.alpha = lerpAlpha;
                yield return null;
            }
            canvasGroup.alpha = EndAlpha;
        }
        IEnumerator LerpToPos(Vector2 StartPos, Vector2 EndPos)
        {
            float eTime = 0f;
            while (eTime <= LerpTime)
            {
                eTime += Time.deltaTime;
                Vector2 Lerppos = Vector2.Lerp(StartPos, EndPos, eTime / LerpTime);

                _rt.anchoredPosition = Lerppos;
                yield return null;
            }
            _rt.anchoredPosition = EndPos;
        }
    }
}
