/*
 * Animates pocketed pucks as UI icons flying from the board to score areas. LerpPuck turns a world
 * position into an offset from the centre of PucksUIRectTransform, using the viewport of the
 * camera that Start takes from CarromManager. It then picks a free icon from the white or black
 * pool, or the single queen icon, and LerpCoin flies it to an end point chosen by game mode.
 * LerpPuckToCenter sends an icon toward the centre instead. An inactive icon counts as free: icons
 * are activated to move and deactivated on arrival.
 */
using System.Collections;
using UnityEngine;
namespace Carrom
{
    public class PucksLerp : MonoBehaviour
    {
        public static PucksLerp Instance;
        //--------------------------------
        public RectTransform PucksUIRectTransform;
        //----------------------
        [SerializeField]
        private RectTransform[] WhitePucks;
        [SerializeField]
        private RectTransform[] BlackPucks;
        [SerializeField]
        private RectTransform QueenPuck;
        //......................................
        [SerializeField]
        private Vector2 WhitePuckEndPos = Vector2.zero;
        [SerializeField]
        private Vector2 BlackPuckEndPos = Vector2.zero;
        [SerializeField]
        private Vector2 QueenLerpPos = Vector2.zero;
        //------------------------------------------------
        [SerializeField]
        private Vector2 LocalGameplayWhiteEndPos = Vector2.zero;
        [SerializeField]
        private Vector2 LocalGameplayBlackEndPos = Vector2.zero;

        [SerializeField]
        private float LerpTime;
        [SerializeField]
        private AnimationCurve LerpCurve = null;
        //---------------------------------
        [SerializeField]
        [Header("___SPAWNING VARIABLES___")]
        GameObject SpawnParent = null;
        [SerializeField]
        GameObject PrefabToSpawn = null;

        //------------------------------------------------
        void Awake()
        {
            Instance = this;
        }
        /// <summary>
        /// Set once in Start, so LerpPuck cannot run before Start.
        /// </summary>
        public Camera _Camera { get; private set; }
        void Start()
        {
            _Camera = CarromManager.Instance.CarromCamera;
        }
        public void LerpPuck(Vector3 StartPos, CarromUtility.E_Piece PuckType)
        {
            Vector2 viewportPosition = _Camera.WorldToViewportPoint(StartPos);
            // For example, viewport (0.75, 0.5) with a size of 800×600 gives (0.75·800−400,
            // 0.5·600−300) = (200, 0).
            Vector2 proportionalPosition = new Vector2(viewportPosition.x * PucksUIRectTransform.sizeDelta.x - PucksUIRectTransform.sizeDelta.x * 0.5f, viewportPosition.y * PucksUIRectTransform.sizeDelta.y - PucksUIRectTransform.sizeDelta.y * 0.5f);
            if(PuckType==CarromUtility.E_Piece.WhitePuck)
            {
                RectTransform Piece = GetFirstWhitePuck();
                Piece.anchoredPosition = proportionalPosition;
                // Activation marks this icon busy, so the next GetFirstWhitePuck call picks a
                // different one.
                Piece.gameObject.SetActive(true);
                Piece.anchoredPosition = proportionalPosition;
                Vector2 EndPosPiece = (CarromManager.SelectedGameMode == EGameType.PlayLocal) ? LocalGameplayWhiteEndPos : WhitePuckEndPos;
                // Every board-to-score flight starts at scale 1 and grows to 2.5.
                StartCoroutine(LerpCoin(Piece, proportionalPosition, EndPosPiece, 1f, 2.5f));
            }
            else if (PuckType == CarromUtility.E_Piece.BlackPuck)
            {
                RectTransform Piece = GetFirstBlackPuck();
                Piece.anchoredPosition = proportionalPosition;
                Piece.gameObject.SetActive(true);
                Piece.anchoredPosition = proportionalPosition;
                Vector2 EndPosPiece = (CarromManager.SelectedGameMode == EGameType.PlayLocal) ? LocalGameplayBlackEndPos : BlackPuckEndPos;
                StartCoroutine(LerpCoin(Piece, proportionalPosition, EndPosPiece, 1f, 2.5f));
            }
            else
            {
                RectTransform Piece = QueenPuck;
                Piece.anchoredPosition = proportionalPosition;
                Piece.gameObject.SetActive(true);
                Piece.anchoredPosition = proportionalPosition;
                // In local play the queen icon is hidden at once instead of flying.
                if (CarromManager.SelectedGameMode == EGameType.PlayLocal)
                {
                    Piece.gameObject.SetActive(false);
                }
                else
                {
                    StartCoroutine(LerpCoin(Piece, proportionalPosition, QueenLerpPos, 1f, 2.5f));
                }
            }
        }
        /// <summary>
        /// Any type other than black or queen uses a white icon. The icon flies from its current
        /// anchored position to zero while shrinking from 2.5 to 1.
        /// </summary>
        public void LerpPuckToCenter(CarromUtility.E_Piece PuckType)
        {
            RectTransform Piece = GetFirstWhitePuck();
            if (PuckType == CarromUtility.E_Piece.BlackPuck)
                Piece = GetFirstBlackPuck();
            else if (PuckType == CarromUtility.E_Piece.Queen)
                Piece = QueenPuck;
            //...........................................
            Piece.gameObject.SetActive(true);
            StartCoroutine(LerpCoin(Piece, Piece.anchoredPosition,Vector2.zero, 2.5f, 1f));
        }
        /// <summary>
        /// Returns the first inactive icon. When all are active, it falls back to the ninth icon,
        /// which is already in flight.
        /// </summary>
        RectTransform GetFirstWhitePuck()
        {
            foreach (RectTransform puck in WhitePucks)
            {
                if (!puck.gameObject.activeSelf)
                    return puck;
            }
            return WhitePucks[8];
        }
        RectTransform GetFirstBlackPuck()
        {
            foreach (RectTransform puck in BlackPucks)
            {
                if (!puck.gameObject.activeSelf)
                    return puck;
            }
            return BlackPucks[8];
        }
        //----------------------------------------------------------------
        IEnumerator LerpCoin(RectTransform _Target, Vector2 StartPos, Vector2 EndPos,float startScale=1,float EndScale=1)
        {
            // Position and scale move linearly with eTime / LerpTime. For example, with LerpTime
            // 1, at 0.5 seconds the icon is halfway and a 1-to-2.5 scale reads 1.75.
            float eTime = 0;
            while (eTime <= LerpTime)
            {
                _Target.anchoredPosition = Vector2.Lerp(StartPos, EndPos, eTime / LerpTime);
                Vector2 scale = Vector2.Lerp(new Vector2(startScale, startScale), new Vector2(EndScale, EndScale), eTime / LerpTime);
                _Target.localScale= scale;
                eTime += Time.deltaTime;
                yield return null;
            }
            // The position snaps to the exact end. Deactivating frees the slot for the pools; the
            // scale is left at its last frame's value.
            _Target.anchoredPosition = EndPos;
            _Target.gameObject.SetActive(false);
        }
    }
}
