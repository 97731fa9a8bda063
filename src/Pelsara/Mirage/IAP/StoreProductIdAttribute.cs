/*
 * Inspector attribute that passes its field name and flag unchanged to ReadOnlyAttribute.
 */
using UnityEngine;
using Pelsara.Framework.Attributes;

namespace Pelsara.Mirage.IAP
{
    public class StoreProductIdAttribute : ReadOnlyAttribute
    {
        public StoreProductIdAttribute(string dependingOnField, bool whenTrue) : base (dependingOnField, whenTrue)
        {
        }
    }
}
