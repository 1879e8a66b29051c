// Stand-in for Unity IAP billing: sets up the store. Setup succeeds on the next frame with the asked
// products, owned those that were bought before; a purchase then fails (PurchasingUnavailable) unless
// StandInBilling.Paid is on, in which case it is processed and the product is owned from then on.
// A restore reports the products bought, and fails when there are none.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.definitions.Select(d => new Product(d) { purchased = StandInBilling.WasBought(d.id) }).ToList());
			Store.Later(() => listener.OnInitialized(store, store));
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener _listener;
			private readonly List<Product> _products;
			private static int _transactions;

			public Store(IStoreListener listener, List<Product> products)
			{
				_listener = listener;
				_products = products;
			}

			// Store answers arrive on a later frame, as from a real store.
			internal static void Later(Action action)
			{
				LeanTween.delayedCall(0f, action).setIgnoreTimeScale(true);
			}

			public ProductCollection products { get { return new ProductCollection(_products); } }

			public void InitiatePurchase(Product product)
			{
				if (product == null) { return; }
				Later(() => {
					if (!StandInBilling.Paid)
					{
						_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
						return;
					}
					product.purchased = true;
					product.transaction = "standin." + product.definition.id + "." + (++_transactions);
					StandInBilling.Keep(product.definition.id);
					_listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}

			public void InitiatePurchase(string productId)
			{
				InitiatePurchase(_products.FirstOrDefault(p => p.definition.id == productId));
			}

			public void ConfirmPendingPurchase(Product product)
			{
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				Later(() => {
					var bought = _products.Where(p => p.hasReceipt).ToList();
					foreach (var p in bought) { _listener.ProcessPurchase(new PurchaseEventArgs(p)); }
					callback(bought.Count > 0);
				});
			}
		}
	}
}
