/*
 * Plays results from a linked list of pending results, front first. Each result goes to a snapshot
 * of the listeners: instant ones run at once, and async ones are queued and run one at a time. The
 * loop pauses while an async handler is outstanding and resumes when its completion callback calls
 * Continue again. Play starts the loop only when no run is active; otherwise it just appends.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Client.Results;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// Plays the server's results one by one: for each result first its instant handlers (model updates),
	/// then its async handlers (visuals) in the order they were added, each waiting for the one before to finish.
	/// A batch starts with <see cref="ResultQueueStarted"/> and ends with <see cref="ResultQueueFinished"/>.
	/// </summary>
	public class GameResultQueue
	{
		private abstract class ResultListener
		{
			/// <summary>
			/// Set on removal or Clear so that snapshotted or queued copies of the listener are
			/// skipped.
			/// </summary>
			public bool IsRemoved;

			public abstract bool IsAsync { get; }
			public abstract bool Accepts(GameResult gameResult);
			public abstract bool Matches(Delegate handler, Delegate validator);
			public abstract void Invoke(GameResult gameResult, Action onFinished);
		}

		private class ResultListener<T> : ResultListener where T : GameResult
		{
			private InstantResultHandler<T> instantHandler;
			private Action<T, Action> asyncHandler;
			private ResultValidator<T> validator;

			public ResultListener(InstantResultHandler<T> instantHandler, Action<T, Action> asyncHandler, ResultValidator<T> validator)
			{
				this.instantHandler = instantHandler;
				this.asyncHandler = asyncHandler;
				this.validator = validator;
			}

			public override bool IsAsync
			{
				get { return asyncHandler != null; }
			}

			public override bool Accepts(GameResult gameResult)
			{
				T result = gameResult as T;
				// The as-cast lets subclasses of T match too; a null validator accepts every T.
				return result != null && (validator == null || validator(result));
			}

			public override bool Matches(Delegate handler, Delegate validator)
			{
				Delegate ownHandler = IsAsync ? (Delegate)asyncHandler : instantHandler;
				// Delegate equality compares target and method; a null validator argument matches
				// a listener with any validator.
				return Equals(ownHandler, handler) && (validator == null || Equals(this.validator, validator));
			}

			public override void Invoke(GameResult gameResult, Action onFinished)
			{
				if (IsAsync)
				{
					asyncHandler((T)gameResult, onFinished);
					return;
				}
				instantHandler((T)gameResult);
				onFinished();
			}
		}

		private List<ResultListener> listeners = new List<ResultListener>();
		private LinkedList<GameResult> pendingResults = new LinkedList<GameResult>();
		private Queue<ResultListener> asyncListeners = new Queue<ResultListener>();
		private GameResult currentResult;
		/// <summary>
		/// isPlaying turns false once the queue drains and the closing marker is queued; isRunning
		/// stays true until that marker's async listeners finish.
		/// </summary>
		private bool isPlaying;
		private bool isRunning;
		private bool isWaiting;
		/// <summary>
		/// Prevents re-entry when a completion callback fires synchronously inside PlayResults.
		/// </summary>
		private bool isContinuing;
		/// <summary>
		/// Incremented by Clear so that completion callbacks created before it do nothing.
		/// </summary>
		private int runId;

		public bool IsPlaying
		{
			get { return isPlaying; }
		}

		public void AddResultListener<T>(InstantResultHandler<T> handler, ResultValidator<T> validator = null) where T : GameResult
		{
			listeners.Add(new ResultListener<T>(handler, null, validator));
		}

		public void AddResultListener<T>(Action<T, Action> handler, ResultValidator<T> validator = null) where T : GameResult
		{
			listeners.Add(new ResultListener<T>(null, handler, validator));
		}

		/// <summary>
		/// Removes the listeners with this handler; when a validator is given, only those added with it.
		/// </summary>
		public void RemoveResultListener<T>(InstantResultHandler<T> handler, ResultValidator<T> validator = null) where T : GameResult
		{
			RemoveListeners(handler, validator);
		}

		public void RemoveResultListener<T>(Action<T, Action> handler, ResultValidator<T> validator = null) where T : GameResult
		{
			RemoveListeners(handler, validator);
		}

		/// <param name="isFinalBatch">Set when these results end the match in a campaign stage.</param>
		public void Play(List<GameResult> gameResults, bool isFinalBatch)
		{
			for (int i = 0; i < gameResults.Count; i++)
			{
				pendingResults.AddLast(gameResults[i]);
			}

			// An active run reaches the appended results itself before it ends its batch.
			if (isRunning)
			{
				return;
			}

			// Even an empty list starts a batch: Started is dispatched, then Finished, and then
			// the run ends.
			StartRun();
			Continue();
		}

		/// <summary>
		/// Drops every listener and every result not played yet.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				listeners[i].IsRemoved = true;
			}
			listeners.Clear();
			pendingResults.Clear();
			asyncListeners.Clear();
			currentResult = null;
			isPlaying = false;
			isRunning = false;
			isWaiting = false;
			runId++;
		}

		private void RemoveListeners(Delegate handler, Delegate validator)
		{
			for (int i = listeners.Count - 1; i >= 0; i--)
			{
				if (listeners[i].Matches(handler, validator))
				{
					listeners[i].IsRemoved = true;
					listeners.RemoveAt(i);
				}
			}
		}

		private void StartRun()
		{
			isRunning = true;
			isPlaying = true;
			pendingResults.AddFirst(new ResultQueueStarted());
		}

		private void Continue()
		{
			if (isContinuing)
			{
				return;
			}
			isContinuing = true;

			try
			{
				PlayResults();
			}
			finally
			{
				isContinuing = false;
			}
		}

		private void PlayResults()
		{
			while (isRunning && !isWaiting)
			{
				if (asyncListeners.Count > 0)
				{
					ResultListener listener = asyncListeners.Dequeue();
					// Acceptance is checked at dequeue time, so validators see the state left by
					// earlier handlers.
					if (listener.IsRemoved || !listener.Accepts(currentResult))
					{
						continue;
					}
					isWaiting = true;
					// If the handler finishes synchronously, the callback clears isWaiting and its
					// nested Continue returns at once, so this loop carries on instead of
					// recursing.
					listener.Invoke(currentResult, CreateOnFinished());
					continue;
				}

				// Reached after the closing marker's async listeners are done; results added by
				// Play in the meantime open a new batch with a Started marker.
				if (currentResult is ResultQueueFinished)
				{
					currentResult = null;
					if (pendingResults.Count == 0)
					{
						isRunning = false;
						break;
					}
					StartRun();
				}

				if (pendingResults.Count == 0)
				{
					isPlaying = false;
					pendingResults.AddLast(new ResultQueueFinished());
				}

				currentResult = pendingResults.First.Value;
				pendingResults.RemoveFirst();

				CompositeGameResult compositeResult = currentResult as CompositeGameResult;
				if (compositeResult != null)
				{
					// Children go to the front in reverse so they play in list order right after
					// the composite; for example, children [A, B] ahead of pending [C] give [A, B,
					// C].
					for (int i = compositeResult.GameResults.Count - 1; i >= 0; i--)
					{
						pendingResults.AddFirst(compositeResult.GameResults[i]);
					}
				}

				Dispatch(currentResult);
			}
		}

		private void Dispatch(GameResult gameResult)
		{
			// Taking a snapshot means listeners added by instant handlers wait for the next
			// result; removals still apply through IsRemoved.
			List<ResultListener> listenersOfResult = new List<ResultListener>(listeners);

			for (int i = 0; i < listenersOfResult.Count; i++)
			{
				ResultListener listener = listenersOfResult[i];
				if (listener.IsAsync)
				{
					asyncListeners.Enqueue(listener);
					continue;
				}
				if (!listener.IsRemoved && listener.Accepts(gameResult))
				{
					listener.Invoke(gameResult, () => { });
				}
			}
		}

		private Action CreateOnFinished()
		{
			int run = runId;
			bool isFinished = false;
			return () =>
			{
				// Each callback counts only once, and none counts after a Clear.
				if (isFinished || run != runId)
				{
					return;
				}
				isFinished = true;
				isWaiting = false;
				Continue();
			};
		}
	}
}
