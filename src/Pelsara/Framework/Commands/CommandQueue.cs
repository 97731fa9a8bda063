/*
 * Chains commands through their callbacks. Each command starts only when the one before calls
 * back, so an asynchronous command holds up the rest, and the queue's own callback comes after the
 * last one.
 */
using System;
using System.Collections.Generic;

namespace Pelsara.Framework.Commands
{
	/// <summary>
	/// A command made of commands: executes them in order and reverts them in reverse order.
	/// </summary>
	public class CommandQueue : ICommand
	{
		private readonly List<ICommand> commands = new List<ICommand>();

		public void AddCommand(ICommand command)
		{
			commands.Add(command);
		}

		public void Execute(Action callback)
		{
			ExecuteFrom(0, callback);
		}

		public void Revert(Action callback)
		{
			// Reverting starts at the last index; an empty queue calls back at once, at index -1.
			RevertFrom(commands.Count - 1, callback);
		}

		private void ExecuteFrom(int index, Action callback)
		{
			if (index >= commands.Count)
			{
				callback();
				return;
			}
			commands[index].Execute(() => ExecuteFrom(index + 1, callback));
		}

		private void RevertFrom(int index, Action callback)
		{
			if (index < 0)
			{
				callback();
				return;
			}
			commands[index].Revert(() => RevertFrom(index - 1, callback));
		}
	}
}
