using UnityEngine;

namespace Pelsara.Framework.Animations
{
	/// <summary>
	/// Lets animation events start and stop the object's particle systems by their index.
	/// </summary>
	public class AnimationTriggers : MonoBehaviour
	{
		[SerializeField] private ParticleSystem[] particles = new ParticleSystem[0];

		public void PlayParticle(int index)
		{
			particles[index].Play();
		}

		public void StopParticle(int index)
		{
			particles[index].Stop();
		}
	}
}
