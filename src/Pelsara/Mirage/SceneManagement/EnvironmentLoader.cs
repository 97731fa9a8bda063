/*
 * Loads a board layout's environment scene additively, makes it the active scene and notifies two
 * callbacks once it has loaded. LoadEnvironment stores the layout and a callback in static fields
 * and subscribes to the sceneLoaded event. The handler unsubscribes itself and reports the end of
 * loading to analytics. After a short delay it activates the scene and invokes both callbacks.
 */
using Pelsara.Framework.Core;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.UI;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pelsara.Mirage.Data;

namespace Pelsara.Mirage.SceneManagement
{
	public static class EnvironmentLoader
	{
		static Action onLoadedCallback;
		public static Action<BoardLayout> onLoadedCallBack;
		static BoardLayout loadedBoardLayout;
		
		public static void LoadEnvironment(BoardLayout boardLayout, Action onLoadedCallback)
		{
			EnvironmentLoader.onLoadedCallback = onLoadedCallback;
			DataStorage<AnalyticsDataKey>.SetData(AnalyticsDataKey.TimeLoadingStarted, DateTime.Now);
			loadedBoardLayout = boardLayout;
			SceneManager.sceneLoaded += OnEnvironmentLoaded;
			SceneManager.LoadSceneAsync(GetSceneIndex(boardLayout), LoadSceneMode.Additive);
		}

		public static void UnloadCurrentEnvironment()
		{
			// Uses the layout stored by the most recent LoadEnvironment call.
			SceneManager.UnloadScene(GetSceneIndex(loadedBoardLayout));
		}

		static int GetSceneIndex(BoardLayout boardLayout)
		{
			// Layout values map to build indices starting at 2, so layout value 1 gives scene 3.
			var indexOffset = 2;
			var sceneIndex = (int) boardLayout + indexOffset;
			return sceneIndex;
		}

		static void OnEnvironmentLoaded (Scene scene, LoadSceneMode mode)
		{
			var analyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>(true);
			analyticsService.LoadingEnds("Gameplay");

			SceneManager.sceneLoaded -= OnEnvironmentLoaded;	

			Routine.WaitForSeconds(0.01f, delegate {
				
				SceneManager.SetActiveScene(scene);
				onLoadedCallback.Invoke();
				onLoadedCallBack.Invoke(loadedBoardLayout);
			});
		}
	}
}
