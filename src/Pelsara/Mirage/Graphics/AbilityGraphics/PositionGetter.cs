/*
 * Exposes a Transform assigned in the inspector as a read-only property for other components.
 */
using UnityEngine;

namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    public class PositionGetter : MonoBehaviour
    {
        [SerializeField] Transform exposedPosition;
        public Transform ExposedPosition { get { return exposedPosition;} }
    }
}
