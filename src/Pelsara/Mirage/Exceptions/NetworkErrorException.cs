/*
 * Exception for a network error. Its message has the form "[code]: message", so code 42 with text
 * "x" gives "[42]: x". The code is mapped to a NetworkErrorType, and any value that is not defined
 * in the enum becomes UNKNOWN.
 */
using System;

namespace Pelsara.Mirage.Exceptions
{
  public class NetworkErrorException : Exception
  {
    public NetworkErrorType errorType;

    public NetworkErrorException(int errorCode, string errorMessage)
        : base("[" + errorCode + "]: " + errorMessage)
    {
      if (Enum.IsDefined(typeof(NetworkErrorType), errorCode))
      {
        errorType = (NetworkErrorType)errorCode;
      }
      else
      {
        errorType = NetworkErrorType.UNKNOWN;
      }
    }

  }
}
