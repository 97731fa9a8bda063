/*
 * Inspector property attribute describing a help box: message text, an icon kind and a line count,
 * which defaults to two when not given.
 */
#region Using directives

using UnityEngine;

#endregion

namespace Pelsara.Framework.Attributes
{
	public class HelpBoxAttribute : PropertyAttribute
	{
		public enum MessageIconType {
			None,
			Info,
			Warning,
			Error
		}

		/// <summary>
		/// Line count used by both constructors that omit one.
		/// </summary>
		private const int DEFAULT_LINE_COUNT = 2;

		protected string message;
		protected MessageIconType messageType;
		protected int lineCount;


		public HelpBoxAttribute(string message, MessageIconType messageType, int lineCount)
		{
			this.message = message;
			this.messageType = messageType;
			this.lineCount = lineCount;
		}

		public HelpBoxAttribute(string message, MessageIconType messageType)
		{
			this.message = message;
			this.messageType = messageType;
			this.lineCount = DEFAULT_LINE_COUNT;
		}

		/// <summary>
		/// The icon-only form leaves the message null and uses the default line count.
		/// </summary>
		public HelpBoxAttribute(MessageIconType messageType)
		{
			this.message = null;
			this.messageType = messageType;
			this.lineCount = DEFAULT_LINE_COUNT;
		}

		public string Message
		{
			get { return this.message; }
		}

		public MessageIconType MessageType
		{
			get { return this.messageType; }
		}

		public int LineCount
		{
			get { return this.lineCount; }
		}
	}
}
