// Stand-in for Unity IAP billing: the switch that says whether the store takes payments. Off, as in
// every run of the game: nothing is owned and every purchase fails. Only tests set it on; then
// purchases succeed and the store's non-consumable products count as owned.
namespace UnityEngine.Purchasing
{
	public static class StandInBilling
	{
		public static bool Paid;
	}
}
