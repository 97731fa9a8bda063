/*
 * Request failure that carries an ErrorCode and a StatusCode, with the response text or error
 * message as its message.
 */
using System;

namespace Pelsara.Pangaea.Client.Requests
{
	public class RequestException : Exception
	{
		public ErrorCode ErrorCode { get; private set; }

		public StatusCode Type { get; private set; }

		public RequestException(ErrorCode errorCode, StatusCode type, string message)
			: base(message)
		{
			ErrorCode = errorCode;
			Type = type;
		}
	}
}
