/*
 * A generic finite state machine whose states and transitions are single instances, created by
 * reflection from each subclass of the state and transition types in the assembly that declares
 * this class. Subclasses register (from-state, transition, to-state) triples with CreateTransition
 * and name the start state through InitialState. The constructor builds the instances, creates an
 * empty transition table and enters the initial state. DoTransition looks up the current state's
 * table, exits the old state, fires the transition's start and end events around the switch, and
 * then enters the new state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelsara.Mirage.StateMachine
{
	public abstract class StateMachine<TState, TTransition> where TState : State, new() where TTransition : Transition, new()
	{
		const string INVALID_TRANSITION = "Cannot do transition '{0}' from current state '{1}'";

		Dictionary<TState, Dictionary<TTransition, TState>> transitions;

		Dictionary<Type, TState> stateObjects = new Dictionary<Type, TState>();
		Dictionary<Type, TTransition> transitionObjects = new Dictionary<Type, TTransition>();

		TState currentState;
		TState previousState;

		public StateMachine()
		{
			CreateStates();
			CreateTransitions();

			// This table must exist before a subclass constructor calls CreateTransition, and that
			// constructor runs only after this one finishes.
			transitions = new Dictionary<TState, Dictionary<TTransition, TState>>();

			SetInitialState();
		}

		protected abstract Type InitialState{ get;}

		public TState CurrentState { get { return currentState; } }
		
		void CreateStates()
		{
			// Only this assembly is scanned, and each matching type must be concrete with a
			// parameterless constructor or Activator throws.
			var assembly = Assembly.GetAssembly (typeof(StateMachine<TState, TTransition>));
			var allTypes = assembly.GetTypes();

			foreach (var type in allTypes)
			{
				if(typeof(TState).IsAssignableFrom(type) && typeof(TState) != type)
				{
					var instance = Activator.CreateInstance(type);
					var state = instance as TState;
					stateObjects.Add(type, state);
				}
			}
		}

		void CreateTransitions()
		{
			var assembly = Assembly.GetAssembly (typeof(StateMachine<TState, TTransition>));
			var allTypes = assembly.GetTypes();
			
			foreach (var type in allTypes)
			{
				if(typeof(TTransition).IsAssignableFrom(type) && typeof(TTransition) != type)
				{
					var instance = Activator.CreateInstance(type);
					var transition = instance as TTransition;
					transitionObjects.Add(type, transition);
				}
			}
		}

		public void Reset()
		{
			SetInitialState ();
		}

		private void SetInitialState()
		{
			if(currentState != null)
			{
				currentState.Exit();
				currentState.IsCurrentState = false;
			}

			// previousState is set to the initial state as well, so it is non-null after
			// construction.
			var state = GetState<TState>(InitialState);
			previousState = state;
			currentState = state;
			currentState.Enter ();
			currentState.IsCurrentState = true;
		}
		
		public T GetState<T>() where T : TState
		{
			return GetState<T>(typeof(T));
		}
		
		T GetState<T>(Type stateType) where T : TState
		{
			return stateObjects [stateType] as T;
		}

		public T GetTransition<T>() where T : TTransition
		{
			return transitionObjects [typeof(T)] as T;
		}
		
		protected void CreateTransition<T, U, V>() where T : TState where U : TTransition where V : TState
		{
			var currentState = GetState<T>();
			var transition = GetTransition<U>();
			var resultState = GetState<V>();

			if(!transitions.ContainsKey(currentState))
			{
				transitions.Add(currentState, new Dictionary<TTransition, TState>());
			}
			
			var transitionsFromState = transitions[currentState];

			// Registering the same transition twice from one state makes Dictionary.Add throw.
			transitionsFromState.Add(transition, resultState);
		}

		public virtual void DoTransition<T>() where T : TTransition
		{
			var transition = GetTransition<T>();

			// A state with no registered transitions has no entry here, so the indexer throws
			// KeyNotFoundException instead of the InvalidOperationException below.
			var transitionsFromState = transitions[currentState];

			if(!transitionsFromState.ContainsKey(transition))
			{
				throw new InvalidOperationException(String.Format(INVALID_TRANSITION, typeof(T), currentState));
			}

			currentState.Exit();
			previousState = currentState;

			transition.FireInOldState();

			currentState = transitionsFromState[transition];

			transition.FireInNewState();

			currentState.Enter();
			
			// The flags change only after Enter, so during the new state's Enter its
			// IsCurrentState is still false.
			previousState.IsCurrentState = false;
			currentState.IsCurrentState = true;
		}
	}
}
