// Stand-in for Unity IAP billing: a product of the store. It has a receipt (is owned) only once bought.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal bool purchased;
		internal string transaction;

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata("", definition.id, "", "", 0m);
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }

		public bool hasReceipt
		{
			get { return purchased; }
		}

		public string transactionID { get { return hasReceipt ? (transaction ?? "standin." + definition.id) : null; } }

		public string receipt
		{
			get
			{
				if (!hasReceipt) { return null; }
				return "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"\"}";
			}
		}
	}
}
