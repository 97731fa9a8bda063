/*
 * Manages the visible pawns of one unit: totalPawns holds the unit's strength and pawnList holds
 * the pawn objects actually on screen, which number at most MAX_PAWNS. OnSpawn and DoHeal set the
 * count and start RefillPawns, which first slides existing pawns to their formation slots and then
 * spawns the missing ones. TakePawns and TakeClosestAttackPairs detach pawns from the list and
 * lower the count, after which IsResupplyNeeded and RequestResupply can rebuild the formation.
 * Formation offsets come from FormationManager and are added to unitVisuals.WorldPosition, so
 * methods that place pawns or read playerType need OnSpawn to have set unitVisuals first.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.EditorTools.Formations;
using UnityEngine;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Pooling;
using System.Linq;
using System;
using DG.Tweening;

namespace Pelsara.Mirage.Graphics
{
    public class Squad : MonoBehaviour
    {
        protected ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
        /// <summary>
        /// One candidate pairing of an attacking and a defending pawn, with the squared distance
        /// between them used as the sort key in TakeClosestAttackPairs.
        /// </summary>
        public struct AttackPair
        {
            public Pawn attacker;
            public Pawn defender;
            public float sqrMagnitude;

            public AttackPair (Pawn attacker, Pawn defender, float sqrMagnitude)
            {
                this.attacker = attacker;
                this.defender = defender;
                this.sqrMagnitude = sqrMagnitude;
            }
        }

        [SerializeField]
        private Transform unitModel3dAnchor;

        [SerializeField]
        private float minimalWaitTimeForTotalSpawns = 0.3f;

        /// <summary>
        /// Cap on pawns shown at once; totalPawns may exceed it, for example a strength of 14 still
        /// shows 9 pawns.
        /// </summary>
        public static readonly int MAX_PAWNS = 9;

        private List<Pawn> pawnList = new List<Pawn>();
        private UnitVisuals unitVisuals;

        /// <summary>
        /// Logical strength, which can be larger than pawnList.Count; the removal paths floor it at
        /// zero.
        /// </summary>
        private int totalPawns;

        public List<Pawn> PawnList { get { return pawnList; } }
        public int TotalPawns { get { return totalPawns; } }

        private float delayBetweenMoves   = 0.05f;
        private float delayBeforeNextTask = 0.2f;

        private PlayerType playerType { get { return unitVisuals.Item.Controller.GetPlayerType(); } }

        /// <summary>
        /// Copies the unit's Strength as the pawn count and starts a refill; onFinished is
        /// subscribed to that routine's completion.
        /// </summary>
        public void OnSpawn (UnitVisuals unitVisuals, Action onFinished)
        {
            this.unitVisuals = unitVisuals;
            totalPawns = unitVisuals.Item.Strength;
            var task = Routine.Start (RefillPawns ());

            task.OnFinishedEvent += onFinished;
        }

        /// <summary>
        /// Returns every shown pawn to the pool and zeroes the count, leaving the squad empty.
        /// </summary>
        public void OnReset ()
        {
            for (int i = 0; i < pawnList.Count; i++)
            {
                SimplePool.Despawn (pawnList[i].gameObject);
            }
            pawnList.Clear ();

            totalPawns = 0;
        }

        /// <summary>
        /// The number taken is limited by the pawns present, and totalPawns drops by that same
        /// number: with 5 shown, a strength of 12 and amount 7, count is 5 and totalPawns becomes
        /// 7. A non-zero direction sorts a copy of the list with FormationManager.SortObjects and
        /// takes from its front; the default zero vector keeps list order. Taken pawns are
        /// unparented and removed, so the caller holds them from then on.
        /// </summary>
        public Pawn[] TakePawns (int amount, Vector3 direction = new Vector3 ())
        {
            int count = Mathf.Min (pawnList.Count, amount);

            totalPawns = Mathf.Max (0, totalPawns - count);

            List<Pawn> sortedPawnList = new List<Pawn> (pawnList);

            if (direction != Vector3.zero)
            {
                FormationManager.SortObjects (sortedPawnList, direction);
            }

            Pawn[] takenPawns = sortedPawnList.GetRange (0, count).ToArray ();

            for (int i = 0; i < takenPawns.Length; i++)
            {
                pawnList.Remove (takenPawns[i]);
                takenPawns[i].transform.parent = null;
            }

            return takenPawns;
        }

        /// <summary>
        /// Detaches one pawn and lowers the count by one, never below zero.
        /// </summary>
        private void RemovePawn (Pawn pawn)
        {
            pawn.transform.parent = null;
            pawnList.Remove (pawn);

            totalPawns = Mathf.Max (0, totalPawns - 1);
        }


        public Routine Reformate ()
        {
            return Routine.Start (ReformatePawns ());
        }

        /// <summary>
        /// Example: strength 14 with 6 shown gives min(9, 14) - 6 = 3, so true; strength 4 with 6
        /// shown gives -2, so false.
        /// </summary>
        public bool IsResupplyNeeded ()
        {
            int formationSize = Mathf.Min (MAX_PAWNS, totalPawns);
            int pawnsToSpawn = formationSize - pawnList.Count;

            return pawnsToSpawn > 0;
        }

        /// <summary>
        /// Returns null when no strength is left, so callers must check for null before waiting on
        /// the result.
        /// </summary>
        public Routine RequestResupply ()
        {
            if (totalPawns <= 0)
                return null;
            
            return Routine.Start (ResupplySequence ());
        }
       
        public Routine FullResupply (Vector3 direction = new Vector3 (), float timeBetweenSpawns = 0.05f)
        {
            return Routine.Start (SpawnPawnsRoutine (direction, timeBetweenSpawns));
        }

        public Routine MoveTo (Vector3 targetPosition, Action callback)
        {
            return Routine.Start (MovePawnsRoutine (targetPosition, callback));
        }

        /// <summary>
        /// A negative amount lowers the count; the refill then only reformats, because the number
        /// to spawn is not positive.
        /// </summary>
        public void DoHeal (int amount, Action onFinished)
        {
            totalPawns = Mathf.Max (0, totalPawns + amount);
            var task = Routine.Start (RefillPawns ());

            task.OnFinishedEvent += onFinished;
        }

        /// <summary>
        /// Reformatting first moves existing pawns into slots 0..n-1 of the new formation size, so
        /// new pawns go to the later slots.
        /// </summary>
        private IEnumerator RefillPawns ()
        {
            yield return Routine.Start (ReformatePawns ());
            yield return Routine.Start (SpawnPawnsRoutine ());
        }

        private IEnumerator ReformatePawns ()
        {
            var routineWaitList = new List<Routine> ();

            for (int i = 0; i < pawnList.Count; i++)
            {
                // Slot i in a formation sized min(totalPawns, MAX_PAWNS); a pawn already within a
                // squared distance of 0.001 of its slot is not moved.
                Vector3 targetPosition = unitVisuals.WorldPosition + FormationManager.Instance.GetPositionFromFormation (Mathf.Min (totalPawns, MAX_PAWNS), i, playerType);

                if ((pawnList[i].transform.position - targetPosition).sqrMagnitude > 0.001f)
                {
                    routineWaitList.Add (Routine.Start (pawnList[i].MovePawn (targetPosition, false)));
                }
            }

            yield return new WaitForRoutines (routineWaitList);
        }

        /// <summary>
        /// The new pawn is appended before the caller computes its position, so pawnList.Count - 1
        /// is its slot index.
        /// </summary>
        private Pawn PoolNewPawn ()
        {
            var pawn = unitVisuals.SpawnNewPawn ();
            pawn.transform.parent = unitModel3dAnchor;
            pawn.transform.rotation = unitVisuals.Rotation;

            pawnList.Add (pawn);

            return pawn;
        }

        /// <summary>
        /// Waits timeBetweenSpawns before each spawn, and each spawn's completion callback raises
        /// taskCounter. The routine then waits until every callback has fired and pads the total to
        /// minimalWaitTimeForTotalSpawns. Example: 3 spawns at 0.05 s counts 0.15 s already waited,
        /// so it waits another 0.15 s to reach 0.3 s. With nothing to spawn it still waits the full
        /// minimum.
        /// </summary>
        private IEnumerator SpawnPawnsRoutine (Vector3 direction = new Vector3 (), float timeBetweenSpawns = 0.05f)
        {
            int  taskCounter   =  0;
            int  formationSize = Mathf.Min (totalPawns, MAX_PAWNS);
            int  pawnsToSpawn  = formationSize - pawnList.Count;

            var formation = FormationManager.Instance.GetFormation (formationSize, playerType, direction);

            for (int i = 0; i < pawnsToSpawn; i++)
            {
                yield return new UnityEngine.WaitForSeconds (timeBetweenSpawns);

                var pawn = PoolNewPawn ();

                // Uses the index of the pawn just appended, which is its slot in this formation.
                Vector3 position = unitVisuals.WorldPosition + formation[pawnList.Count - 1];

                pawn.SpawnPawn (position, () => {
                        unitVisuals.UpdateStrengthIndicator ();
                        taskCounter++;
                });
            }

            // Updates the indicator once after all spawns are started, in addition to the update
            // in each spawn callback.
            unitVisuals.UpdateStrengthIndicator ();

            while (taskCounter < pawnsToSpawn)
            {
                yield return null;
            }

            // This estimate counts only the spacing delays, not the time spent waiting for the
            // spawn callbacks.
            float timeAlreadyWaited = timeBetweenSpawns * pawnsToSpawn;

            if (timeAlreadyWaited < minimalWaitTimeForTotalSpawns)
            {
                yield return new UnityEngine.WaitForSeconds (minimalWaitTimeForTotalSpawns - timeAlreadyWaited);
            }
        }

        /// <summary>
        /// Snaps one pawn to its slot with no animation, using the same formation size as
        /// ReformatePawns.
        /// </summary>
        private void SetPositionInstant (int pawnIndex)
        {
            pawnList[pawnIndex].transform.position = unitVisuals.WorldPosition + FormationManager.Instance.GetPositionFromFormation (
                Mathf.Min (totalPawns, MAX_PAWNS),
                pawnIndex,
                playerType
            );
        }

        /// <summary>
        /// Updates the unit's stored position first, then starts each pawn's move in turn. Here the
        /// formation is sized by pawnList.Count rather than totalPawns. The callback runs after the
        /// staggered starts plus delayBeforeNextTask, before the moves end: 9 pawns give 9 × 0.05 +
        /// 0.2 = 0.65 s. After the callback the routine waits for all moves.
        /// </summary>
        private IEnumerator MovePawnsRoutine (Vector3 targetPosition, Action callback)
        {
            unitVisuals.UpdateWorldPosition (targetPosition);

            List<Routine> routineWaitList = new List<Routine> ();
            for (int i = 0; i < pawnList.Count; i++)
            {
                var position = targetPosition + FormationManager.Instance.GetPositionFromFormation (pawnList.Count, i, playerType);

                routineWaitList.Add (Routine.Start (pawnList[i].MovePawn (position, true)));

                yield return Routine.WaitForSeconds (delayBetweenMoves);
            }

            yield return Routine.WaitForSeconds (delayBeforeNextTask);

            callback.Invoke ();

            yield return new WaitForRoutines (routineWaitList);
        }

        /// <summary>
        /// Does nothing unless pawns are missing; otherwise it reformats and then runs RefillPawns,
        /// which reformats again before spawning.
        /// </summary>
        private IEnumerator ResupplySequence ()
        {
            if (!IsResupplyNeeded ())
                yield break;

            var reformateRoutine = Reformate ();
            yield return reformateRoutine;

            var refillRoutine = Routine.Start (RefillPawns ());
            yield return refillRoutine;
        }

        /// <summary>
        /// Greedy matching that builds every attacker × defender pair, sorts them by distance
        /// ascending and keeps each pair whose two pawns are still in their squads, removing both
        /// pawns, until min(attackers, defenders) pairs are kept. Example: 3 attackers and 2
        /// defenders give 6 candidates and 2 pairs, leaving 1 attacker. List.Sort is not stable, so
        /// pairs at equal distances may come in any order. If either squad is empty, the result is
        /// an empty array.
        /// </summary>
        public static AttackPair[]  TakeClosestAttackPairs (Squad attackingSquad, Squad defendingSquad)
        {
            int size = Mathf.Min (attackingSquad.pawnList.Count, defendingSquad.pawnList.Count);

            List<AttackPair> attackPairList = new List<AttackPair> ();

            for (int i = 0; i < attackingSquad.pawnList.Count; i++)
            {
                var attackingPawn = attackingSquad.pawnList[i];

                for (int j = 0; j < defendingSquad.pawnList.Count; j++)
                {
                    var defendingPawn = defendingSquad.pawnList[j];

                    float sqrMagnitude = (attackingPawn.transform.position - defendingPawn.transform.position).sqrMagnitude;

                    attackPairList.Add (new AttackPair (attackingPawn, defendingPawn, sqrMagnitude));
                }
            }

            attackPairList.Sort ((c1, c2) => c1.sqrMagnitude.CompareTo (c2.sqrMagnitude));

            AttackPair[] result = new AttackPair[size];

            int counter = 0;

            for (int i = 0; i < attackPairList.Count; i++)
            {
                var pair = attackPairList[i];

                bool found =    i == 0 //Hack: Artifically first search always works 
                            ||  attackingSquad.pawnList.Contains (pair.attacker) && defendingSquad.pawnList.Contains (pair.defender);

                if (found)
                {
                    result[counter] = pair;
                    counter++;

                    attackingSquad.RemovePawn (pair.attacker);
                    defendingSquad.RemovePawn (pair.defender);

                    if (counter == size)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets every shown pawn to the colour of the controller's current player type.
        /// </summary>
        public void Convert ()
        {
            for (int i = 0; i < pawnList.Count; i++)
            {
                pawnList[i].SetPlayerColor (playerType);
            }
        }

        /// <summary>
        /// Moves all pawns as one body by reparenting them to a temporary object at the unit's
        /// position, tweening it with DOTween and then restoring the parent.
        /// unitVisuals.WorldPosition is not changed. It must be run as a coroutine by the caller.
        /// </summary>
        public IEnumerator Push (Vector3 targetPosition, float duration)
        {
            var newParent = new GameObject();
            newParent.transform.position = unitVisuals.WorldPosition;

            Transform savedParent = newParent.transform;
            for (int i = 0; i < pawnList.Count; i++)
            {
                if (i == 0)
                {   
                    // The parent is read from the first pawn only, and all pawns are restored to
                    // it.
                    savedParent = pawnList[i].transform.parent;
                }
                pawnList[i].transform.parent = newParent.transform;
            }

            Tweener tween = newParent.transform.DOMove (targetPosition, duration);
            yield return tween.WaitForCompletion ();
                
            for (int i = 0; i < pawnList.Count; i++)
            {
                pawnList[i].transform.parent = savedParent;
            }
            // Waits one frame before destroying the temporary parent.
            yield return null;

            Destroy (newParent);
        }
    }
}
