/*
 * Hands out free placement spots from a fixed set of checker objects. FindValidPositions walks
 * Colliders in order and takes each spot that has no colliding pucks and has not been handed out
 * since the last OnTurnUpdate. It stops once the requested count is reached. SpotsGivenOut, built
 * in Start, parallels Colliders, so a spot is given out at most once per turn. The result can hold
 * fewer positions than requested.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Carrom
{
    public class ValidPositionFinder : MonoBehaviour
    {
        public static ValidPositionFinder Instance;
        //..........................
        public CollisionCheckers[] Colliders;
        /// <summary>
        /// One flag per entry in Colliders: 0 means free to hand out and 1 means already given this
        /// turn.
        /// </summary>
        List<int> SpotsGivenOut = new List<int>();
        //-------------------------------------------
        void Awake()
        {
            Instance = this;
        }
        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < Colliders.Length; i++)
            {
                SpotsGivenOut.Add(0);
            }
        }
        /// <summary>
        /// For example, if 2 spots are requested and spot 0 has a puck while spots 1 and 2 are
        /// empty, the result holds the world positions of spots 1 and 2, and both are flagged.
        /// </summary>
        public List<Vector2> FindValidPositions(int PucksCount)
        {
            List<Vector2> positions = new List<Vector2>();
            //...............................
            int Idx = 0;
            foreach (CollisionCheckers pos in Colliders)
            {
                if (pos.CollidingPucks.Count == 0 && SpotsGivenOut[Idx] == 0)
                {
                    positions.Add(pos.gameObject.transform.position);
                    PucksCount--;
                    SpotsGivenOut[Idx] = 1;
                }
                if (PucksCount <= 0)
                {
                    break;
                }
                Idx++;
            }
            return positions;
        }
        /// <summary>
        /// Called when board is updated
        /// </summary>
        public void OnTurnUpdate()
        {
            // Clears every flag, so all empty spots become available again.
            for (int i = 0; i < Colliders.Length; i++)
            {
                SpotsGivenOut[i] = 0;
            }
        }
    }

}
