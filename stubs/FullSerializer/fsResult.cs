// Stand-in for FullSerializer (FullSerializer.fsResult): success or failure of a step, with its messages.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
	public struct fsResult
	{
		private bool success;
		private List<string> messages;

		public static readonly fsResult Success = new fsResult { success = true };

		public static fsResult Fail(string message)
		{
			return new fsResult { success = false, messages = new List<string> { message } };
		}

		public static fsResult operator +(fsResult a, fsResult b)
		{
			List<string> merged = null;
			if (a.messages != null || b.messages != null)
			{
				merged = new List<string>();
				if (a.messages != null)
				{
					merged.AddRange(a.messages);
				}
				if (b.messages != null)
				{
					merged.AddRange(b.messages);
				}
			}
			return new fsResult { success = a.success && b.success, messages = merged };
		}

		public bool Failed
		{
			get { return !success; }
		}

		private bool HasWarnings
		{
			get { return success && messages != null && messages.Count > 0; }
		}

		public string FormattedMessages
		{
			get { return messages == null ? string.Empty : string.Join(",\n", messages); }
		}

		public fsResult AssertSuccessWithoutWarnings()
		{
			if (Failed || HasWarnings)
			{
				throw new Exception(FormattedMessages);
			}
			return this;
		}
	}
}
