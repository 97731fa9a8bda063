/*
 * Sets the assigned particle system's start colour once, on enable, from the static dust colour in
 * ShaderProperties.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ParticleDustColor : MonoBehaviour
{

    [SerializeField]
    private ParticleSystem effect;

    void OnEnable()
    {
        if (effect != null)
        {
            effect.startColor = ShaderProperties.staticDustColor;
        }
    }
}
