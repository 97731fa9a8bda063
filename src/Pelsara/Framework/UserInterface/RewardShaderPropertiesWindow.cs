/*
 * Gives a window its own fog and lighting look. On show it writes fog start and end, the AO,
 * unit-light and noise colours, and the noise and fog textures as global shader values, and sets
 * the scene's ambient light and fog colour. SaveSettings copies the same nine values into the prev
 * fields so that RestoreSettings can write them back on hide. All three methods use the same
 * global names, so a value added to one must be added to the other two.
 */
namespace Pelsara.Framework.UserInterface
{
    using Pelsara.Framework.Attributes;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Camera;
    using UnityEngine;
    using UnityEngine.UI;

    public class RewardShaderPropertiesWindow : BaseShaderPropertiesOnWindow
    {
        //Fog
        [SerializeField]
        private Color ambientColor = new Color(1,1,1,1);

        [SerializeField]
        private Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);

        [SerializeField]
        private Color AoColor = new Color(0.5f, 0.5f, 0.5f, 1);

        [SerializeField]
        private Color UnitLightColor = new Color(0.5f, 0.5f, 0.5f, 1);

        [SerializeField]
        private Color NoiseColor = new Color(0.5f, 0.5f, 0.5f, 1);

        [SerializeField]
        private Texture2D AminNoise;

        [SerializeField]
        private Texture2D fogTexture;

        /// <summary>
        /// Defaults put fog start at -10 and fog end at 0; they become _FOG_START and _FOG_END.
        /// </summary>
        [SerializeField]
        private float fogStart = -10;

        [SerializeField]
        private float fogEnd;

        [SerializeField]
        private Material material;

        /// <summary>
        /// These snapshot fields hold data only after SaveSettings has run; if it never did,
        /// RestoreSettings writes their defaults, which are all-zero colours, zero floats and null
        /// textures.
        /// </summary>
        private Color prevAoColor;

        private Color prevUnitLightColor;

        private Color prevNoiseColor;

        private Texture2D prevAminNoise;

        private Texture2D prevFogTexture;

        private float prevFogStart;

        private float prevFogEnd;

        private Color prevAmbientColor;


        private Color prevFogColor;

        protected override void SaveSettings()
        {
            this.prevFogStart = Shader.GetGlobalFloat("_FOG_START");
            this.prevFogEnd = Shader.GetGlobalFloat("_FOG_END");
            this.prevAoColor = Shader.GetGlobalColor("_AO_COLOR");
            this.prevUnitLightColor = Shader.GetGlobalColor("_UNIT_LIGHT_COLOR");
            this.prevNoiseColor = Shader.GetGlobalColor("_NOISE_COLOR");
            // The as cast gives null when the global texture isn't a Texture2D, and restoring then
            // sets that name to null.
            this.prevAminNoise = Shader.GetGlobalTexture("_NOISE_TEXTURE") as Texture2D;
            this.prevFogTexture = Shader.GetGlobalTexture("_FOG_TEXTURE") as Texture2D;
            // Ambient light and fog colour belong to RenderSettings, not to global shader
            // properties, so they are read from there.
            this.prevAmbientColor = RenderSettings.ambientLight;
            this.prevFogColor = RenderSettings.fogColor;
        }

        protected override void ApplySettings()
        {
            Shader.SetGlobalFloat("_FOG_START", this.fogStart);
            Shader.SetGlobalFloat("_FOG_END", this.fogEnd);
            Shader.SetGlobalColor("_AO_COLOR", this.AoColor);
            Shader.SetGlobalColor("_UNIT_LIGHT_COLOR", this.UnitLightColor);
            Shader.SetGlobalColor("_NOISE_COLOR", this.NoiseColor);
            Shader.SetGlobalTexture("_NOISE_TEXTURE", this.AminNoise);
            Shader.SetGlobalTexture("_FOG_TEXTURE", this.fogTexture);
            RenderSettings.ambientLight = this.ambientColor;
            RenderSettings.fogColor = this.fogColor;
        }

        protected override void RestoreSettings()
        {
            Shader.SetGlobalFloat("_FOG_START", this.prevFogStart);
            Shader.SetGlobalFloat("_FOG_END", this.prevFogEnd);
            Shader.SetGlobalColor("_AO_COLOR", this.prevAoColor);
            Shader.SetGlobalColor("_UNIT_LIGHT_COLOR", this.prevUnitLightColor);
            Shader.SetGlobalColor("_NOISE_COLOR", this.prevNoiseColor);
            Shader.SetGlobalTexture("_NOISE_TEXTURE", this.prevAminNoise);
            Shader.SetGlobalTexture("_FOG_TEXTURE", this.prevFogTexture);
            RenderSettings.ambientLight = this.prevAmbientColor;
            RenderSettings.fogColor = this.prevFogColor;
        }
    }
}
