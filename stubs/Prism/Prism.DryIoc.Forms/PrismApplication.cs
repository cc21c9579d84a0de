// Stand-in for Prism.DryIoc.Forms (no registry serves Prism): the application base class whose
// container is the one of the Prism.Forms stand-in.
using Prism.Ioc;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null) : base(platformInitializer)
        {
        }
    }
}
