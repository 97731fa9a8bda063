using System;
using UnityEngine;

namespace Pelsara.Framework.Commands
{
	/// <summary>
	/// A command that only logs its message, to test command services.
	/// </summary>
	public class LogCommand : ICommand
	{
		private readonly string message;

		public LogCommand(string message)
		{
			this.message = message;
		}

		public void Execute(Action callback)
		{
			Debug.Log(message);
			callback();
		}

		public void Revert(Action callback)
		{
			Debug.Log("Revert " + message);
			callback();
		}
	}
}
