/*
 * Groups the panel sections of one category so a category toggle can show or hide them together.
 * The panel adds sections as it builds them and drops all categories when it destroys the panel.
 */
namespace Pelsara.Framework.TweakPanel
{
	using Pelsara.Framework.Routines;

	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.UI;
	
	/// <summary>
	/// Used to hide game objects in specific categories
	/// </summary>
	public class TweakCategory
	{
		private List<GameObject> behaviourUIs = new List<GameObject>();

		public void SetActive(bool value)
		{
			for (int i = 0; i < this.behaviourUIs.Count; ++i)
			{
				this.behaviourUIs[i].SetActive(value);
			}
		}

		public void Add(GameObject behaviourUI)
		{
			this.behaviourUIs.Add(behaviourUI);
		}
	}
}
