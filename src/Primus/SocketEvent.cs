/*
 * Pairs an integer event type code with its JSON payload.
 */
namespace Primus
{
  public class SocketEvent
  {
    public int type;
    public JSONObject data;

    public SocketEvent(int type, JSONObject data)
    {
      this.type = type;
      this.data = data;
    }
  }
}
