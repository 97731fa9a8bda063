/*
 * Unity component that turns engine callbacks (awake, pause, quit, update, fixed update) into
 * public delegate events that other code can subscribe to. Instance looks the component up in the
 * scene on every access and, when none exists, creates a new GameObject carrying one. Awake then
 * marks the component to survive scene loads and raises the awake event.
 */
#region Using directives

using System;
using UnityEngine;

#endregion

namespace Pelsara.Framework.Core
{
	public class ApplicationServices : MonoBehaviour
	{
		private static ApplicationServices instance;
		public static ApplicationServices Instance
		{
			get
			{
				ApplicationServices.instance = FindObjectOfType<ApplicationServices>();
				if (ApplicationServices.instance == null) {
					GameObject gameObject = new GameObject("ApplicationServices");
					ApplicationServices.instance = gameObject.AddComponent<ApplicationServices>();
				}

				return ApplicationServices.instance;
			}
		}

		public Action<bool> OnApplicationPauseEvent;
		public Action OnApplicationQuitEvent;
		public Action OnApplicationAwakeEvent;
		public Action OnFixedUpdateEvent;
		public Action OnUpdateEvent;

		private void Awake()
		{
			// Keeps the component across scene loads so its subscribers stay attached.
			DontDestroyOnLoad(this);

			DispatchOnApplicationAwakeEvent();
		}

		private void OnApplicationPause(bool pause)
		{
			DispatchOnApplicationPauseEvent(pause);
		}

		private void OnApplicationQuit()
		{
			DispatchOnApplicationQuitEvent();
		}

		private void Update()
		{
			DispatchOnUpdateEvent();
		}

		private void FixedUpdate()
		{
			DispatchOnFixedUpdateEvent();
		}

		/// <summary>
		/// Each dispatcher checks for null because a delegate with no subscribers is null.
		/// </summary>
		private void DispatchOnApplicationAwakeEvent()
		{
			if (this.OnApplicationAwakeEvent != null)
			{
				this.OnApplicationAwakeEvent();
			}
		}

		private void DispatchOnApplicationPauseEvent(bool pause)
		{
			if (this.OnApplicationPauseEvent != null)
			{
				this.OnApplicationPauseEvent(pause);
			}
		}

		private void DispatchOnApplicationQuitEvent()
		{
			if (this.OnApplicationQuitEvent != null)
			{
				this.OnApplicationQuitEvent();
			}
		}

		private void DispatchOnUpdateEvent()
		{
			if (this.OnUpdateEvent != null)
			{
				this.OnUpdateEvent();
			}
		}

		private void DispatchOnFixedUpdateEvent()
		{
			if (this.OnFixedUpdateEvent != null)
			{
				this.OnFixedUpdateEvent();
			}
		}
	}
}
