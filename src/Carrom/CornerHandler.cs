using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Carrom
{
    /// <summary>
    /// Sits on a corner pocket's trigger and reports each piece that drops in, once, with the
    /// pocket's index (0 to 3, as RPC_OnPuckPocketed places them).
    /// </summary>
    public class CornerHandler : MonoBehaviour
    {
        public int CornerIndex;

        private readonly List<GameObject> PocketedPieces = new List<GameObject>();

        /// <summary>
        /// The corners are switched off and on with every turn, which forgets the pieces reported.
        /// </summary>
        private void OnDisable()
        {
            PocketedPieces.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.GetComponent<Pucks>() || PocketedPieces.Contains(other.gameObject))
                return;

            // Online every client plays the shot out; only the owner of the piece reports it.
            PhotonView view = other.GetComponent<PhotonView>();
            if (view && !view.IsMine)
                return;

            PocketedPieces.Add(other.gameObject);
            CarromManager.Instance.CornerHandler_Pocketed(other.gameObject, CornerIndex);
        }
    }
}
