/*
 * Drifts this object's rotation toward a new random rotation picked every randomizationDelay
 * seconds. Two chained slerps soften the motion, and the resulting forward direction is published
 * as the global shader vector _Rotation.
 */
using UnityEngine;

namespace Pelsara.Mirage.Effects
{
    public class UpdateShaderDeviceRotation : MonoBehaviour
    {

        Quaternion idleRotation = Quaternion.identity;
        Quaternion smoothRotation = Quaternion.identity;
        Quaternion randomRotation;
        [SerializeField]
        private float randomizationDelay = 2.2f;
        float currentTime = 0f;
        [SerializeField]
        private float smoothing = 0.33f;

        void Update()
        {
            var currentRotation = Quaternion.identity;
            currentTime += Time.deltaTime;
            if (currentTime > randomizationDelay)
            {
                currentTime = 0f;
                randomRotation = Random.rotation;
            }
            // The slerp fraction is deltaTime times smoothing; for example, about 0.0167 * 0.33 ≈
            // 0.0055 per frame at 60 fps.
            idleRotation = Quaternion.Slerp(idleRotation, randomRotation, Time.deltaTime * smoothing);
            smoothRotation = Quaternion.Slerp(smoothRotation, idleRotation, Time.deltaTime * smoothing);
            transform.rotation = currentRotation * smoothRotation;
            Shader.SetGlobalVector("_Rotation", transform.forward);
        }
    }
}
