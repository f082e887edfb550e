// Stand-in for the StoreKit billing plug-in: no store here, so products carry no price and every purchase fails unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
}

public class StoreKitTransaction
{
	public string productIdentifier;
	public string transactionIdentifier;
	public string base64EncodedTransactionReceipt;
	public int quantity;
}

public class StoreKitBinding
{
	/// <summary>
	/// Always true here, whatever the device allows; the plug-in asks the device whether it may
	/// make payments.
	/// </summary>
	public static bool canMakePayments() { return true; }

	public static void requestProductData(string[] productIdentifiers)
	{
		var products = new List<StoreKitProduct>();
		foreach (string id in productIdentifiers)
			products.Add(new StoreKitProduct { productIdentifier = id, title = id, description = "", price = "0" });
		StoreKitManager.Later(() => { if (StoreKitManager.productListReceivedEvent != null) StoreKitManager.productListReceivedEvent(products); });
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		StoreKitManager.Later(() => {
			if (StoreKitManager.purchaseFailedEvent != null) StoreKitManager.purchaseFailedEvent("payment for " + productIdentifier + " failed: no store is reachable");
		});
	}

	public static void finishPendingTransaction(string transactionIdentifier)
	{
		// Only logs; the plug-in finishes the transaction in the store's payment queue.
		Debug.Log("StoreKit: transaction " + transactionIdentifier + " finished");
	}
}

// Raises the store's answers on the main thread, half a second after each request.
public class StoreKitManager : MonoBehaviour
{
	public static bool autoConfirmTransactions = true;
	public static Action<List<StoreKitProduct>> productListReceivedEvent;
	public static Action<string> productListRequestFailedEvent;
	public static Action<StoreKitTransaction> purchaseSuccessfulEvent;
	public static Action<string> purchaseCancelledEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent;

	static StoreKitManager mInstance;

	internal static void Later(Action answer)
	{
		if (mInstance == null) {
			GameObject go = new GameObject("StoreKitManager");
			DontDestroyOnLoad(go);
			mInstance = go.AddComponent<StoreKitManager>();
		}
		mInstance.StartCoroutine(Answer(answer));
	}

	static IEnumerator Answer(Action answer)
	{
		yield return new WaitForSeconds(0.5f);
		answer();
	}
}
