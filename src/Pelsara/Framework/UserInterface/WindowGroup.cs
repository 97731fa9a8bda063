/*
 * Exposes the registered WindowGroups collection, fetched from EnumRegistry by a fixed key on
 * first access and cached statically for later reads.
 */
using Pelsara.Framework.Enums;

namespace Pelsara.Framework.UserInterface
{
    public class WindowGroup : EnumItem
    {
        private static WindowGroups values;

        public static WindowGroups Values
        {
            get
            {
                if (values == null)
                {
                    values = (WindowGroups) EnumRegistry.GetEnum("cf8f24e720aad474e8538c8b3dbcce4a");
                }

                return values;
            }
        }
    }
}
