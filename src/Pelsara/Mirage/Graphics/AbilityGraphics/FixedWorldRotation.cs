/*
 * Sets the object's world rotation to the serialized Euler angles every frame, in edit mode as
 * well, so the parent's rotation never affects it.
 */
namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class FixedWorldRotation : MonoBehaviour 
    {
        [SerializeField]
        private Vector3 worldRotation;

        private void Update()
        {
            transform.rotation = Quaternion.Euler(worldRotation);
        }
	}
}
