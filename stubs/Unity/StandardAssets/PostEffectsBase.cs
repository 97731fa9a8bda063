// Stand-in for Unity's Standard Assets (UnityStandardAssets.ImageEffects.PostEffectsBase): an image effect whose shader can't be had turns itself off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		protected void Start()
		{
			CheckResources();
		}

		public virtual bool CheckResources()
		{
			Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
			return isSupported;
		}

		/// <summary>
		/// Ignores needDepth and always reports support; Standard Assets checks the platform and
		/// can turn the effect off.
		/// </summary>
		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			return isSupported;
		}

		protected Material CheckShaderAndCreateMaterial(Shader shader, Material materialToCreate)
		{
			if (shader == null)
			{
				Debug.Log("Missing shader in " + ToString());
				isSupported = false;
				enabled = false;
				return null;
			}
			if (materialToCreate != null && materialToCreate.shader == shader)
			{
				return materialToCreate;
			}
			return new Material(shader) { hideFlags = HideFlags.DontSave };
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
