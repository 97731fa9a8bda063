/*
 * Lists three event kinds: CONNECT, DISCONNECT and RECONNECT_END.
 */
namespace Primus
{
  public enum PrimusEventType
  {
    CONNECT,
    DISCONNECT,
    RECONNECT_END
  }
}
