/*
 * Runs the engine loop for 0.5 and expects ApplicationServices' update event at least ten times.
 */
using Pelsara.Framework.Core;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	public class BootTests
	{
		[Fact]
		public void ApplicationServicesDispatchesFramesFromTheEngineLoop()
		{
			int updates = 0;
			ApplicationServices.Instance.OnUpdateEvent += () => updates++;
			EngineLoop.Run(0.5f);
			Assert.True(updates >= 10);
		}
	}
}
