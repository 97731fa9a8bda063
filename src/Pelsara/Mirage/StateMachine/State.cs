/*
 * Base class for machine states. Enter and Exit first raise their public event and then run the
 * overridable hook. The machine updates IsCurrentState after those calls.
 */
using System;

namespace Pelsara.Mirage.StateMachine
{
	public abstract class State
	{
		public event Action OnEnterEvent;
		public event Action OnExitEvent;

		public bool IsCurrentState { get; internal set; }

		protected State()
		{
		}

		public void Enter()
		{
			DispatchOnEnterEvent();
			EnterState();
		}

		protected virtual void EnterState ()
		{
			
		}

		public void Exit()
		{
			DispatchOnExitEvent();
			ExitState();
		}
		
		protected virtual void ExitState ()
		{
		}

		protected void DispatchOnEnterEvent()
		{
			if(OnEnterEvent != null)
			{
				OnEnterEvent();
			}
		}

		protected void DispatchOnExitEvent()
		{
			if(OnExitEvent != null)
			{
				OnExitEvent();
			}
		}
	}
}
