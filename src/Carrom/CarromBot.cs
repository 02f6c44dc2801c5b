/*
 * Plays one computer turn: a coroutine resets the striker to the centre of its baseline, samples
 * which baseline x positions are free, gathers the bot's own pieces, and picks a target piece with
 * the pocket it should go into. The line from that piece through its pocket is extended to y =
 * 1.65 to predict a striker x, which is snapped to a free sampled x. The striker then glides there
 * and, after a pause, is aimed just behind the target and fired with power scaled to distance.
 * Intermediate results live in static fields (validPoints, QueenPuck, puckToHit), so each step
 * relies on the earlier ones having run first in the same turn. Coroutines run on a helper
 * component because the class itself is static.
 */
using static Carrom.CarromUtility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Carrom
{
    public static class CarromBot
    {
        public class CarromBotHelper : MonoBehaviour { }

        /// <summary>
        /// Created once on first use by Init and reused for later turns; all of the bot's
        /// coroutines run on it.
        /// </summary>
        public static CarromBotHelper carromBotHelper;
        static Pucks QueenPuck;
        static Pucks puckToHit;

        /// <summary>
        /// Power range for a shot; GetPowerToHit maps distances between minDistance and maxDistance
        /// linearly onto it.
        /// </summary>
        static readonly float minStrikerPower = .65f;
        static readonly float maxStrikerPower = 1f;

        static readonly float minDistance = 0.1f;
        static readonly float maxDistance = 2.5f;
        /// <summary>
        /// Half-width of the baseline that GetValidPoints samples and that GetNearValidX clamps
        /// predictions into.
        /// </summary>
        public static float xClamp = 1.25f;


        /// <summary>
        /// Free striker x positions in descending order, from xClamp down to -xClamp; refilled each
        /// turn by GetValidPoints.
        /// </summary>
        static readonly List<float> validPoints = new List<float>();
        static readonly float StrikerLerpTime = .25f;
        /// <summary>
        /// Local y splitting the board into forward (at or below) and backward (above) halves;
        /// GetClosestCorner uses it to choose a pair of corners.
        /// </summary>
        static readonly float borderY = 1.3f;


        static void Init()
        {
            if (carromBotHelper == null)
                carromBotHelper = new GameObject("Carrom Bot").AddComponent<CarromBotHelper>();
        }

        public static void OnBotTurn(E_Piece puckType, Striker striker)
        {
            Init();
            carromBotHelper.StartCoroutine(IE_SetValidStrikerPos(striker, puckType));
        }

        /// <summary>
        /// Collects the bot's pieces at or below borderY, and records the queen in QueenPuck for
        /// GetPuckToHit.
        /// </summary>
        static void GetForwardPucksToHit(E_Piece puckType, out List<Pucks> valid)
        {
            valid = new List<Pucks>();

            foreach (Pucks puck in CarromManager.Instance.PucksOnBoard)
            {
                if (puck.PuckType == puckType && puck.transform.localPosition.y <= borderY)
                {
                    valid.Add(puck);
                }
                else if (puck.PuckType == E_Piece.Queen)
                {
                    QueenPuck = puck;
                }
            }
        }

        /// <summary>
        /// Same scan for pieces above borderY, so the two scans together cover each of the bot's
        /// pieces once.
        /// </summary>
        static void GetBackWardsPuckToHit(E_Piece puckType, out List<Pucks> valid)
        {
            valid = new List<Pucks>();

            foreach (Pucks puck in CarromManager.Instance.PucksOnBoard)
            {
                if (puck.PuckType == puckType && puck.transform.localPosition.y > borderY)
                {
                    valid.Add(puck);
                }
                else if (puck.PuckType == E_Piece.Queen)
                {
                    QueenPuck = puck;
                }
            }
        }

        /// <summary>
        /// Rules in order: with exactly one own piece left and the queen on the board, the queen is
        /// the target; otherwise the first piece whose path to its nearest corner is clear, forward
        /// pieces first; otherwise a random piece. The float is where that piece's pocket line
        /// crosses y = 1.65.
        /// </summary>
        static (Pucks, float) GetPuckToHit(List<Pucks> validPucks, List<float> validPoints, Pucks queen)
        {
            if (validPucks.Count == 1 && queen != null)
            {
                Transform targetCorner = GetClosestCorner(queen);

                float x = GetXIntersection(queen.transform, targetCorner);
                return (queen, x);
            }

            foreach (Pucks puck in validPucks)
            {
                Transform targetCorner = GetClosestCorner(puck);

                if (HitsAnyPucks(puck, targetCorner) == false)
                {
                    float x = GetXIntersection(puck.transform, targetCorner);
                    return (puck, x);
                }
            }

            Pucks randomPuck = validPucks[Random.Range(0, validPucks.Count)];
            return (randomPuck, GetXIntersection(randomPuck.transform, GetClosestCorner(randomPuck).transform));
        }

        #region GETTERS
        /// <summary>
        /// Extends the line through piece and corner to y = 1.65. Example: piece (0.5, 0.5), corner
        /// (1.5, -0.5) gives m = 1 / -1 = -1, so x = (1.65 - 0.5) / -1 + 0.5 = -0.65. When both
        /// share an x, m is infinite and the result is the piece's own x.
        /// </summary>
        static float GetXIntersection(Transform puck, Transform corner)
        {
            float m = (puck.localPosition.y - corner.localPosition.y) / (puck.localPosition.x - corner.localPosition.x);
            return (1.65f - puck.localPosition.y) / m + puck.localPosition.x;
        }

        /// <summary>
        /// True marks the piece as blocked, so GetPuckToHit moves on to the next candidate.
        /// </summary>
        static bool HitsAnyPucks(Pucks puck, Transform corner)
        {
            RaycastHit hit, hit2;

            Vector3 pos1 = puck.transform.position;
            Vector3 pos2 = corner.transform.position;

            // Casts a box both toward the corner and away from it along the same line. A piece hit
            // by either cast counts as blocked; the striker, walls and pockets do not.
            Physics.BoxCast(pos1, Vector3.one * .2f, -(pos1 - pos2).normalized * 10, out hit);
            Physics.BoxCast(pos1, Vector3.one * .2f, (pos1 - pos2).normalized * 10, out hit2);
            if ((hit.transform != null && hit.transform.GetComponent<Pucks>() != null && hit.transform.GetComponent<Striker>() == null) ||
                (hit2.transform != null && hit2.transform.GetComponent<Pucks>() != null && hit2.transform.GetComponent<Striker>() == null))
                return true;
            return false;
        }

        /// <summary>
        /// Box-casts from the striker toward the target and returns the first contact point, or
        /// Vector3.zero when nothing is hit.
        /// </summary>
        static Vector3 GetHitPoint(GameObject striker, GameObject targetPuck, float angle)
        {
            RaycastHit hit;
            Vector3 point = Vector3.zero;

            if (Physics.BoxCast(striker.transform.position, Vector3.one * .1f, -(striker.transform.position - targetPuck.transform.position), out hit))
            {
                point = hit.point;
                return point;
            }
            return point;
        }
        #endregion

        #region COROUTINES
        /// <summary>
        /// Timeline: reset and 0.25 s pause, target choice, a 0.25 s glide running alongside a 1 s
        /// wait, then the shot coroutine, which adds a 0.2 s power ramp and another 1 s before
        /// firing.
        /// </summary>
        public static IEnumerator IE_SetValidStrikerPos(Striker striker, E_Piece puckType)
        {
            List<Pucks> valid = new List<Pucks>();
            List<Pucks> forward = new List<Pucks>();
            List<Pucks> backWard = new List<Pucks>();

            // Cleared so a queen from an earlier turn is not reused; the scans below set it again
            // only if the queen is still on the board.
            QueenPuck = null;
            striker.transform.localPosition = new Vector3(0, CarromManager.Instance.StrikerY);
            striker.CheckOverLappingPucks();

            yield return new WaitForSeconds(.25f);
            // Must run before GetNearValidX below, which reads the list it fills.
            GetValidPoints();

            GetForwardPucksToHit(puckType, out forward);
            GetBackWardsPuckToHit(puckType, out backWard);

            foreach (Pucks puck in forward)
                valid.Add(puck);
            foreach (Pucks puck in backWard)
                valid.Add(puck);

            (Pucks targetPuck, float predictedX) = GetPuckToHit(valid, validPoints, QueenPuck);
            // Stored statically because IE_ShootStriker and GetStrikerAngle read the target from
            // here, not from parameters.
            puckToHit = targetPuck;

            float optimalX = GetNearValidX(predictedX);
            // Gap between ideal crossing and the x actually used, e.g. 0.503 predicted and 0.50
            // chosen gives 0.003; passed on to the shot.
            float accuracy = predictedX - optimalX;

            // The callback re-runs the overlap check at the new position; the 1 s wait below lets
            // the 0.25 s glide finish before the shot starts.
            carromBotHelper.StartCoroutine(IE_LerpStriker(
                striker.transform, striker.transform.localPosition, new Vector3(optimalX, CarromManager.Instance.StrikerY),
                delegate (bool completed)
                {
                    striker.CheckOverLappingPucks();
                }));

            yield return new WaitForSeconds(1);
            carromBotHelper.StartCoroutine(IE_ShootStriker(striker, accuracy));
            yield return null;
        }

        /// <summary>
        /// Walks x from xClamp to -xClamp in 0.01 steps, about 251 samples, sphere-casting along +z
        /// from y = 1.385 with radius 0.35. An x is kept only when the cast hits something that is
        /// not a piece, or is the striker; casts that hit nothing add no point.
        /// </summary>
        static void GetValidPoints()
        {
            validPoints.Clear();

            float xClampValue = xClamp;
            float xClampOffset = .01f;

            while (xClampValue >= -xClamp)
            {
                RaycastHit hit;
                if (Physics.SphereCast(new Vector3(xClampValue, 1.385f), .35f, Vector3.forward, out hit))
                {
                    if (hit.transform.GetComponent<Pucks>() == null || hit.transform.GetComponent<Striker>() != null)
                    {
                        validPoints.Add(xClampValue);
                    }
                }
                xClampValue -= xClampOffset;
            }
        }

        /// <summary>
        /// An exact match returns unchanged. Otherwise, since validPoints is descending, the walk
        /// stops at the first free x at or below the clamped prediction, or at the last entry. That
        /// is the free point just below, not always the nearest: free points 1.25 to 0.70 and 0.55
        /// to 0.40 with prediction 0.62 give 0.55.
        /// </summary>
        static float GetNearValidX(float predictedX)
        {
            if (validPoints.Contains(predictedX))
                return predictedX;

            predictedX = Mathf.Clamp(predictedX, -xClamp, xClamp);
            float nearX = validPoints[0];

            int i = 0;
            while (i < validPoints.Count - 1 && predictedX < validPoints[i])
            {
                i++;
                nearX = validPoints[i];
            }

            return nearX;
        }

        /// <summary>
        /// Moves the striker over StrikerLerpTime in per-frame steps, then snaps it to end so the
        /// final position does not depend on frame timing, then reports completion. Vector2.Lerp
        /// sets z to 0 during the glide.
        /// </summary>
        static IEnumerator IE_LerpStriker(Transform striker, Vector3 start, Vector3 end, System.Action<bool> lerpCompleted)
        {
            float ETime = 0;

            while (ETime <= StrikerLerpTime)
            {
                striker.localPosition = Vector2.Lerp(start, end, ETime / StrikerLerpTime);

                ETime += Time.deltaTime;
                yield return null;
            }
            striker.localPosition = end;

            lerpCompleted(true);
            yield return null;

        }

        /// <summary>
        /// Computes the angle once, ramps power from 0 toward the distance-based value over 0.2 s,
        /// waits 1 s and fires. Subtracting 180 turns the aim-point-to-striker direction into
        /// striker-to-aim-point.
        /// </summary>
        static IEnumerator IE_ShootStriker(Striker striker, float accuracy)
        {
            float angle = GetStrikerAngle(striker, accuracy);
            GetHitPoint(striker.gameObject, puckToHit.gameObject, angle);

            float eTime = 0;
            float power = GetPowerToHit(striker, puckToHit);

            while (eTime <= .2f)
            {
                striker.BotSetParameters(Mathf.Lerp(0, power, eTime / .2f), angle - 180);
                eTime += Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(1);
            striker.BotShootStriker();
            yield return null;
        }
        #endregion

        /// <summary>
        /// Aims 0.125 beyond the target on the side away from its pocket, so a hit there pushes the
        /// piece toward the corner. Atan2 gives the direction from that point to the striker in
        /// degrees, from -180 to 180.
        /// </summary>
        static float GetStrikerAngle(Striker striker, float accuracy)
        {
            Transform closestCorner = GetClosestCorner(puckToHit);

            Vector3 dir = puckToHit.transform.position - closestCorner.transform.position;
            Vector3 pos = puckToHit.transform.position + (dir.normalized * .125f);

            Vector2 diff = (striker.transform.position - pos);
            return Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Returns the corner within 10 units nearest the piece, with its distance; if none is that
        /// close it returns null and 10.
        /// </summary>
        public static (GameObject, float) GetClosestCornerToPuck(Pucks puck)
        {
            float minDist = 10;
            GameObject corner = null;
            foreach (GameObject obj in CarromManager.Instance.CornerColliders)
            {
                float dist = Vector3.Distance(puck.transform.position, obj.transform.position);
                if (dist < minDist)
                {
                    minDist = dist;
                    corner = obj;
                }
            }

            return (corner, minDist);
        }

        /// <summary>
        /// Needs at least four corner colliders: 0 and 1 serve pieces at or above borderY in world
        /// y, 2 and 3 the rest; the nearer of the pair by 2D distance wins, the second on a tie.
        /// </summary>
        public static Transform GetClosestCorner(Pucks puck)
        {
            Transform corner1;
            Transform corner2;

            if (puck.transform.position.y >= borderY)
            {
                corner1 = CarromManager.Instance.CornerColliders[0].transform;
                corner2 = CarromManager.Instance.CornerColliders[1].transform;
            }
            else
            {
                corner1 = CarromManager.Instance.CornerColliders[2].transform;
                corner2 = CarromManager.Instance.CornerColliders[3].transform;
            }

            if (Vector2.Distance(puck.transform.position, corner1.position) < Vector2.Distance(puck.transform.position, corner2.position))
                return corner1;
            else
                return corner2;
        }

        #region GETTERS
        /// <summary>
        /// Example: distance 1.3 gives (1.3 - 0.1) / 2.4 = 0.5, so power = 0.35 × 0.5 + 0.65 =
        /// 0.825; under 0.1 gives 0.65, over 2.5 gives 1.
        /// </summary>
        static float GetPowerToHit(Striker striker, Pucks targetPuck)
        {
            float distance = Vector3.Distance(targetPuck.transform.position, striker.transform.position);
            float power = Mathf.Clamp((maxStrikerPower - minStrikerPower) * ((distance - minDistance) / (maxDistance - minDistance)) + minStrikerPower, minStrikerPower, maxStrikerPower);

            return power;
        }
        #endregion
    }
}
