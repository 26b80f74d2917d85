/*
 * Base for control view models, combining ModelBase's change notification with an IResolver
 * supplied through the constructor.
 */
using Talrarel.Framework.Ioc;

namespace Talrarel.Framework.UI
{
    public abstract class ControlModelBase : ModelBase, IControlModel
    {
        protected ControlModelBase(IResolver resolver)
        {
            Resolver = resolver;
        }
        public IResolver Resolver { get; private set; }
    }
}
