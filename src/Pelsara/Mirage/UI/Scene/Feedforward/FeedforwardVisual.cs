/*
 * Wraps a pooled feedforward object so that all its sprite renderers can be faded together and
 * restored before the object returns to the pool. Renderers are captured once at construction, so
 * children added later are not affected.
 */
using Pelsara.Mirage.UI.Widgets.Generic;
using Pelsara.Pooling;

namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public class FeedforwardVisual
	{
		PoolMember poolMember;

		RecolorableSprite[] sprites;

		public FeedforwardVisual(PoolMember poolMember)
		{
			this.poolMember = poolMember;

			var spriteRenderers = poolMember.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
			sprites = new RecolorableSprite[spriteRenderers.Length];

			for (int i = 0; i < spriteRenderers.Length; i++)
			{
				sprites[i] = new RecolorableSprite(spriteRenderers[i]);
			}
		}

		public void SetOpacity(float fraction)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].SetOpacity(fraction);
			}
		}

		public void Despawn()
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].Reset();
			}

			poolMember.Despawn();
		}
	}
}
