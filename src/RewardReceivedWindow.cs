/*
 * Fetches the shared RewardReceivedWindow from the window service and stores the completion action
 * on it.
 */
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Rewards;
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;

public class RewardReceivedWindow : Window {
	
	private Action onFinished;

	public static void Show(Action onFinished, List<Reward> rewards) {
		ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
		RewardReceivedWindow instance = windowService.Reference.GetWindow<RewardReceivedWindow>();
		instance.onFinished = onFinished;
	}

}
