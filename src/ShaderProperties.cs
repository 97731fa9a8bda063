/*
 * Writes its inspector values to global shader properties and RenderSettings on every Update, in
 * edit mode as well, so changes appear while editing. It uses the same global names as
 * RewardShaderPropertiesWindow and rewrites them every frame while it is enabled. The dust colour
 * goes into a static field that ParticleDustColor reads.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderProperties : MonoBehaviour
{
    //ground
    public Texture2D AminNoise;
    /// <summary>
    /// Static, so every instance shares it, and the instance whose Update runs last in a frame
    /// decides its value.
    /// </summary>
    public static Color staticDustColor;

    //Dust
    public Color dustColor = new Color(1, 1, 1, 1);

    //Fog
    public Color ambientColor = new Color(1, 1, 1, 1);
    public Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
    public Color AoColor = new Color(0.5f, 0.5f, 0.5f, 1);
    public Color UnitLightColor = new Color(0.5f, 0.5f, 0.5f, 1);
    [SerializeField]
    private float fogStart = -10;
    [SerializeField]
    private float fogEnd;
    public Texture2D fogTexture;
    public Color NoiseColor = new Color(0.5f, 0.5f, 0.5f, 1);

    // Update is called once per frame
    void Update()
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
        ShaderProperties.staticDustColor = this.dustColor;
    }
}
