/*
 * Builds its own Material for the sibling Image, from a shader chosen by gradientType, and copies
 * the serialized colours, positions and sizes into that shader's properties. Because it runs in
 * edit mode and pushes these values on every Update and OnValidate, inspector edits show at once
 * and a fade only needs to change the fields. FadeToColor runs a timed routine that blends the
 * five numbered colours, and the RGB of the main colour, from their current values toward a target
 * BackgroundColorData.
 */
namespace Pelsara.Mirage.UI.Windows.Background
{
	using Pelsara.Framework.Routines;
	using UnityEngine;
	using UnityEngine.UI;

	[ExecuteInEditMode]
	public class BackgroundDisolveGradientMaterial : MonoBehaviour
	{
		#region Enums

		public enum GradientType
		{
			HorizontalDissolveAlpha,
			RadialMultiplied
		}

		#endregion

		#region Fields

		[SerializeField] private GradientType gradientType;

		private Image image;
		private Material material;

		[SerializeField] private Color color;
		[SerializeField, Range(0,1)] private float gradientSoftness;
		[SerializeField] private Color color1;
		[SerializeField, Range(-1,2)] private float color1Pos;
		[SerializeField, Range(-1,1)] private float color1Size;
		[SerializeField] private Color color2;
		[SerializeField, Range(-1,2)] private float color2Pos;
		[SerializeField, Range(-1,1)] private float color2Size;
		[SerializeField] private Color color3;
		[SerializeField, Range(-1,2)] private float color3Pos;
		[SerializeField, Range(-1,1)] private float color3Size;
		[SerializeField] private Color color4;
		[SerializeField, Range(-1,2)] private float color4Pos;
		[SerializeField, Range(-1,1)] private float color4Size;
		[SerializeField] private Color color5;
		[SerializeField, Range(-1,2)] private float color5Pos;
		[SerializeField, Range(-1,1)] private float color5Size;

		private Routine fadeRoutine;

		#endregion

		#region Methods

		private void Awake()
		{
			this.Initialize();
			SetMaterialSettings();
		}

		private void Initialize()
		{
			// Returns early while the Image still uses the material made here. This guard also
			// ends the recursion between Initialize and SetMaterialSettings: the nested call finds
			// the material already assigned and returns.
			if(this.image != null &&
				this.image.material != null &&
				this.image.material == this.material)
			{
				return;
			}

			// Needs an Image on the same GameObject, and gives it a fresh material so the shader
			// values set later don't change a shared material.
			this.image = GetComponent<Image>();
			this.material = new Material(GetShader());
			this.image.material = this.material;

			SetMaterialSettings();
		}

		private Shader GetShader()
		{
			// This id is used only if gradientType matches neither case.
			string shaderId = "Mirage/UI/DissolveGradient";
			switch(gradientType)
			{
				case GradientType.HorizontalDissolveAlpha:
					shaderId = "Mirage/UI/DissolveGradientDissolveAlpha";
					break;
				case GradientType.RadialMultiplied:
					shaderId = "Mirage/UI/DissolveRadialMultiplied";
					break;
			}
			return Shader.Find(shaderId);
		}

		public void FadeToColor(float duration, BackgroundColorData colorData)
		{
			// A running fade is stopped first so that two routines never write the colours in the
			// same frame.
			if(this.fadeRoutine != null)
			{
				fadeRoutine.Stop();
			}

			// The fade starts from a snapshot of the current field values, so a fade that
			// interrupts another continues from wherever the colours had reached.
			BackgroundColorData startColor = this.GetCurrentColor();

			this.fadeRoutine = Routine.UpdateSeconds(duration, t => {
				// At normalized time 0.5, blending white toward black gives mid grey (0.5, 0.5,
				// 0.5) in each colour.
				this.SetColor(this.LerpColor(startColor, colorData, t.NormalizedTime));
			});
		}

		private void SetColor(BackgroundColorData colorData)
		{
			// Only RGB is copied into the main colour, so its alpha keeps the inspector value; the
			// five numbered colours are replaced whole, alpha included.
			this.color.r = colorData.color.r;
			this.color.g = colorData.color.g;
			this.color.b = colorData.color.b;
			this.color1 = colorData.color1;
			this.color2 = colorData.color2;
			this.color3 = colorData.color3;
			this.color4 = colorData.color4;
			this.color5 = colorData.color5;
		}

		private BackgroundColorData GetCurrentColor()
		{
			// cloudColor is left at its white default because the fade code doesn't read it.
			return new BackgroundColorData()
			{
				color = this.color,
				color1 = this.color1,
				color2 = this.color2,
				color3 = this.color3,
				color4 = this.color4,
				color5 = this.color5
			};
		}

		private BackgroundColorData LerpColor(BackgroundColorData a, BackgroundColorData b, float value)
		{
			return new BackgroundColorData()
			{
				color = Color.Lerp(a.color, b.color, value),
				color1 = Color.Lerp(a.color1, b.color1, value),
				color2 = Color.Lerp(a.color2, b.color2, value),
				color3 = Color.Lerp(a.color3, b.color3, value),
				color4 = Color.Lerp(a.color4, b.color4, value),
				color5 = Color.Lerp(a.color5, b.color5, value),
			};
		}

		private void OnValidate()
		{
			// Lets inspector edits reach the shader without waiting for the next Update.
			SetMaterialSettings();
		}

		private void Update()
		{
			// Runs every frame, which is how values changed by FadeToColor reach the material.
			SetMaterialSettings();
		}

		private void SetMaterialSettings()
		{
			// Makes sure a material exists even when OnValidate runs before Awake.
			this.Initialize();

			this.material.SetColor("_Color", this.color);
			this.material.SetFloat("_GradientSoftness", gradientSoftness);
			this.material.SetColor("_Color1", this.color1);
			this.material.SetFloat("_Color1Pos", color1Pos);
			this.material.SetFloat("_Color1Size", color1Size);
			this.material.SetColor("_Color2", this.color2);
			this.material.SetFloat("_Color2Pos", color2Pos);
			this.material.SetFloat("_Color2Size", color2Size);
			this.material.SetColor("_Color3", this.color3);
			this.material.SetFloat("_Color3Pos", color3Pos);
			this.material.SetFloat("_Color3Size", color3Size);
			this.material.SetColor("_Color4", this.color4);
			this.material.SetFloat("_Color4Pos", color4Pos);
			this.material.SetFloat("_Color4Size", color4Size);
			this.material.SetColor("_Color5", this.color5);
			this.material.SetFloat("_Color5Pos", color5Pos);
			this.material.SetFloat("_Color5Size", color5Size);
		}

		#endregion
	}
}
