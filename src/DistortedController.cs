using UnityEngine;
using Pelsara;

public class DistortedController : MonoBehaviour {
	[SerializeField] private DistortedGroup frontGroup;
	[SerializeField] private DistortedGroup backGroup;
	[SerializeField] private Color[] colors;
	[SerializeField] private float duration = 0.2f;

	void Start()
	{
		frontGroup.Hide();
		backGroup.Hide();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.I)) {
			StartCoroutine(FadeIn(colors[Random.Range(0, colors.Length)], colors[Random.Range(0, colors.Length)]));
		}
		if (Input.GetKeyDown(KeyCode.O)) {
			FadeOut();
		}
	}

	private System.Collections.IEnumerator FadeIn(Color frontColor, Color backColor) {
		bool fadeOut = frontGroup.IsShown;

		if (fadeOut)
		{
			// Read before SetColors below replaces the front's colors.
			backGroup.SetColors(frontGroup.FrontColor, frontGroup.BackColor);
			backGroup.Show();
		}

		frontGroup.SetColors(frontColor, backColor);
		frontGroup.FadeIn(duration);

		// With the default 0.2 s this waits 0.1 s, so the old look starts fading halfway through
		// the new fade-in.
		yield return new WaitForSeconds(0.5f * duration);

		if (fadeOut)
		{
			backGroup.FadeOut(duration);
		}
	}

	private void FadeOut() {
		if (frontGroup.IsShown)
		{
			frontGroup.Hide();
			backGroup.SetColors(frontGroup.FrontColor, frontGroup.BackColor);
			backGroup.Show();
			backGroup.FadeOut(duration);
		}
	}

}
