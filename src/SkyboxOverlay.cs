/*
 * Draws the camera image through the overlay material of the BackgroundController found by the
 * service reference, after setting that material's _Alpha to the serialized alpha.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Camera;
using UnityEngine;
using UnityEngine.UI;

public class SkyboxOverlay : MonoBehaviour
{
    [SerializeField]
    private float alpha = 0;

    private ServiceReference<BackgroundController> backgroundController;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        this.backgroundController.Reference.Overlay.SetFloat("_Alpha", this.alpha);
        Graphics.Blit(source, destination, this.backgroundController.Reference.Overlay);
    }
}
