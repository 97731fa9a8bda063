/*
 * Reads unit formations from the scene hierarchy. Each direct child is a Formation whose own
 * children are unit slots, and the formation for strength n is the nth child. Positions are slot
 * local positions, with z mirrored for the remote player. Sorting helpers order these positions,
 * or any components, along a facing direction turned into a SortingOrder. Awake publishes the
 * instance and builds the lists, so lookups need Awake to have run.
 */
using UnityEngine;
using Pelsara.Mirage.Configs.Players;
using System.Collections.Generic;

namespace Pelsara.Mirage.EditorTools.Formations
{
    public class FormationManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several managers exist, the last one to wake wins.
        /// </summary>
        public static FormationManager Instance;
        private Object objectToSpawn;
        private List<Formation> formationsList = new List<Formation>();
        private bool useDefaults = true;
        /// <summary>
        /// Only drawn as a gizmo outline here.
        /// </summary>
        private Vector2 tileSize = Vector2.one;

        public IntVector2 MaxFormationSize = new IntVector2(3, 3);

        // Use this for initialization
        void Awake()
        {
            Instance = this;
            SetAllPositionValue();
        }

        public List<Formation> FormationsList
        {
            get { return formationsList; }
        }

        public bool UseDefaults
        {
            get { return useDefaults; }
            set { useDefaults = value; }
        }

        public Object ObjectToSpawn
        {
            get { return objectToSpawn; }
            set { objectToSpawn = value; }
        }

        public Vector2 TileSize
        {
            get { return tileSize; }
            set { tileSize = value; }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(tileSize.x, 0, tileSize.y));
        }

        /// <summary>
        /// Every direct child must carry a Formation component, or the Clear call throws. Child
        /// order sets formation order, and slot order follows grandchild order.
        /// </summary>
        public void SetAllPositionValue()
        {
            FormationsList.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                Formation currentFormation = transform.GetChild(i).GetComponent<Formation>();
                currentFormation.FormationPositions.Clear();
                FormationsList.Add(currentFormation);

                for (int j = 0; j < currentFormation.transform.childCount; j++)
                {
                    currentFormation.FormationPositions.Add(currentFormation.transform.GetChild(j));
                }
            }
        }

        /// <summary>
        /// currentStrength must be from 1 to the formation count, and unitIndex must be below that
        /// formation's slot count. Strength 3 reads FormationsList[2]; for a remote player a slot
        /// at (1,0,2) becomes (1,0,-2).
        /// </summary>
        public Vector3 GetPositionFromFormation(int currentStrength, int unitIndex, PlayerType playerType)
        {
            Formation formation = FormationsList[currentStrength - 1];
            Vector3 position = formation.FormationPositions[unitIndex].localPosition;

            if (playerType == PlayerType.RemotePlayer)
            {
                position.z = -position.z;
            }

            return position;
        }

        #region Sorting

        public enum SortingOrder
        {
            None,
            BackToFront,
            FrontToBack,
            LeftToRight,
            RightToLeft
        }

        public List<Vector3> GetFormation(int currentStrength, PlayerType playerType, Vector3 direction)
        {
            return GetFormation(currentStrength, playerType, GetOrderByDirection(direction));
        }

        /// <summary>
        /// Takes the first currentStrength slots of the formation for that strength, then sorts
        /// them unless the order is None.
        /// </summary>
        public List<Vector3> GetFormation(int currentStrength, PlayerType playerType, SortingOrder order)
        {
            List<Vector3> units = new List<Vector3>();

            for (int i = 0; i < currentStrength; i++)
            {
                units.Add(GetPositionFromFormation(currentStrength, i, playerType));
            }

            if (order == SortingOrder.None)
                return units;


            // List.Sort is not stable, so positions with equal keys may swap.
            units.Sort((c1, c2) => CompareFormation(order, c1, c2));

            return units;
        }

        public static List<T> SortObjects<T>(List<T> objectsToOrder, Vector3 direction) where T : MonoBehaviour
        {
            return SortObjects(objectsToOrder, GetOrderByDirection(direction));
        }

        public static List<T> SortObjects<T>(List<T> objectsToOrder, SortingOrder order) where T : MonoBehaviour
        {
            // Sorts the given list in place by world position and returns that same list.
            objectsToOrder.Sort((c1, c2) => CompareFormation(order, c1.transform.position, c2.transform.position));
            return objectsToOrder;
        }

        /// <summary>
        /// Combines two axes into one key, weighting the main axis by 1000 so the other axis breaks
        /// ties. This holds while the other axis spans less than 1000. BackToFront on (0,0,2) and
        /// (5,0,1) gives keys 2000 and 1005, and negating the result puts the higher z first.
        /// </summary>
        private static int CompareFormation(SortingOrder order, Vector3 c1, Vector3 c2)
        {
            switch (order)
            {
                case SortingOrder.BackToFront:
                    return -(c1.z * 1000 + c1.x).CompareTo(c2.z * 1000 + c2.x);

                case SortingOrder.FrontToBack:
                    return (c1.z * 1000 + c1.x).CompareTo(c2.z * 1000 + c2.x);

                case SortingOrder.LeftToRight:
                    // Negated, so the higher x comes first; RightToLeft puts the lower x first.
                    return -(c1.x * 1000 + c1.z).CompareTo(c2.x * 1000 + c2.z);

                case SortingOrder.RightToLeft:
                    return (c1.x * 1000 + c1.z).CompareTo(c2.x * 1000 + c2.z);

            }

            return 0;
        }

        /// <summary>
        /// Only near-unit axis values match, and x is checked before z, so (1,0,1) gives
        /// LeftToRight and (0.7,0,0.7) gives None.
        /// </summary>
        public static SortingOrder GetOrderByDirection(Vector3 direction)
        {
            if (Mathf.Approximately(direction.x, 1))
            {
                return SortingOrder.LeftToRight;
            }
            else if (Mathf.Approximately(direction.x, -1))
            {
                return SortingOrder.RightToLeft;
            }
            else if (Mathf.Approximately(direction.z, 1))
            {
                return SortingOrder.BackToFront;
            }
            else if (Mathf.Approximately(direction.z, -1))
            {
                return SortingOrder.FrontToBack;
            }

            return SortingOrder.None;
        }
        #endregion
    }


    /// <summary>
    /// Holds a settable index and draws a small yellow sphere at its position in the editor.
    /// </summary>
    public class FormationUnit : MonoBehaviour
    {
        private int index;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, 0.1f);
        }
    }

}
