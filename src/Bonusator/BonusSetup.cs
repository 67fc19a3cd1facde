/*
 * Setup asset for one bonus that reads its stored count from the store product with the same id
 * and derives the limit, progress, next step and next price from it.
 */
using Store;
using UnityEngine;

namespace Bonusator {
	[CreateAssetMenu(fileName = "Bonus setup", menuName = "Beldera/Bonus setup")]
	public class BonusSetup : ScriptableObject
	{
		public string bonusName;
		public int storeId;
		public int minValue;
		public int maxIterations;
		public int[] steps;
		public int[] prices;
		private Store.Product product;

		/// <summary>
		/// Fetches the product again when none is cached or the cached one reports it is no longer
		/// connected; Reset clears the cache.
		/// </summary>
		public Product Product {
			get {
				if (product == null) {
					product = StoreManager.Instance.getProduct(storeId);
				} else {
					if (!product.IsConnected()) {
						product = StoreManager.Instance.getProduct(storeId);
					}
				}
				return product;
			}
		}

		public void Reset()
		{
			product = null;
		}

		/// <summary>
		/// Adds one step per stored unit, reusing the last step once the array runs out; minValue
		/// 5, steps {2, 3} and a count of 3 give 5 + 2 + 3 + 3 = 13.
		/// </summary>
		public int GetLimit()
		{
			Product product = Product;
			if (product == null) {
				return minValue;
			}

			int sum = minValue;
			for (int i = 0; i < product.storedCount; i++) {
				sum += steps[Mathf.Min(i, steps.Length - 1)];
			}
			return sum;
		}

		public float GetProgress()
		{
			Product product = Product;
			if (product == null) {
				return 0;
			}
			// With maxIterations 4 and a count of 2 the result is 0.5.
			return (float) product.storedCount / maxIterations;
		}

		public int GetNextDeltaIncrement()
		{
			Product product = Product;
			if (product == null) {
				return steps[0];
			}
			return steps[Mathf.Min(product.storedCount, steps.Length - 1)];
		}

		public void Upgrade()
		{
			if (Product != null && Product.storedCount < maxIterations) {
				Product.storedCount += 1;
			}
		}

		/// <summary>
		/// Indexes prices by the current count and holds the last price after the end; an empty
		/// array makes upgrades free.
		/// </summary>
		public int GetNextPrice()
		{
			if (prices.Length == 0) {
				return 0;
			}

			Product product = Product;
			if (product == null) {
				return prices[0];
			}

			return prices[Mathf.Min(product.storedCount, prices.Length - 1)];
		}

		public bool Increasable()
		{
			Product product = Product;
			if (product == null) {
				return false;
			}
			return product.storedCount < maxIterations;
		}
	}

}
