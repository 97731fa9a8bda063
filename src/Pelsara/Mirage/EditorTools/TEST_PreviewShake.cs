/*
 * Shakes the camera through the CameraEffects service whenever the inspector-chosen key is
 * pressed, using the serialized amount and duration so shake values can be tried out while
 * running.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Camera;
using UnityEngine;

namespace Pelsara.Mirage.EditorTools
{
    public class TEST_PreviewShake : MonoBehaviour
    {
        private ServiceReference<CameraEffects> cameraEffects;
        [SerializeField] private KeyCode keyCode;
        [SerializeField] private float shakeAmount;
        [SerializeField] private float shakeDuration;
        private void Update()
        {
            if (Input.GetKeyDown(keyCode))
            {
                // Strength is the same on all three axes, so shakeAmount 0.5 gives (0.5, 0.5,
                // 0.5); randomness 15 and vibrato 40 match the shake in PlayStatusEffect.
                cameraEffects.Reference.Shake(duration: shakeDuration, strength: Vector3.one * shakeAmount, randomness: 15, vibrato: 40, snapping: false, fadeOut: true);
            }
        }
    }
}
