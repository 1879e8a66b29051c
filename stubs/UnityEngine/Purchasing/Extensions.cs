// Stand-in for Unity IAP billing: the store extensions. The Apple one restores purchases; with
// nothing bought there is nothing to restore and the restore reports failure.
namespace UnityEngine.Purchasing
{
	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(System.Action<bool> callback);
	}
}
