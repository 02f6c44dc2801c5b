/*
 * Resynchronises an online match after the app regains focus. OnApplicationFocus starts SyncData,
 * which shows a loading screen, reads the scores and the finished flag from the Photon room
 * properties, asks CarromManager for puck data and asks the other client for its turn timer.
 * Replies arrive separately: SyncPuckData rebuilds the board lists and sets SyncedPucks, and the
 * SetTimer RPC overwrites the local turn clock. SyncData waits up to three seconds for
 * SyncedPucks, then animates the pocketed pucks and hides the loading screen.
 */
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Photon.Realtime;

namespace Carrom
{
    public class OnFocusedHandler : MonoBehaviourPunCallbacks
    {
        public static OnFocusedHandler Instance;
        private bool ApplicationFocused;

        private DateTime RequestTime = DateTime.Now;
        private readonly float DataWaitTime = 3f;
        private void Awake()
        {
            Instance = this;
        }

        private bool SyncedPucks = false;



        private void OnApplicationFocus(bool focus)
        {
            if (!CarromManager.PlayingOnline)
                return;


            // Only regaining focus after losing it triggers a sync; repeated focus events while
            // already focused do nothing.
            if (focus && !ApplicationFocused)
            {

                if (PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.PlayerCount == 1)
                    return;

                if (CarromManager.Instance.GameState == CarromManager.E_GameState.GameCompleted)
                    return;

                StartCoroutine(SyncData());
            }

            ApplicationFocused = focus;
        }

        IEnumerator SyncData()
        {
            RequestTime = System.DateTime.Now;
            SyncedPucks = false;
            if (PhotonNetwork.CurrentRoom == null)
            {
                CarromManager.Instance.HandlePlayerNotConnectedToServers();
                yield break;
            }

            CarromUI.Instance.EnableLoadingScreen();

            Hashtable RoomProperties = PhotonNetwork.CurrentRoom.CustomProperties;

            // The flag is compared as text, so it must be stored as a bool or as the string
            // "True". When it is set, the remote player is declared the winner and the sync stops
            // here.
            if (RoomProperties[CarromUtility.GAME_FINISHED].ToString().Equals("True"))
            {
                CarromManager.Instance.WinnerPlayerID = CarromManager.Instance.RemotePlayerID;
                CarromManager.Instance.SetGameState(CarromManager.E_GameState.GameCompleted);
                CarromUI.Instance.DisableLoadingScreen();
                yield break;
            }

            if (!PhotonNetwork.IsConnected || (PhotonNetwork.CurrentRoom == null && PhotonNetwork.CurrentRoom.Players == null))
            {
                CarromManager.Instance.HandlePlayerNotConnectedToServers();
                yield break;
            }

            string CurrentPlayerTurn = RoomProperties[CarromUtility.CURRENT_PLAYER_TURN].ToString();
            CarromManager.Instance.RequestPuckData();


            // These are direct casts: the scores must be stored as int, or an InvalidCastException
            // is thrown inside the coroutine.
            int WhiteScore = (int)RoomProperties[CarromUtility.WHITE_SCORE];
            int BlackScore = (int)RoomProperties[CarromUtility.BLACK_SCORE];

            // White and black scores are mapped to local and remote according to the local
            // player's puck colour.
            if (CarromManager.Instance.LocalPlayerPuckType == CarromUtility.E_Piece.WhitePuck)
            {
                CarromUI.Instance.SetLocalPlayerScore(WhiteScore);
                CarromUI.Instance.SetRemotePlayerScore(BlackScore);
            }
            else
            {
                CarromUI.Instance.SetLocalPlayerScore(BlackScore);
                CarromUI.Instance.SetRemotePlayerScore(WhiteScore);
            }
            CarromUI.Instance.OnRoomPropertiesUpdate(RoomProperties);
            // Asks the other client for its remaining turn time; it answers through the SetTimer
            // RPC below.
            photonView.RPC("RequestTurnTimerData", RpcTarget.Others);
            var LocalTime = DateTime.Now;
            int LocalHours = LocalTime.Hour;
            int LocalMinutes = LocalTime.Minute;
            int LocalSeconds = LocalTime.Second;

            var StartTime = CarromTimer.Instance.GameStartTime;
            int StartHours = StartTime.Hour;
            int StartMinutes = StartTime.Minute;
            int StartSeconds = StartTime.Second;

            ComputeTimeDifference(LocalHours, LocalMinutes, LocalSeconds, StartHours, StartMinutes, StartSeconds);
            float ElapsedTime = 0f;
            // Waits frame by frame until SyncPuckData has run or DataWaitTime seconds have passed,
            // whichever comes first, so a missing reply cannot hold the loading screen forever.
            while (!SyncedPucks && ElapsedTime <= DataWaitTime)
            {
                ElapsedTime += Time.deltaTime;
                yield return null;
            }

            CarromManager.Instance.RPC_LerpPocketedPucks();
            CarromUI.Instance.DisableLoadingScreen();
            ApplicationFocused = false;
            yield return null;
        }

        /// <summary>
        /// Each argument is a colon-separated list of puck indexes, such as "0:3:7". An empty
        /// string gives an empty list, and tokens that fail to parse are skipped.
        /// </summary>
        public void SyncPuckData(string Board, string Finished, string Pocketed)
        {
            List<int> BoardIndex = new List<int>();
            List<int> FinishedIndex = new List<int>();
            List<int> PocketedIndex = new List<int>();

            if (Board != "")
            {
                foreach (string s in Board.Split(':'))
                {
                    try
                    {
                        BoardIndex.Add(Int32.Parse(s));
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            if (Finished != "")
            {
                foreach (string s in Finished.Split(':'))
                {
                    try
                    {
                        FinishedIndex.Add(Int32.Parse(s));
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            if (Pocketed != "")
            {
                foreach (string s in Pocketed.Split(':'))
                {
                    try
                    {
                        PocketedIndex.Add(Int32.Parse(s));
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // The three manager lists are rebuilt from scratch. A puck whose Index appears in none
            // of the lists is left untouched and ends up in none of them.
            CarromManager.Instance.PucksOnBoard.Clear();
            CarromManager.Instance.FinishedPucks.Clear();
            CarromManager.Instance.PucksPocketedThisTurn.Clear();

            for (int i = 0; i < CarromManager.Instance.PucksParent.transform.childCount; i++)
            {
                Pucks _Pucks = CarromManager.Instance.PucksParent.transform.GetChild(i).GetComponent<Pucks>();

                // If an index appears in more than one list, board wins over finished and finished
                // wins over pocketed. Every child of PucksParent is expected to carry a Pucks
                // component.
                if (BoardIndex.Contains(_Pucks.Index))
                {
                    CarromManager.Instance.PucksOnBoard.Add(_Pucks);
                    _Pucks.OnNewTurn();
                }
                else if (FinishedIndex.Contains(_Pucks.Index))
                {
                    CarromManager.Instance.FinishedPucks.Add(_Pucks);
                    _Pucks.gameObject.SetActive(false);
                }
                else if (PocketedIndex.Contains(_Pucks.Index))
                {
                    CarromManager.Instance.PucksPocketedThisTurn.Add(_Pucks);
                    _Pucks.gameObject.SetActive(false);
                }
            }

            SyncedPucks = true;
        }

        /// <summary>
        /// Borrows like subtraction by hand. Example: start 10:58:50, now 11:02:10. Since 50 &gt;
        /// 10, a minute is borrowed (1:70), giving 70 - 50 = 20 seconds. Since 58 &gt; 1, 60 is
        /// added, giving 61 - 58 = 3 minutes. The result is 3 minutes 20 seconds. Hours are not
        /// used, so the result wraps every hour.
        /// </summary>
        void ComputeTimeDifference(int CurrentHours, int CurrentMinutes, int CurrentSeconds, int StartHours, int StartMinutes, int StartSeconds)
        {

            if (StartSeconds > CurrentSeconds)
            {
                CurrentMinutes--;
                CurrentSeconds += 60;
            }
            int DeductSeconds = CurrentSeconds - StartSeconds;

            if (StartMinutes > CurrentMinutes)
            {
                CurrentMinutes += 60;
            }
            int DeductMinutes = CurrentMinutes - StartMinutes;

            CarromTimer.Instance.SyncTimer(DeductMinutes, DeductSeconds);
        }

        [PunRPC]
        private void RequestTurnTimerData()
        {
            photonView.RPC("SetTimer", RpcTarget.Others, CarromTimer.Instance.GetTurnTimeRemaining());
        }
        [PunRPC]
        private void SetTimer(float TurnTimeRemaining)
        {
            // Half a second is taken off, so a remote value of 12.0 becomes 11.5 locally.
            CarromTimer.Instance.SetTurnTimerOnSync(TurnTimeRemaining - 0.5f);
        }
    }
}
