/*
 * An element of a SmartStack, told when it is pushed and popped, and when it becomes the top
 * (activated) or stops being the top (deactivated).
 */
namespace MideTra.Collections
{
    public interface ISmartStackElement
    {
        void OnPushed(object stack);
        void OnPopped();
        void OnActivated();
        void OnDeactivated();
    }
}
