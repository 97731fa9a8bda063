/*
 * Base class for machine transitions. The machine calls FireInOldState before it switches state
 * and FireInNewState after, and each call raises its start or end event if any handlers are
 * attached.
 */
using System;

namespace Pelsara.Mirage.StateMachine
{
	public abstract class Transition
	{
		public event Action OnStartTransitionEvent;
		public event Action OnEndTransitionEvent;

		protected Transition()
		{
		}

		public void FireInOldState()
		{
			DispatchOnFireInOldStateEvent();
		}

		protected void DispatchOnFireInOldStateEvent()
		{
			if(OnStartTransitionEvent != null)
			{
				OnStartTransitionEvent();
			}
		}
		
		public void FireInNewState()
		{
			DispatchOnFireInNewStateEvent();
		}

		protected void DispatchOnFireInNewStateEvent()
		{
			if(OnEndTransitionEvent != null)
			{
				OnEndTransitionEvent();
			}
		}
	}
}
