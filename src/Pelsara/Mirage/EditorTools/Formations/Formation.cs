/*
 * MonoBehaviour that keeps a list of transforms, starting empty; the getter returns the live list,
 * so callers add or remove positions on it directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.EditorTools.Formations
{
	public class Formation : MonoBehaviour
    {
        private List<Transform> formationPositions = new List<Transform>();
        public List<Transform> FormationPositions
        {
            get
            {
                return formationPositions;
            }
        }
    }
}
