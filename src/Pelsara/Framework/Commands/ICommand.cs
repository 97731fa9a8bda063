using System;

namespace Pelsara.Framework.Commands
{
	/// <summary>
	/// An action that can be done and undone; each calls back when it has finished.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// The callback marks completion, which may come after Execute has returned.
		/// </summary>
		void Execute(Action callback);

		void Revert(Action callback);
	}
}
