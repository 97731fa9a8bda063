using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UnitMaterialParameterSetter : MonoBehaviour {

	[SerializeField]
	private GameObject[] meshObject;

	[Range(0.0f,1.0f)]
	[SerializeField]
	private float fadeValue;

	List<Renderer> renderers = new List<Renderer>();
	List<Material> materials = new List<Material>(); // If use only one material this is a way to set param to this material instance attached to this GO 

	void Awake () {
		for (int i = 0; i < meshObject.Length; i++)
		{
			if (meshObject[i] != null)
			renderers.AddRange(meshObject[i].GetComponents<Renderer>());
		}
		
		for (int i = 0; i < renderers.Count; i++)
		{
			// Reading material gives each renderer its own instance, so fading one unit leaves
			// others unchanged.
			materials.Add(renderers[i].material);
		}
	}
	
	void UpdateFade()
	{
		for (int i = 0; i < materials.Count; i++)
		{
			materials[i].SetFloat("_Fade",fadeValue);
		}
	}

	void Update () {
		// Reapplies fadeValue every frame, so inspector or animated changes show at once.
		UpdateFade ();
	}
}
