/*
 * Stops a routine only if it is non-null and not yet ended, so repeated or null calls do nothing.
 */
namespace Pelsara.Framework.Routines
{
  public static class RoutineExtensions
  {
    public static void Kill(this Routine routine)
    {
      if (routine != null && !routine.Ended)
      {
        routine.Stop();
      }
    }
  }
}
