/*
 * Trials service contract: initialized from server startup data, it exposes modifiers, progress as
 * TrialState values, remaining time and a settable unlock flag.
 */
using System;
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer.Trials
{
	public interface ITrialsService
	{
		List<string> TrialModifiers { get; }

		List<TrialState> TrialProgress { get; }

		TimeSpan RemainingTime { get; }

		bool Unlocked { get; set; }

		void Initialize(ServerStartupData startupData);
	}
}
