/*
 * Exposes the screen's stack as a GameScreenService, or null when it is another type.
 */
using Game.Services.Screens;
using MideTra.Collections;

namespace Game.Screens
{
    public class GSBase : AbstractSmartStackElement
    {
        public GameScreenService service
        {
            get { return Stack as GameScreenService; }
        }
    }
}
