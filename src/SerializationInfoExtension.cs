/*
 * Reads from SerializationInfo without throwing on missing entries. GetValueSafe scans the entries
 * for a name and returns the value only if it is of type T; otherwise it returns default and
 * false. GetListSafe reads a T array that way and wraps it in a list. AddList stores a list as an
 * array, which is the form GetListSafe reads back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

public static class SerializationInfoExtension
{
  public static bool GetValueSafe<T>(this SerializationInfo info, string id, out T result)
  {
    SerializationInfoEnumerator enumerator = info.GetEnumerator();
    while(enumerator.MoveNext())
    {
      if(enumerator.Name == id)
      {
        if(enumerator.Current.Value is T)
        {
          result = (T)enumerator.Current.Value;
          return true;
        }

        // The name matched but the value is not a T, which includes a null value, so the search
        // stops and returns false.
        break;
      }
    }

    result = default(T);
    return false;
  }

  public static bool GetListSafe<T>(this SerializationInfo info, string id, out List<T> result)
  {
    T[] resultValue = null;
    if(info.GetValueSafe(id, out resultValue))
    {
      result = new List<T>(resultValue);
      return true;
    }

    result = new List<T>();
    return false;
  }

  public static void AddList<T>(this SerializationInfo info, string id, List<T> list)
  {
    info.AddValue(id, list.ToArray());
  }
}
