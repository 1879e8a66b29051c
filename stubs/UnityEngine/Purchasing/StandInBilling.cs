// Stand-in for Unity IAP billing: the switch that says whether the store takes payments. Off, as in
// every run of the game: nothing is owned and every purchase fails. Only tests set it on; then a
// purchase succeeds, and the store keeps what was bought for the device (the folder
// Application.persistentDataPath) while the program runs, as it keeps the receipts of an account.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class StandInBilling
	{
		public static bool Paid;

		static readonly HashSet<string> s_bought = new HashSet<string>();

		internal static bool WasBought(string id) { return s_bought.Contains(Application.persistentDataPath + "/" + id); }

		internal static void Keep(string id) { s_bought.Add(Application.persistentDataPath + "/" + id); }
	}
}
