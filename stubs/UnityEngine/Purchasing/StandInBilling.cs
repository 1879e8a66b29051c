// Stand-in for Unity IAP billing: the switch that says whether the store takes payments. Off, as in
// every run of the game: nothing is owned and every purchase fails. Only tests set it on; then a
// purchase succeeds, and what was bought is kept in the file Purchases.txt in
// Application.persistentDataPath (one product id a line), as the device keeps its receipts.
using System.IO;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public static class StandInBilling
	{
		public static bool Paid;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Purchases.txt"); } }

		internal static bool WasBought(string id) { return File.Exists(FilePath) && File.ReadAllLines(FilePath).Contains(id); }

		internal static void Keep(string id) { File.AppendAllLines(FilePath, new[] { id }); }
	}
}
