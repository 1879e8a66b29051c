/*
 * In-app purchases: owns the store handler, and tells listeners when the store is ready and how a
 * purchase went. The core game is locked only in a demo build until the Demo pack is owned.
 */
using MideTra.Util;

namespace Game.Services.Platform
{
    public class IAPService : MideTra.Services.IService
    {
        public IAPHandler handler { get; private set; }

        /// <summary>
        /// Invoked once the store is set up and ownership can be asked.
        /// </summary>
        public Listeners OnHandlerInitialization { get; private set; }

        /// <summary>
        /// Invoked after every purchase (and restored purchase) with whether it succeeded.
        /// </summary>
        public Listeners<bool> OnHandlerPurchase { get; private set; }

        public void Initialize()
        {
            OnHandlerInitialization = new Listeners();
            OnHandlerPurchase = new Listeners<bool>();
            handler = new IAPHandler(this);
            handler.Initialize(Game.serv.globals.settings.platform.iaps);
        }

        public void Release()
        {
            handler.Release();
            handler = null;
            OnHandlerPurchase.Clear();
            OnHandlerInitialization.Clear();
        }

        public bool IsCoreGameLocked()
        {
            return GameSettings.IsDemoBuild && !handler.IsOwned(PackID.Demo);
        }
    }
}
