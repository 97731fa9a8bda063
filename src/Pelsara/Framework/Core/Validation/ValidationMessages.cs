using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.Core.Validation
{
	/// <summary>
	/// Messages left by a component's validation, shown with the component in the editor
	/// </summary>
	[Serializable]
	public class ValidationMessages
	{
		[SerializeField] private List<string> messages = new List<string>();

		public static ValidationMessages operator +(ValidationMessages validationMessages, string message)
		{
			if (validationMessages == null)
			{
				validationMessages = new ValidationMessages();
			}

			validationMessages.messages.Add(message);
			return validationMessages;
		}
	}
}
