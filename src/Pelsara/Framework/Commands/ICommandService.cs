using System;

namespace Pelsara.Framework.Commands
{
	/// <summary>
	/// Executes added commands one after the other and keeps the executed ones to revert them.
	/// </summary>
	public interface ICommandService
	{
		void AddCommand(ICommand command);

		/// <summary>
		/// Executes the next command, or all waiting commands when <paramref name="autoMoveNext"/> is set, then calls back.
		/// </summary>
		void Execute(bool autoMoveNext, Action callback);

		/// <summary>
		/// Reverts the last executed command, or all of them when <paramref name="autoMoveNext"/> is set, then calls back.
		/// </summary>
		void Revert(bool autoMoveNext, Action callback);

		void ClearRevertQueue();
	}
}
