/*
 * Keeps a live list of the non-striker pucks currently inside this trigger volume. It adds a puck
 * on enter without duplicates and removes it on exit.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Carrom
{
    public class CollisionCheckers : MonoBehaviour
    {
        public List<Collider> CollidingPucks;
        private void OnTriggerEnter(Collider other)
        {
            if (!CollidingPucks.Contains(other))
            {
                if (other.GetComponent<Pucks>())
                {
                    if (!other.GetComponent<Striker>())
                    {
                        CollidingPucks.Add(other);
                    }
                }
            }
        }
        private void OnTriggerExit(Collider other)
        {
            // Remove does nothing for a collider that was never added, such as a striker.
            CollidingPucks.Remove(other);
        }
    }
}
