/*
 * TrialsTimer writes the remaining trials time into a Text component on its own GameObject, as a
 * phrase such as "FOR 1 WEEK, 2 DAYS, 0 HOUR". It finds the Text when the window initializes, and
 * UpdateTimer rebuilds the whole string from the trials service's RemainingTime on each call. When
 * the window hides, any running update routine is stopped and cleared.
 */
namespace Pelsara.Mirage.UI.Widgets.Trials
{
	using Framework.Core.ServiceLocator;
	using Framework.Routines;
	using Framework.UserInterface;
	using Multiplayer.Trials;
	using UnityEngine;
	using UnityEngine.UI;

	public class TrialsTimer : MonoBehaviour, IOnWindowHide, IOnWindowInitialized, IOnWindowShow
	{
		#region Fields

		private Routine updateRoutine;
		private ServiceReference<ITrialsService> trialsService = new ServiceReference<ITrialsService>();
		private Text remainingTimeText;

		#endregion

		#region Methods

		public void OnWindowInitialized(Window window)
		{
			// The Text has to sit on the same GameObject as this component.
			remainingTimeText = GetComponent<Text>();
		}

		public void OnWindowShow()
		{
		}

		public void OnWindowHide()
		{
			// The field is set to null after stopping, so hiding the window again is harmless.
			if(updateRoutine != null)
			{
				updateRoutine.Stop();
				updateRoutine = null;
			}
		}

		/// <summary>
		/// Writes at most three units, largest first. For example, 9 days, 0 hours and 5 minutes
		/// gives weeks 1 and days 2; hours 0 is still written because a unit came before it, and
		/// then the limit of three stops the minutes.
		/// </summary>
		private void UpdateTimer()
		{
			var timeRemaining = trialsService.Reference.RemainingTime;
			var parts = 0;

			remainingTimeText.text = "FOR ";

			// Whole weeks are taken out of the day count, and the remainder becomes the day figure
			// below.
			var weeks = timeRemaining.Days / 7;
			if(weeks > 0 && parts < 3)
			{
				remainingTimeText.text += string.Format("{0} WEEK", weeks);
				// "S" is added only for values above 1, so both 0 and 1 read as singular.
				remainingTimeText.text += weeks > 1 ? "S" : string.Empty;

				++parts;
			}

			var days = timeRemaining.Days % 7;
			// Once a larger unit has been written, each smaller unit is written too, even at zero,
			// so the output never skips a unit. If every unit is zero, the text stays "FOR ".
			if(parts > 0 || days > 0)
			{
				if(parts < 3)
				{
					remainingTimeText.text += parts > 0 ? ", " : string.Empty;
					remainingTimeText.text += string.Format("{0} DAY", days);
					remainingTimeText.text += days > 1 ? "S" : string.Empty;

					++parts;
				}
			}

			var hours = timeRemaining.Hours % 24;
			if(parts > 0 || hours > 0)
			{
				if(parts < 3)
				{
					remainingTimeText.text += parts > 0 ? ", " : string.Empty;
					remainingTimeText.text += string.Format("{0} HOUR", hours);
					remainingTimeText.text += hours > 1 ? "S" : string.Empty;

					++parts;
				}
			}

			var minutes = timeRemaining.Minutes % 60;
			if(parts > 0 || minutes > 0)
			{
				if(parts < 3)
				{
					remainingTimeText.text += parts > 0 ? ", " : string.Empty;
					remainingTimeText.text += string.Format("{0} MINUTE", minutes);
					remainingTimeText.text += minutes > 1 ? "S" : string.Empty;

					++parts;
				}
			}

			var seconds = timeRemaining.Seconds % 60;
			if(parts > 0 || seconds > 0)
			{
				if(parts < 3)
				{
					remainingTimeText.text += parts > 0 ? ", " : string.Empty;
					remainingTimeText.text += string.Format("{0} SECOND", seconds);
					remainingTimeText.text += seconds > 1 ? "S" : string.Empty;

					++parts;
				}
			}
		}

		#endregion
	}
}
