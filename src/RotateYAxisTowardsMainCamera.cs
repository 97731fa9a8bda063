/*
 * Turns the object around the Y axis to face the same horizontal direction as the active camera.
 * This happens once on the first Update after spawning, and again whenever it is told its rotation
 * changed.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Camera;
using Pelsara.Pooling;
using UnityEngine;

public class RotateYAxisTowardsMainCamera : MonoBehaviour, IOnSpawn, IOnRotationChanged
{
    ServiceReference<CameraController> cameraController;

    public void OnSpawn()
    {
        // Re-enabling lets Update run one more time to face the camera after spawning.
        enabled = true;
    }

    public void OnRotationChanged()
    {
        RotateTorwardsCamera();
    }

    private void Update()
    {
        RotateTorwardsCamera();
        // Disabled after one rotation so Update does not keep running every frame.
        enabled = false;
    }

    private void RotateTorwardsCamera()
    {
        var camera = cameraController.Reference.ActiveCamera;
        var forward = camera.transform.forward;
        // Zeroing the vertical part keeps the object upright, so it turns only around Y.
        forward.y = 0;
        transform.forward = forward;
    }
}
