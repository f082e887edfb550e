/*
 * Adapts StoreKit plugin events to the Manager callbacks. OnEnable subscribes the handlers and
 * OnDisable removes them, so replies that arrive while disabled are not delivered. Product queries
 * and purchases go out through StoreKitBinding. The handlers convert the plugin's products and
 * transactions into ProductData, Transaction and Response objects. Only one product-list callback
 * and one purchase callback are held at a time, and each new registration replaces the old one.
 * The constructor turns off automatic confirmation, and OnProductPurchaseAwaitingConfirmation is
 * the handler that calls finishPendingTransaction.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace InAppPurchase
{
	public class IOSManager : Manager
	{

		public IOSManager()
		{
			// StoreKitManager.autoConfirmTransactions をfalseにする目的
			StoreKitManager.autoConfirmTransactions = false;
		}

		public override bool canMakePayments ()
		{
			return StoreKitBinding.canMakePayments();
		}
		
		public override void GetProductData(List<string> productIdentifiers, Callback<ProductListResponse> callback)
		{
			Debug.Log("******************** getProductData() *********************");
			foreach( string s in productIdentifiers ) {
				Debug.Log(s);
			}

			// Replaces any earlier callback. If a second request is made before the first reply
			// arrives, the first reply goes to the second caller.
			productListRequestCallback = callback;
			StoreKitBinding.requestProductData(productIdentifiers.ToArray());
		}

		public override void purchase(string productIdentifier)
		{
			// デフォルト1
			StoreKitBinding.purchaseProduct(productIdentifier, 1);
		}

		public override void registerInAppPurchaseCompletedCallback(Callback<ProductPurchaseResponse> callback)
		{
			productPurchaseCallback = callback;
		}

		public override void OnEnable()
		{
			Debug.Log("****************** OnEnable() ");
			// Every call adds the handlers again, so OnEnable and OnDisable must stay paired or
			// each event is handled twice.
			StoreKitManager.productListReceivedEvent += OnProductListReceived;
			StoreKitManager.productListRequestFailedEvent += OnProductListRequestFailed;
			StoreKitManager.purchaseSuccessfulEvent += OnPurchaseSucceeded;
			StoreKitManager.purchaseCancelledEvent += OnPurchaseCancelled;
			StoreKitManager.purchaseFailedEvent += OnPurchaseFailed;
			StoreKitManager.productPurchaseAwaitingConfirmationEvent += OnProductPurchaseAwaitingConfirmation;
		}

		public override void OnDisable()
		{
			Debug.Log("****************** OnDisable() ");
			StoreKitManager.productListReceivedEvent -= OnProductListReceived;
			StoreKitManager.productListRequestFailedEvent -= OnProductListRequestFailed;
			StoreKitManager.purchaseSuccessfulEvent -= OnPurchaseSucceeded;
			StoreKitManager.purchaseCancelledEvent -= OnPurchaseCancelled;
			StoreKitManager.purchaseFailedEvent -= OnPurchaseFailed;
			StoreKitManager.productPurchaseAwaitingConfirmationEvent -= OnProductPurchaseAwaitingConfirmation;
		}


		// ==============
		// handling events.
		// ==============
		void OnProductListReceived( List<StoreKitProduct> productList )
		{
			Debug.Log("******************** OnProductListReceived() *********************");
			
			List<ProductData> retList = new List<ProductData>();
			
			foreach( StoreKitProduct p in productList ) {
				// Copies the store's title, price, description and identifier unchanged, keeping
				// the product order.
				retList.Add(new ProductData(p.title, p.price, p.description, p.productIdentifier));
			}
			
			ProductListResponse res = ProductListResponse.CreateSuccessResponse(retList);
			
			// コールバック
			productListRequestCallback( res );
		}
		
		void OnProductListRequestFailed( string error )
		{
			Debug.Log("******************** OnProductListRequestFailed() *********************");
			ProductListResponse res = ProductListResponse.CreateFailureResponse(error);
			
			// コールバック
			productListRequestCallback( res );
		}
		
		
		void OnPurchaseSucceeded( StoreKitTransaction transaction )
		{
			Debug.Log("************ OnPurchaseSucceeded **************");
			// The receipt stays base64 text and Signature is empty.
			Transaction t = new Transaction(transaction.productIdentifier, transaction.transactionIdentifier, transaction.base64EncodedTransactionReceipt, string.Empty, transaction.quantity);
			
			// コールバック
			ProductPurchaseResponse res = ProductPurchaseResponse.CreateSuccessResponse(t);

			productPurchaseCallback( res );
		}
		
		void OnPurchaseCancelled( string error )
		{
			Debug.Log("************ OnPurchaseCancelled **************");
			// コールバック
			ProductPurchaseResponse res = ProductPurchaseResponse.CreateCancelResponse(error);
			
			// A cancel reaches the same callback as a failure, with Success false.
			productPurchaseCallback( res );
		}
		
		void OnPurchaseFailed( string error )
		{
			Debug.Log("************ OnPurchaseFailed **************");
			// コールバック
			ProductPurchaseResponse res = ProductPurchaseResponse.CreateFailureResponse(error);
			
			productPurchaseCallback( res );
		}

		void OnProductPurchaseAwaitingConfirmation( StoreKitTransaction transaction )
		{
			Debug.Log("************ OnProductPurchaseAwaitingConfirmation **************");
			Debug.Log(transaction);

			// 購入要求完了
			// base64EncodedTransactionReceiptを受信。
			Byte[] recieptByteArray = System.Convert.FromBase64String(transaction.base64EncodedTransactionReceipt);
			// The decoded receipt is only logged.
			string recieptString = System.Text.Encoding.UTF8.GetString(recieptByteArray);
			
			Debug.Log("receipt: " + recieptString);
			Debug.Log("====================");
			
			// The pending transaction is finished right here, after logging, without calling
			// either callback.
			StoreKitBinding.finishPendingTransaction( transaction.transactionIdentifier );
			
		}
	}
}
