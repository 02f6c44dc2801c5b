/*
 * Controls one carrom striker from placement through the end of its shot, both offline and over
 * Photon. While in trigger mode the striker records overlapping pucks, and its spot is valid only
 * when none touch it. During the player's turn, a press on the striker starts a drag. The drag
 * length sets the power ring and the drag direction sets the rotation. Releasing past a 0.25 dead
 * zone fires the striker along its local up axis. Once the striker slows to MinStrikerSpeed, pucks
 * are stopped, CarromManager is told the turn ended, and Reset returns the striker to its
 * baseline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Photon.Pun;
using Photon.Realtime;

namespace Carrom
{
    public class Striker : MonoBehaviourPunCallbacks, IPunOwnershipCallbacks
    {
        public Rigidbody _Rigidbody;
        public CapsuleCollider _Collider;
        public Material _Material;
        public GameObject PowerUI;
        public Transform PowerIndicator;
        public Transform DirectionIndicator;
        public GameObject TurnHighlights;
        public SpriteRenderer ValidPlacementIndicator;
        public Color ValidPlacement;
        public Color InvalidPlacement;
        /// <summary>
        /// Pucks currently overlapping the striker's trigger; a non-empty list makes the placement
        /// invalid.
        /// </summary>
        public List<GameObject> CollidingPucks;

        [Header("Position Handler")]
        public RectTransform BottomStriker;

        #region PRIVATE
        /// <summary>
        /// Force range used by GetStrikerPower. MinStrikerSpeed is the speed at or below which a
        /// moving striker counts as stopped.
        /// </summary>
        private readonly float MinStrikerPower = 100f;
        private readonly float MaxStrikerPower = 450f;
        public readonly float MinStrikerSpeed = 0.1f;
        #endregion

        #region REALTIME
        [Header("REALTIME")]
        public float DistanceDragged;
        public Vector3 Direction;
        public bool StrikerShot;
        public bool StrikerClicked;
        #endregion

        #region ACCESSORS
        public bool ValidPos { get { return IsValidPos; } }
        #endregion

        #region PRIVATE
        private bool IsValidPos = true;
        #endregion

        void Awake()
        {
            CollidingPucks = new List<GameObject>();
        }

        void Start()
        {
            _Rigidbody = GetComponent<Rigidbody>();
            _Collider = GetComponent<CapsuleCollider>();
            _Material = GetComponent<Renderer>().material;
            Init();
        }

        public void Init()
        {
            PowerUI.SetActive(false);
            CheckOverLappingPucks();
            Reset();
        }

        void Update()
        {
            if (StrikerShot)
            {
                // StrikerShot is set only 0.25 s after the force is applied, so this check does
                // not mistake the striker's starting rest for the end of the shot.
                // IE_StrikerCompleted clears the flag at once, so it starts once per shot.
                if (_Rigidbody.velocity.magnitude <= MinStrikerSpeed)
                {
                    StartCoroutine(IE_StrikerCompleted());
                }
            }
            
            if (CarromManager.Instance.GameState == CarromManager.E_GameState.PlayerTurn)
            {
                // Online, only an object tagged like the local player's striker can start a drag.
                // Offline, the remote striker's tag is accepted too, so either striker can be
                // aimed from this device.
                if (CarromManager.PlayingOnline)
                {
                    if (Input.GetKeyDown(KeyCode.Mouse0))
                    {
                        var TouchEvent = CastRay();
                        // A press that hits nothing leaves Update early for this frame, which also
                        // skips the overlap check at the end.
                        if (!TouchEvent.transform) return;
                        if (TouchEvent.transform.gameObject.CompareTag(CarromManager.Instance.LocalPlayerStriker.tag) && !StrikerClicked)
                            OnBeginDrag();
                        else
                            StrikerClicked = false;
                    }

                    if (Input.GetKeyUp(KeyCode.Mouse0))
                    {
                        if (StrikerClicked) OnEndDrag();
                        StrikerClicked = false;
                    }

                    if (StrikerClicked)
                    {
                        SetDraggedPosition(CarromManager.Instance.CarromCamera.ScreenToWorldPoint(Input.mousePosition));
                    }
                    else PowerUI.SetActive(false);
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.Mouse0))
                    {
                        var TouchEvent = CastRay();
                        if (!TouchEvent.transform) return;
                        if ((TouchEvent.transform.gameObject.CompareTag(CarromManager.Instance.LocalPlayerStriker.tag) ||
                            TouchEvent.transform.gameObject.CompareTag(CarromManager.Instance.RemotePlayerStriker.tag)) && !StrikerClicked)
                            OnBeginDrag();
                        else StrikerClicked = false;
                    }

                    if (Input.GetKeyUp(KeyCode.Mouse0))
                    {
                        if (StrikerClicked) OnEndDrag();
                        StrikerClicked = false;
                    }

                    if (StrikerClicked)
                    {
                        SetDraggedPosition(CarromManager.Instance.CarromCamera.ScreenToWorldPoint(Input.mousePosition));
                    }
                    else PowerUI.SetActive(false);
                }
            }

            // Placement is re-checked every frame while the turn highlights are visible, so the
            // indicator colour and the striker's alpha follow the trigger list.
            if (TurnHighlights.activeSelf)
            {
                CheckOverLappingPucks();
            }
        }

        private RaycastHit CastRay()
        {
            // The pointer is projected to world points on the near and far clip planes. A sphere
            // of radius 0.25 is then swept from the near point toward the far one. A missed cast
            // returns a default hit whose transform is null.
            Vector3 screenMousePosFar = new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            CarromManager.Instance.CarromCamera.farClipPlane);
            Vector3 screenMousePosNear = new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            CarromManager.Instance.CarromCamera.nearClipPlane);
            Vector3 worldMousePosFar = CarromManager.Instance.CarromCamera.ScreenToWorldPoint(screenMousePosFar);
            Vector3 worldMousePosNear = CarromManager.Instance.CarromCamera.ScreenToWorldPoint(screenMousePosNear);
            RaycastHit hit;
            Physics.SphereCast(worldMousePosNear, 0.25f, worldMousePosFar - worldMousePosNear, out hit);
            return hit;
        }

        public void OnBeginTurn()
        {
            TurnHighlights.SetActive(true);
            gameObject.SetActive(true);

            if (CarromManager.SelectedGameMode != EGameType.PlayLocal)
            {
                // In every mode except local play, the player 1 position handler fades from 0.25
                // to full opacity for the new turn.
                StartCoroutine(CarromManager.Instance.GetPlayer1StrikerHandler().Fade(0.25f, 1f));
            }
            
            CheckOverLappingPucks();
            // Trigger mode lets the striker overlap pucks while it is being placed, so overlaps
            // are recorded instead of pushing the pucks away.
            _Collider.isTrigger = true;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<Pucks>() != null)
            {
                if (!CollidingPucks.Contains(other.gameObject))
                {
                    CollidingPucks.Add(other.gameObject);
                }
            }
        }
        /// <summary>
        /// Stay re-adds pucks that were already inside when Reset cleared the list, because Enter
        /// does not fire again for them.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            if (other.GetComponent<Pucks>() != null)
            {
                if (!CollidingPucks.Contains(other.gameObject))
                {
                    CollidingPucks.Add(other.gameObject);
                }
            }
        }
        void OnTriggerExit(Collider other)
        {
            CollidingPucks.Remove(other.gameObject);
        }

        public void OnDrag(PointerEventData data)
        {
            if (!photonView.IsMine) return;
        }
        void SetDraggedPosition(Vector3 pos)
        {
            // Only x and y count, and the length is capped at 1. The ring scale therefore runs
            // from 0.05 to 1.05, and any length up to 0.25 is treated as no shot.
            DistanceDragged = Vector2.Distance(transform.position, pos);
            DistanceDragged = Mathf.Clamp(DistanceDragged, 0, 1f);
            #region CIRCLE
            PowerIndicator.transform.localScale = new Vector2(0.05f + DistanceDragged, 0.05f + DistanceDragged);
            if (DistanceDragged <= 0.25f)
            {
                PowerUI.SetActive(false);
            }
            else PowerUI.SetActive(true);
            #endregion

            //for Direction Indicator
            Direction = transform.position - pos;
            // Direction points from the pointer back to the striker, so pulling down aims up. For
            // example, a pointer straight below gives Direction (0, d) and atan2 gives 90°. The z
            // rotation is then 90 − 90 = 0, which leaves local up, the axis the shot force uses,
            // pointing world up.
            float aimAngle = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg;
            // Online, only the owner rotates its striker here. The distance and angle are also
            // sent to the other clients every frame, where RPC_ShowRemotePlayerDirection eases the
            // rotation.
            if (photonView.IsMine || !CarromManager.PlayingOnline)
            {
                transform.localEulerAngles = new Vector3(0, 0, aimAngle - 90f);
            }
            if (CarromManager.PlayingOnline)
            {
                photonView.RPC("RPC_ShowRemotePlayerDirection", RpcTarget.Others, DistanceDragged, aimAngle);
            }
        }

        /// <summary>
        /// Angle uses the same degree convention as aimAngle. This only aims; the shot happens
        /// in BotShootStriker.
        /// </summary>
        public void BotSetParameters(float distance, float angle)
        {
            // Sets the same distance, rotation and power ring as SetDraggedPosition would, but
            // from the given values, with no pointer input and nothing sent to other clients.
            DistanceDragged = distance;
            transform.localEulerAngles = new Vector3(0, 0, angle - 90f);
            #region CIRCLE
            PowerIndicator.transform.localScale = new Vector2(0.05f + DistanceDragged, 0.05f + DistanceDragged);
            if (DistanceDragged <= 0.25f)
            {
                PowerUI.SetActive(false);
            }
            else PowerUI.SetActive(true);
            #endregion
            StrikerClicked = true;
        }

        public void BotShootStriker()
        {
            StartCoroutine(ShootStriker());
        }

        public void OnBeginDrag()
        {
            // Overlaps are re-checked before the ownership and placement gates. A press on a
            // blocked spot therefore still refreshes the indicator and then does nothing.
            CheckOverLappingPucks();

            if (!photonView.IsMine) return;
            if (!IsValidPos) return;
            
            transform.rotation = Quaternion.identity;
            _Rigidbody.velocity = Vector3.zero;
            _Rigidbody.angularVelocity = Vector3.zero;

            PowerIndicator.gameObject.SetActive(true);
            StrikerClicked = true;
        }
        public void OnEndDrag()
        {
            if (!photonView.IsMine) return;
            if (!IsValidPos) return;

            StrikerClicked = true;
            PowerUI.SetActive(false);
            // The collider turns solid on release so the striker can hit pucks. A release inside
            // the 0.25 dead zone only ends the drag and leaves the striker solid in place.
            _Collider.isTrigger = false;

            if (DistanceDragged > 0.25f && IsValidPos) //true if striker is not being placed
            {
                StartCoroutine(ShootStriker());
            }
        }

        private IEnumerator ShootStriker()
        {
            // The force is applied 0.05 s after the collider turns solid. PlayerShot runs up to
            // its wait before the force is added, so the shot notice, highlight removal and timer
            // pause come first.
            _Collider.isTrigger = false;
            yield return new WaitForSeconds(0.05f);
            var Power = GetStrikerPower();
            StartCoroutine(PlayerShot());

            if (CarromManager.PlayingOnline)
            {
                // The other clients receive the power and apply it to their copy of the remote
                // striker in RPC_OtherPlayerShot.
                photonView.RPC("RPC_OtherPlayerShot", RpcTarget.Others, Power);
            }

            _Rigidbody.AddRelativeForce(new Vector3(0f, 1f, 0f) * Power);
            SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.StrikerStrike1);

            // Online and bot games fade the player 1 handler. Local play fades whichever handler
            // is active, checking player 1 first.
            if (CarromManager.PlayingOnline || CarromManager.SelectedGameMode == EGameType.PlayBots)
            {
                StartCoroutine(CarromManager.Instance.GetPlayer1StrikerHandler().Fade(1f, 0.25f));
            }
            else
            {
                if (CarromManager.Instance.GetPlayer1StrikerHandler().gameObject.activeInHierarchy)
                {
                    StartCoroutine(CarromManager.Instance.GetPlayer1StrikerHandler().Fade(1f, 0.25f));
                }
                else StartCoroutine(CarromManager.Instance.GetPlayer2StrikerHandler().Fade(1f, 0.25f));
            }

            CarromManager.Instance.SetGameState(CarromManager.E_GameState.WaitAfterTurn);
        }

        private float GetStrikerPower()
        {
            // Maps drag length linearly from 0.25..1 onto 100..450, about 466.7 per unit. A drag
            // of 0.25 gives 100, 0.625 gives 100 + 466.7 × 0.375 = 275, and 1 gives 450. The clamp
            // holds shorter drags at 100.
            return Mathf.Clamp(MinStrikerPower + ((MaxStrikerPower - MinStrikerPower) / (1f - 0.25f) * (DistanceDragged - 0.25f)), MinStrikerPower, MaxStrikerPower);
        }

        private IEnumerator PlayerShot()
        {
            // Online, the shot notice goes to every client, this one included; offline, the same
            // method is called directly.
            if (CarromManager.PlayingOnline)
            {
                photonView.RPC("RPC_PlayerShotStriker", RpcTarget.All);
            }
            else RPC_PlayerShotStriker();
            yield return new WaitForSeconds(0.25f);
            StrikerShot = true;
        }

        private IEnumerator IE_StrikerCompleted()
        {
            // Velocity is zeroed and the flag cleared before the one-second wait, so Update does
            // not start this coroutine again while it waits.
            _Rigidbody.velocity = Vector2.zero;
            StrikerShot = false;

            yield return new WaitForSeconds(1f);

            if (CarromManager.PlayingOnline)
            {
                photonView.RPC("RPC_OnStrikerCompleted", RpcTarget.All);
            }
            else RPC_OnStrikerCompleted();
        }

        public void Reset()
        {
            // Online, the master client's striker sits at −StrikerY and the other client's at
            // +StrikerY. Offline, the side depends on whether the current turn belongs to the
            // local player.
            if (CarromManager.PlayingOnline)
            {
                if (PhotonNetwork.IsMasterClient)
                    transform.localPosition = new Vector2(0, -CarromManager.Instance.StrikerY);
                else
                    transform.localPosition = new Vector2(0, CarromManager.Instance.StrikerY);

                CarromManager.Instance.GetPlayer1StrikerHandler().Reset();
            }
            else
            {
                if (CarromManager.Instance.CurrentPlayerTurn.Equals(CarromManager.Instance.LocalPlayerID))
                {
                    transform.localPosition = new Vector2(0, -CarromManager.Instance.StrikerY);
                }
                else
                {
                    transform.localPosition = new Vector2(0, CarromManager.Instance.StrikerY);
                }

                if (CarromManager.SelectedGameMode == EGameType.PlayLocal)
                {
                    if (CarromManager.Instance.GetPlayer1StrikerHandler().gameObject.activeInHierarchy)
                    {
                        CarromManager.Instance.GetPlayer1StrikerHandler().Reset();
                    }
                    else if (CarromManager.Instance.GetPlayer2StrikerHandler().gameObject.activeInHierarchy)
                    {
                        CarromManager.Instance.GetPlayer2StrikerHandler().Reset();
                    }
                }
                else
                {
                    CarromManager.Instance.GetPlayer1StrikerHandler().Reset();
                }
            }
            // Restores scale, pose, motion and an opaque white colour. The list is cleared and
            // re-checked so placement starts valid. Trigger mode then lets Stay refill the list
            // with any pucks still under the striker.
            transform.localScale = new Vector3(10, 10, -10);
            transform.rotation = Quaternion.identity;
            _Rigidbody.velocity = Vector3.zero;
            _Rigidbody.angularVelocity = Vector3.zero;
            _Material.color = Color.white;
            CollidingPucks.Clear();
            StrikerClicked = false;
            CheckOverLappingPucks();
            _Collider.isTrigger = true;
            TogglePowerUI(false);
        }


        public void TogglePowerUI(bool Toggle)
        {
            PowerUI.SetActive(Toggle);
        }
        public void OnTurnSkipped()
        {
            Reset();
            PowerUI.SetActive(false);
            DistanceDragged = 0f;
        }

        #region PHOTON RPC CALLS
        [PunRPC]
        void RPC_OtherPlayerShot(float Power)
        {
            // Runs on the receiving clients. It pushes the striker that CarromManager holds as
            // remote, using the sender's power along that striker's own local up axis.
            CarromManager.Instance.RemotePlayerStriker.GetComponent<Striker>()._Rigidbody.AddRelativeForce(new Vector3(0f, 1f, 0f) * Power);
        }

        [PunRPC]
        void RPC_ShowRemotePlayerDirection(float DistanceDragged, float angle)
        {
            PowerIndicator.transform.localScale = new Vector2(0.05f + DistanceDragged, 0.05f + DistanceDragged);
            if (DistanceDragged <= 0.25f)
            {
                TogglePowerUI(false);
            }
            else
            {
                TogglePowerUI(true);
            }

            // Each call turns the striker 15% of the way toward the sent aim, so the remote view
            // eases toward it over several updates.
            Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle - 90f));
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 0.15f);
        }

        [PunRPC]
        void RPC_PlayerShotStriker()
        {
            CarromManager.Instance.OnStrikerShot();

            foreach (var puck in CarromManager.Instance.PucksOnBoard)
                puck.StopHighlight();

            TurnHighlights.SetActive(false);
            TogglePowerUI(false);
            CarromTimer.Instance.Pause(true);
        }

        [PunRPC]
        void RPC_OnStrikerCompleted()
        {
            // Online, each client stops only the pucks whose PhotonView it owns; offline, every
            // puck is stopped. The manager is then told the turn is over, and Reset returns the
            // striker to its base position.
            foreach (var item in CarromManager.Instance.PucksOnBoard)
            {
                if(CarromManager.PlayingOnline)
                {
                    if (item.GetComponent<PhotonView>().IsMine)
                    {
                        item.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        item.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                    }
                }
                else
                {
                    item.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    item.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
            }

            CarromManager.Instance.OnTurnCompleted();
            _Collider.isTrigger = true;
            Reset();
        }
        #endregion

        #region PHOTON MODIFIERS
        public void OnOwnershipRequest(PhotonView targetView, Photon.Realtime.Player requestingPlayer)
        {
        }

        public void OnOwnershipTransfered(PhotonView targetView, Photon.Realtime.Player previousOwner)
        {
        }

        public void OnOwnershipTransferFailed(PhotonView targetView, Photon.Realtime.Player senderOfFailedRequest)
        {
            Debug.LogError("OwnerShip Transfer Failed");
        }
        #endregion

        void OnCollisionEnter(Collision collision)
        {
        }
        public void CheckOverLappingPucks()
        {
            // Any overlapping puck marks the spot invalid, showing InvalidPlacement and a
            // half-transparent striker. An empty list restores ValidPlacement and full opacity.
            if (CollidingPucks.Count != 0)
            {
                IsValidPos = false;
                ValidPlacementIndicator.color = InvalidPlacement;
                FadeStriker(0.5f);
            }
            else
            {
                IsValidPos = true;
                ValidPlacementIndicator.color = ValidPlacement;
                FadeStriker(1f);
            }
        }

        void FadeStriker(float value)
        {
            Color temp;
            // Until Start caches the material, the renderer's material is set to white with the
            // given alpha instead.
            if (_Material)
            {
                temp = _Material.color;
                temp.a = value;
                _Material.color = temp;
            }
            else
            {
                temp = Color.white;
                temp.a = value;
                GetComponent<Renderer>().material.color = temp;
            }
        }
    }
}
