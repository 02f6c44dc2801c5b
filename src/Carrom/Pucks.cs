/*
 * Drives one board piece (a puck, the queen or the striker) on top of the physics engine. Update
 * clamps its local position inside the board every frame, with a slightly tighter limit for the
 * striker. Photon serialization sends position and velocity from the owning client, and
 * FixedUpdate eases remote copies toward those values while the turn timer is paused. Pocketing
 * plays a fade-and-shrink animation; OnNewTurn and ResetPuckToCenter restore full opacity and
 * size. Collision and trigger callbacks play hit sounds whose volume scales with speed.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
namespace Carrom
{
    public class Pucks : MonoBehaviour, IPunObservable
    {
        [Header("____REFERENCES____")]
        [SerializeField] private Material _Material;
        [SerializeField] private GameObject Highlight;
        [SerializeField] private Rigidbody _Rigidbody;
        [SerializeField] private GameObject TargetSprite;
        public CarromUtility.E_Piece PuckType;
        public float LerpTime = .5f;
        

        private PhotonView pView;

        public bool FadeOut { get; private set; }

        /// <summary>
        /// Limits are in the parent's local units; the striker's ±2.29 keeps it slightly further in
        /// than the ±2.34 used for other pieces.
        /// </summary>
        private readonly float Y_Clamp = 2.34f;
        private readonly float X_Clamp = 2.34f;
        private readonly float Striker_Clamp = 2.29f;
        private readonly float FadeTime = 0.5f;
        private Vector3 networkPosition;
        private Vector3 networkVelocity;


        /// <summary>
        /// Identifies the piece in the colon-separated lists that OnFocusedHandler.SyncPuckData
        /// receives; the default -1 only matches if a list contains -1.
        /// </summary>
        public int Index = -1;
        private void Start()
        {
            _Rigidbody = GetComponent<Rigidbody>();
            _Material = GetComponent<Renderer>().material;

            pView = GetComponent<PhotonView>();
            FadeOut = false;

            // Seeding the network targets with the current state keeps FixedUpdate from pulling a
            // remote piece toward the origin before the first update arrives.
            networkPosition = this.transform.position;
            networkVelocity = _Rigidbody.velocity;
        }

        private void Update()
        {

            if (this.PuckType == CarromUtility.E_Piece.Striker)
            {
                if (this.transform.localPosition.x > Striker_Clamp)
                {
                    // Assigning a Vector2 to localPosition sets z to 0, so every clamp also
                    // flattens the piece onto the parent's plane.
                    this.transform.localPosition = new Vector2(Striker_Clamp, this.transform.localPosition.y);
                }
                else if (this.transform.localPosition.x < -Striker_Clamp)
                {
                    this.transform.localPosition = new Vector2(-Striker_Clamp, this.transform.localPosition.y);
                }

                if (this.transform.localPosition.y > Striker_Clamp)
                {
                    this.transform.localPosition = new Vector2(this.transform.localPosition.x, Striker_Clamp);
                }
                else if (this.transform.localPosition.y < -Striker_Clamp)
                {
                    this.transform.localPosition = new Vector2(this.transform.localPosition.x, -Striker_Clamp);
                }

                return;
            }


            // Each axis is clamped on its own, so a piece past a corner is pulled back to that
            // corner: local (2.5, -2.6) becomes (2.34, -2.34).
            if (this.transform.localPosition.x > X_Clamp)
            {
                this.transform.localPosition = new Vector2(X_Clamp, this.transform.localPosition.y);
            }
            else if (this.transform.localPosition.x < -X_Clamp)
            {
                this.transform.localPosition = new Vector2(-X_Clamp, this.transform.localPosition.y);
            }

            if (this.transform.localPosition.y > Y_Clamp)
            {
                this.transform.localPosition = new Vector2(this.transform.localPosition.x, Y_Clamp);
            }
            else if (this.transform.localPosition.y < -Y_Clamp)
            {
                this.transform.localPosition = new Vector2(this.transform.localPosition.x, -Y_Clamp);
            }


        }

        public void FixedUpdate()
        {

            // Only pieces owned by another client are corrected, and only while the turn timer is
            // paused. Each physics step closes 5% of the gap, so a 1-unit error becomes 0.95 after
            // one step.
            if (!pView.IsMine && CarromTimer.Instance.IsTimerPaused())
            {
                this.transform.position = Vector3.Lerp(this.transform.position, networkPosition, 0.05f);
                _Rigidbody.velocity = Vector3.Lerp(_Rigidbody.velocity, networkVelocity, 0.05f);
            }
        }
        public void ShowHighlight()
        {
            Highlight.SetActive(true);
        }

        public void StopHighlight()
        {
            Highlight.SetActive(false);
        }

        /// <summary>
        /// The striker shrinks toward 8, the other pieces toward 7.5.
        /// </summary>
        public void OnPocketed()
        {

            if (this.PuckType == CarromUtility.E_Piece.Striker)
            {
                StartCoroutine(StrikerLerp());
            }
            else
            {
                StartCoroutine(FadeOutPuck());
            }

        }

        public void ResetPuckToCenter()
        {
            Color Temp = _Material.color;
            Temp.a = 1;
            _Material.color = Temp;
            if (this.PuckType == CarromUtility.E_Piece.Striker)
            {
                // The striker keeps a negative z scale. OnNewTurn uses the same values, so both
                // places must change together.
                this.transform.localScale = new Vector3(10, 10, -10);
            }
            else
            {
                this.transform.localScale = new Vector3(9, 9, 9);
            }
            // Only this reset makes the collider solid again; OnNewTurn leaves the trigger setting
            // as it is.
            GetComponent<Collider>().isTrigger = false;
        }

        public void OnNewTurn()
        {
            this.gameObject.SetActive(true);
            if (this.PuckType == CarromUtility.E_Piece.Striker)
            {
                this.transform.localScale = new Vector3(10, 10, -10);
            }
            else
            {
                this.transform.localScale = new Vector3(9, 9, 9);
            }
            Color Temp = _Material.color;
            Temp.a = 1;
            _Material.color = Temp;
        }

        void OnCollisionEnter(Collision collision)
        {
            float Velocity = _Rigidbody.velocity.magnitude;

            // Contacts slower than 0.2 make no sound. Volume is speed / 15 against pieces and
            // speed / 5 against a BoardEdge, so at speed 3 a piece hit plays at 0.2 and an edge
            // hit at 0.6.
            if (Velocity < 0.2f)
            {
                return;
            }

            if (collision.gameObject.GetComponent<Pucks>())
            {
                if (collision.gameObject.GetComponent<Striker>())
                {

                    SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.StrikerStrike2, Velocity / 15f, 1);
                }
                else
                {
                    PlayRandomPucksSound(Velocity / 15f);
                }
            }
            else if (collision.gameObject.tag.Equals("BoardEdge"))
            {
                SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.PuckStrike1, Velocity / 5f, 1);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Any exception raised while picking a sound is swallowed here.
            try
            {
                float Velocity = _Rigidbody.velocity.magnitude;

                if (Velocity < 0.2f)
                {
                    return;
                }

                // Only the striker plays trigger sounds; for other pieces the method ends after
                // the speed check.
                if (GetComponent<Striker>())
                {
                    if (other.gameObject.tag.Equals("BoardEdge"))
                    {
                        SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.PuckStrike1, Velocity / 5f, 1);
                    }
                    else if (other.GetComponent<Pucks>())
                    {
                        PlayRandomPucksSound(Velocity / 15f);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
        void PlayRandomPucksSound(float _Volume)
        {
            // Random.Range with int arguments excludes the upper bound, so each of the two sounds
            // has even odds.
            if (Random.Range(0, 2) == 0)
            {
                SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.PuckStrike1, _Volume, 1);
            }
            else
            {
                SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.PuckStrike2, _Volume, 1);
            }
        }
        IEnumerator FadeOutPuck()
        {
            float eTime = 0;
            Color _Color = _Material.color;
            float StartAlpha = _Color.a;
            float StartScale = this.transform.localScale.x;

            // Mathf.Lerp clamps t to 0..1. With FadeTime 0.5 and a start alpha of 1, alpha is 0.6
            // at 0.25 s. The scale uses LerpTime instead, so the two curves only finish together
            // when LerpTime equals FadeTime.
            while (eTime <= FadeTime)
            {
                // ____Fade Puck____ //
                eTime += Time.deltaTime;
                _Color.a = Mathf.Lerp(StartAlpha, 0.2f, eTime / FadeTime);
                _Material.color = _Color;

                // ____Decrease Size____ //
                float CurrentScale = Mathf.Lerp(StartScale, 7.5f, eTime / LerpTime);
                this.transform.localScale = new Vector3(CurrentScale, CurrentScale, this.transform.localScale.z);
                yield return null;
            }

            // After the loop the scale snaps to 7, below the 7.5 target of the lerp, and alpha
            // settles at 0.2.
            this.transform.localScale = new Vector3(7, 7, this.transform.localScale.z);
            _Color.a = 0.2f;
            _Material.color = _Color;
        }

        IEnumerator StrikerLerp()
        {
            float eTime = 0;
            Color _Color = _Material.color;
            float StartAlpha = _Color.a;
            float StartScale = this.transform.localScale.x;

            while (eTime <= FadeTime)
            {
                // ____Fade Puck____ //
                eTime += Time.deltaTime;
                _Color.a = Mathf.Lerp(StartAlpha, 0.2f, eTime / FadeTime);
                _Material.color = _Color;

                // ____Decrease Size____ //

                float CurrentScale = Mathf.Lerp(StartScale, 8, eTime / LerpTime);
                this.transform.localScale = new Vector3(CurrentScale, CurrentScale, this.transform.localScale.z);
                yield return null;
            }
            this.transform.localScale = new Vector3(7, 7, this.transform.localScale.z);
            _Color.a = 0.2f;
            // The striker's final alpha is written only after another half-second wait, while its
            // scale snaps to 7 at once.
            yield return new WaitForSeconds(0.5f);
            _Material.color = _Color;
        }


        public void OnPlacedBounty()
        {
            TargetSprite.SetActive(true);
        }

        public void OnClearedBounty()
        {
            TargetSprite.SetActive(false);
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.IsWriting)
            {
                // The order must match the read side: position first, then velocity.
                stream.SendNext(this.transform.position);
                stream.SendNext(_Rigidbody.velocity);
            }
            else
            {
                networkPosition = (Vector3)stream.ReceiveNext();
                networkVelocity = (Vector3)stream.ReceiveNext();
            }
        }
    }

}
