/*
 * Recolours every listed renderer for a player. RemotePlayer gets the remote material and any
 * other player type gets the local one.
 */
using Pelsara.Mirage.Configs.Players;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    public class PlayerColorVisualizer : MonoBehaviour
    {
        [SerializeField]
        private Renderer[] renderers;
        [SerializeField]
        private Material localPlayerMaterial;
        [SerializeField]
        private Material remotePlayerMaterial;

        public void SetPlayerColor(PlayerType playerType)
        {
            Material material = localPlayerMaterial;
            if (playerType == PlayerType.RemotePlayer)
            {
                material = remotePlayerMaterial;
            }

            for (int i = 0; i < renderers.Length; i++)
            {
                // Assigning Renderer.material gives each renderer its own material instance,
                // leaving the shared asset unchanged.
                renderers[i].material = material;
            }
        }
    }
}
