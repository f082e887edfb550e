/*
 * Store interface used by SAInAppPurchaseManager. Both callback fields start as empty lambdas, so
 * an event that arrives before any registration can be invoked without a null check.
 */
using System.Collections.Generic;

namespace InAppPurchase
{
	public abstract class Manager
	{
		public delegate void Callback<T>( T response );

		public Callback<ProductListResponse> productListRequestCallback = (t) => { };
		public Callback<ProductPurchaseResponse> productPurchaseCallback = (t) => { };

		public abstract bool canMakePayments();
		public abstract void GetProductData(List<string> productIdentifiers, Callback<ProductListResponse> callback);
		public abstract void purchase(string productIdentifier);
		public abstract void OnEnable();
		public abstract void OnDisable();

		public abstract void registerInAppPurchaseCompletedCallback( Callback<ProductPurchaseResponse> cb );
	}
}
