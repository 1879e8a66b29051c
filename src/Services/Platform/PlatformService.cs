/*
 * The game platform (sign-in and achievements): owns the platform handler, which tries a silent
 * sign-in at start, and tells listeners each time a sign-in attempt ends (success, silent).
 */
using MideTra.Util;

namespace Game.Services.Platform
{
    public class PlatformService : MideTra.Services.IService
    {
        public PlatformHandler handler { get; private set; }

        public Listeners<bool, bool> OnHandlerActivation { get; private set; }

        public void Initialize()
        {
            OnHandlerActivation = new Listeners<bool, bool>();
            handler = new PlatformHandler(this);
            handler.Initialize();
        }

        public void Release()
        {
            handler.Release();
            handler = null;
            OnHandlerActivation.Clear();
        }

        /// <summary>
        /// Would ask the player to rate the game in the platform's store; the platform of this
        /// build has no store review prompt, so nothing is shown.
        /// </summary>
        public void TryRateApp()
        {
        }
    }
}
