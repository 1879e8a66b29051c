/*
 * A SmartStack element that remembers the stack it is in (null when not in one); the callbacks do
 * nothing more unless overridden.
 */
namespace MideTra.Collections
{
    public abstract class AbstractSmartStackElement : ISmartStackElement
    {
        public object Stack { get; private set; }

        public virtual void OnPushed(object stack)
        {
            Stack = stack;
        }

        public virtual void OnPopped()
        {
            Stack = null;
        }

        public virtual void OnActivated()
        {
        }

        public virtual void OnDeactivated()
        {
        }
    }
}
