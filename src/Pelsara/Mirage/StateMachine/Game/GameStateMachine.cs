/*
 * Defines the game's top-level flow as a state machine of start-up, menu, gameplay and game over.
 * The states and transitions are marker types with no behaviour of their own. The base machine
 * creates one instance of each, and the constructor here wires which transition leads from which
 * state to which.
 */
using System;
using Pelsara.Mirage.StateMachine.Game;

namespace Pelsara.Mirage.StateMachine.Game
{
	public class GameState : State
	{
	}

	public class GameStateMachine : StateMachine<GameState, GameTransition>
	{
		/// <summary>
		/// Field initializers run before the base constructor, so this is already set when the base
		/// constructor reads InitialState.
		/// </summary>
		readonly Type initialState = typeof(StartUpGameState);

		/// <summary>
		/// Win and lose both lead to game over, and reset returns to the menu from gameplay or game
		/// over. Any other transition from a registered state makes DoTransition throw.
		/// </summary>
		public GameStateMachine ()
		{
			CreateTransition<StartUpGameState, StartUpTransition, MenuGameState>();
			CreateTransition<MenuGameState, StartGameTransition, GameplayState>();
			CreateTransition<GameplayState, WinGameTransition, GameOverGameState>();
			CreateTransition<GameplayState, LoseGameTransition, GameOverGameState>();
			CreateTransition<GameplayState, ResetGameTransition, MenuGameState>();
			CreateTransition<GameOverGameState, ResetGameTransition, MenuGameState>();
		}

		protected override Type InitialState {
			get {
				return initialState;
			}
		}
	}

	public class GameTransition : Transition
	{

	}
}

namespace Pelsara.Mirage.StateMachine.Game
{
	public class GameOverGameState : GameState
	{
	}

	public class MenuGameState : GameState
	{
	}

	public class GameplayState : GameState
	{
	}

	public class StartUpGameState : GameState
	{
	}


}

namespace Pelsara.Mirage.StateMachine.Game
{
	public class LoseGameTransition : GameTransition
	{
	}

	public class ResetGameTransition : GameTransition
	{
	}

	public class StartGameTransition : GameTransition
	{
	}

	public class StartUpTransition : GameTransition
	{
	}

	public class WinGameTransition : GameTransition
	{
	}

}
