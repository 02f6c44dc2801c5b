/*
 * Runs the match clocks: a start-up countdown and then a per-turn timer that skips the turn when
 * it runs out. Init resets both clocks, pauses the turn timer and starts GameDelay, which calls
 * CarromManager.StartGame once the delay has passed. UpdateTurn then restarts and unpauses the
 * turn clock for each new turn. Update drains the start delay first; only after that, and only
 * while unpaused and before the game is completed, does it drain the turn time. Both clocks are
 * pushed to CarromUI, and sync code can overwrite the remaining turn time through
 * SetTurnTimerOnSync.
 */
using Photon.Pun;
using System.Collections;
using System;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
namespace Carrom
{
    public class CarromTimer : MonoBehaviourPunCallbacks
    {
        /// <summary>
        /// Starts paused, so the turn clock does not run until UpdateTurn unpauses it.
        /// </summary>
        [SerializeField] private bool
          PauseTimer = true;

        private float StartDelayWait = GameStartDelay;
        private const float GameStartDelay = 5f;
        private readonly float TurnTime = 30f;
        private float TurnTimeRemaining;

        /// <summary>
        /// Set in Awake; the last instance to wake wins, and other scripts reach the timer only
        /// through it.
        /// </summary>
        public static CarromTimer Instance;
        private void Awake()
        {
            Instance = this;
        }

        public float TimerDelay =>StartDelayWait;

        public DateTime GameStartTime { get; private set; }

        public float GetTurnTimeRemaining()
        {
            return TurnTimeRemaining;
        }
        public void Init()
        {
            StartDelayWait = GameStartDelay;
            Pause(true);
            TurnTimeRemaining = TurnTime;
            StartCoroutine(GameDelay());
            GameStartTime = System.DateTime.Now;
        }

        private void Update()
        {

            // While the start delay is still non-negative the method returns early, so the turn
            // clock cannot tick during the 5-second countdown.
            if (StartDelayWait >= 0)
            {
                StartDelayWait -= Time.deltaTime;
                CarromUI.Instance.UpdateGameStartDelay(StartDelayWait, GameStartDelay);
                return;
            }

            if (PauseTimer)
                return;

            if (CarromManager.Instance.GameState == CarromManager.E_GameState.GameCompleted)
                return;


            TurnTimeRemaining -= Time.deltaTime;
            CarromUI.Instance.UpdateTurnTimer(TurnTimeRemaining, TurnTime);

            // The turn is skipped at -1 rather than 0, which gives about one extra second:
            // starting from 30, it takes about 31 seconds of unpaused time to get here.
            if (TurnTimeRemaining <= -1 && !PauseTimer)
            {
                CarromUtility.Instance.ShowFaderMessage(CarromUtility.SkippedTurnMessage);
                CarromManager.Instance.OnTurnSkipped();
                if (CarromManager.Instance.CurrentPlayerTurn.Equals(CarromManager.Instance.LocalPlayerID))
                {
                    CarromManager.Instance.LocalPlayerStriker.GetComponent<Striker>().OnTurnSkipped();
                }
            }
            else if (TurnTimeRemaining <= -1 && PauseTimer)
            {
                CarromUtility.Instance.ShowFaderMessage(CarromUtility.WaitingForOtherPlayerMessage);
            }
        }

        IEnumerator GameDelay()
        {
            yield return new WaitForSeconds(GameStartDelay);
            CarromManager.Instance.StartGame();
            GameStartTime = DateTime.Now;
        }
        public void UpdateTurn()
        {
            TurnTimeRemaining = TurnTime;
            Pause(false);
        }

        public void GameCompleted()
        {
            Pause(true);
        }

        public void Pause(bool Pause)
        {
            PauseTimer = Pause;
        }
        public bool IsTimerPaused()
        {
            return PauseTimer;
        }

        public bool CheckGameCompleted()
        {
            return false;
        }

        public void SetTurnTimerOnSync(float SyncedTime)
        {
            TurnTimeRemaining = SyncedTime;
        }

        public void SyncTimer(int MinuteElapsed, int SecondsElapsed)
        {
        }

    }
}
