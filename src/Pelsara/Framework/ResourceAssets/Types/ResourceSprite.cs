using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.ResourceAssets.Types
{
	/// <summary>
	/// A sprite under Resources, loaded while at least one owner uses it.
	/// </summary>
	[Serializable]
	public class ResourceSprite
	{
		[SerializeField] private string path;

		private Sprite sprite;
		private readonly HashSet<object> owners = new HashSet<object>();

		public Sprite Get(object owner = null)
		{
			if (owner != null)
			{
				owners.Add(owner);
			}

			if (sprite == null)
			{
				sprite = Resources.Load<Sprite>(path);
			}

			return sprite;
		}

		public void Unload(object owner)
		{
			owners.Remove(owner);
			if (owners.Count == 0)
			{
				sprite = null;
			}
		}
	}
}
