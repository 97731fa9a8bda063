/*
 * Attribute that tags a type with a game result type string, set in the constructor and read
 * through ResultType.
 */
using System;

namespace Pelsara.Mirage
{
  public class GameResultTypeForSerializedTypeAttribute : Attribute
  {
    private string resultType;
    
    public GameResultTypeForSerializedTypeAttribute(string resultType)
    {
      this.resultType = resultType;
    }

    public string ResultType
    {
      get
      {
        return resultType;
      }
    }
  }
}
