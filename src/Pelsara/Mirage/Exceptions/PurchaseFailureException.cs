/*
 * Exception that wraps a Unity IAP purchase failure reason and uses the reason's enum name as its
 * message.
 */
using System;
using UnityEngine.Purchasing;

namespace Pelsara.Mirage.Exceptions
{
  public class PurchaseFailureException : Exception
  {
    public PurchaseFailureReason reason;

    public PurchaseFailureException(PurchaseFailureReason failureReason)
        : base(failureReason.ToString())
    {
      reason = failureReason;
    }
  }
}
