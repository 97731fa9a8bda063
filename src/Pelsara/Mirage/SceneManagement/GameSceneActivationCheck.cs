/*
 * Once the splash window reports that login finished, it gathers every GameObject Unity has
 * loaded, including inactive objects. It then calls OnGameSceneStart on each IOnGameSceneStart
 * component found on them.
 */
using Pelsara.Mirage.UI.Windows;
using UnityEngine;
using System.Collections.Generic;

namespace Pelsara.Mirage.SceneManagement
{
	public class GameSceneActivationCheck : MonoBehaviour
	{
		void Start()
		{
			SplashWindow.Instance.OnLoginFinishedEvent += InitializeGameSceneObjects;
		}

		void InitializeGameSceneObjects()
		{
			var gameObjects = UnityEngine.Resources.FindObjectsOfTypeAll <GameObject> ();
			var gameSceneObjects = new List <IOnGameSceneStart> ();
			foreach (var gameObject in gameObjects) {
				gameSceneObjects.AddRange (gameObject.GetComponents <IOnGameSceneStart> ());
			}
			foreach (var gameSceneObject in gameSceneObjects) {
				gameSceneObject.OnGameSceneStart ();
			}
		}
	}
}
