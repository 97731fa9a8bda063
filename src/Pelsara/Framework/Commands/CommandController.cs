using System;
using System.Collections.Generic;

namespace Pelsara.Framework.Commands
{
	/// <summary>
	/// Runs commands in the order they were added, one at a time: a command starts when the one before has called back.
	/// Commands added while others run are executed after them, and every waiting caller is called back at the end.
	/// </summary>
	public class CommandController : ICommandService
	{
		private readonly LinkedList<ICommand> waitingCommands = new LinkedList<ICommand>();
		private readonly Stack<ICommand> executedCommands = new Stack<ICommand>();
		private readonly List<Action> finishedCallbacks = new List<Action>();
		private bool running;
		private bool autoMoveNext;

		public void AddCommand(ICommand command)
		{
			waitingCommands.AddLast(command);
		}

		public void Execute(bool autoMoveNext, Action callback)
		{
			Run(autoMoveNext, callback, ExecuteNext);
		}

		public void Revert(bool autoMoveNext, Action callback)
		{
			Run(autoMoveNext, callback, RevertLast);
		}

		public void ClearRevertQueue()
		{
			executedCommands.Clear();
		}

		private void Run(bool autoMoveNext, Action callback, Action step)
		{
			if (callback != null)
			{
				finishedCallbacks.Add(callback);
			}
			this.autoMoveNext |= autoMoveNext;
			if (running)
			{
				return;
			}
			running = true;
			step();
		}

		private void ExecuteNext()
		{
			if (waitingCommands.Count == 0)
			{
				Finish();
				return;
			}

			ICommand command = waitingCommands.First.Value;
			waitingCommands.RemoveFirst();
			command.Execute(() =>
			{
				executedCommands.Push(command);
				Continue(ExecuteNext);
			});
		}

		private void RevertLast()
		{
			if (executedCommands.Count == 0)
			{
				Finish();
				return;
			}

			ICommand command = executedCommands.Pop();
			command.Revert(() =>
			{
				waitingCommands.AddFirst(command);
				Continue(RevertLast);
			});
		}

		private void Continue(Action step)
		{
			if (autoMoveNext)
			{
				step();
			}
			else
			{
				Finish();
			}
		}

		private void Finish()
		{
			running = false;
			autoMoveNext = false;
			Action[] callbacks = finishedCallbacks.ToArray();
			finishedCallbacks.Clear();
			for (int i = 0; i < callbacks.Length; i++)
			{
				callbacks[i]();
			}
		}
	}
}
