/*
 * Outgoing socket message: a subclass gives its type id and fills data, which the client sends as
 * the frame's data field.
 */
using Primus;

namespace Pelsara.Primus.Messages
{
	public abstract class BaseSocketMessage
	{
		protected JSONObject data = new JSONObject();

		public abstract int MessageTypeID { get; }

		public JSONObject Data => data;
	}
}
