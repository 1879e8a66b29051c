/*
 * Screen whose push and pop hooks only defer to the base class.
 */
namespace Game.Screens
{
    internal class GSServicesInitialized : GSBase
    {
        public override void OnPushed(object stack)
        {
            base.OnPushed(stack);
        }

        public override void OnPopped()
        {
            base.OnPopped();
        }
    }
}
