/*
 * The game's side of the billing store. It asks the store for one non-consumable product per
 * pack of the settings (product id: the pack's name in lower case, e.g. "ephotels") and reads
 * ownership only from the store's receipts: a pack is owned when its product, or the bundle that
 * holds it (AllEPs for expansions, AllCPs for content packs), has a receipt. Until the store is
 * set up nothing is owned and purchases fail.
 */
using System;
using System.Collections.Generic;
using Game.Services.Settings;
using UnityEngine.Purchasing;

namespace Game.Services.Platform
{
    /// <summary>
    /// Ownership checks and purchases go through the store controller, which the handler receives
    /// only when OnInitialized runs. Until then every check and purchase answers as if the store
    /// were absent. IAPService creates the handler and passes itself in, so the handler can invoke
    /// its initialization and purchase listeners. Only one purchase may wait at a time: its
    /// callback is kept until ProcessPurchase or OnPurchaseFailed calls FinishPurchase, which
    /// answers that callback and then the listeners. Restoring is offered only when the store
    /// provides the Apple extension.
    /// </summary>
    public class IAPHandler : IStoreListener
    {
        private IAPService _service;
        private List<IAPDefinition> _iaps;
        private IStoreController _controller;
        private IExtensionProvider _extensions;
        private Action<bool> _pendingPurchase;

        public IAPHandler(IAPService service)
        {
            _service = service;
        }

        public static string GetProductId(PackID pack)
        {
            // Registering, looking up and buying all use this same conversion, so the three stay
            // in step.
            return pack.ToString().ToLowerInvariant();
        }

        public void Initialize(List<IAPDefinition> iaps)
        {
            _iaps = iaps;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var iap in iaps)
            {
                builder.AddProduct(GetProductId(iap.pack), ProductType.NonConsumable);
            }
            // Setup finishes later through OnInitialized or OnInitializeFailed. Until then
            // _controller is null.
            UnityPurchasing.Initialize(this, builder);
        }

        public void Release()
        {
            _controller = null;
            _extensions = null;
            _pendingPurchase = null;
            _service = null;
        }

        // ownership ...............................

        private bool HasReceipt(PackID pack)
        {
            if (_controller == null)
            {
                return false;
            }
            // WithID gives null for an id that was not registered in Initialize. So a bundle pack
            // such as AllEPs has a receipt only if it was in the list given to Initialize.
            var product = _controller.products.WithID(GetProductId(pack));
            return product != null && product.hasReceipt;
        }

        public bool IsOwned(PackID pack)
        {
            if (pack == PackID.None)
            {
                return true; // the base game
            }
            if (HasReceipt(pack))
            {
                return true;
            }
            // The pack's definition type decides which bundle to check. A pack with no definition,
            // or with a type other than EP or CP, gets no bundle check and is not owned.
            var def = _iaps != null ? _iaps.Find(iap => iap.pack == pack) : null;
            if (def != null && def.type == IAPDefinition.Type.EP)
            {
                return HasReceipt(PackID.AllEPs);
            }
            if (def != null && def.type == IAPDefinition.Type.CP)
            {
                return HasReceipt(PackID.AllCPs);
            }
            return false;
        }

        // purchases ...............................

        /// <summary>
        /// Buys the pack's product; the callback (and then OnHandlerPurchase) gets the result.
        /// </summary>
        public void Purchase(PackID pack, Action<bool> callback)
        {
            // A second purchase is refused with false while one is still waiting. This keeps the
            // single stored callback from being overwritten before the store answers.
            if (_controller == null || _pendingPurchase != null)
            {
                Logger.Warning("Purchase not possible now: " + pack);
                callback(false);
                return;
            }
            _pendingPurchase = callback;
            _controller.InitiatePurchase(GetProductId(pack));
        }

        public bool IsRestoreSupported
        {
            get { return _extensions != null && _extensions.GetExtension<IAppleExtensions>() != null; }
        }

        public void RestorePurchases(Action<bool> callback)
        {
            if (!IsRestoreSupported)
            {
                callback(false);
                return;
            }
            _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(callback);
        }

        private void FinishPurchase(bool success)
        {
            // The field is cleared before the callback runs, so the callback can start another
            // purchase without being refused as pending.
            var callback = _pendingPurchase;
            _pendingPurchase = null;
            if (callback != null)
            {
                callback(success);
            }
            if (_service != null)
            {
                _service.OnHandlerPurchase.Invoke(success);
            }
        }

        // IStoreListener ..........................

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            Logger.Log("Store initialized");
            if (_service != null)
            {
                _service.OnHandlerInitialization.Invoke();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // _controller stays null after a failure, so only PackID.None counts as owned and
            // every purchase is refused at once.
            Logger.Warning("Store initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Logger.Log("Purchased " + e.purchasedProduct.definition.id);
            // The waiting callback gets success whichever product was processed. When no purchase
            // is waiting, only the service's listeners are told.
            FinishPurchase(true);
            // Complete tells the store that this purchase needs no further confirmation from the
            // game.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Logger.Warning("Purchase of " + (product != null ? product.definition.id : "?") + " failed: " + reason);
            FinishPurchase(false);
        }
    }
}
