/*
 * Wraps the JSON payload of a Primus event in one public field.
 */
namespace Primus
{
  public class PrimusEvent
  {
    public JSONObject data;

    public PrimusEvent(JSONObject data)
    {
      this.data = data;
    }
  }
}
