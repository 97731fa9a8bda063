/*
 * Abstract service reporter that adds a second registration hook, `RegisterEditorServices`, which
 * subclasses can override to put more services into a locator. By default the hook does nothing.
 */
namespace Pelsara.Framework.Core.ServiceLocator
{
    public abstract class ExtendedServiceReporter : BaseServiceReporter
    {
        protected ExtendedServiceReporter() : base()
        {
        }

        public virtual void RegisterEditorServices(ServiceLocator locator)
        {
        }
    }
}
