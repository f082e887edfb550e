/*
 * Keeps one purchase component alive across scenes and forwards every call to a lazily created
 * Manager. The Manager's StoreKit event subscriptions follow this component's OnEnable and
 * OnDisable, so events are handled only while it is enabled.
 */
using System;
using System.Collections.Generic;
using InAppPurchase;
using UnityEngine;

/// <summary>
/// SA in app purchase manager.
/// </summary>
public class SAInAppPurchaseManager: MonoBehaviour {

	InAppPurchase.Manager _iapManager;
	static SAInAppPurchaseManager mInstance;
	
	public static SAInAppPurchaseManager Instance {
		get {
			if (mInstance == null) {
				// Falls back to searching the scene, and returns null if no such component exists.
				mInstance = UnityEngine.Object.FindObjectOfType(typeof(SAInAppPurchaseManager)) as SAInAppPurchaseManager;
			}
			return mInstance;
		}
	}
	
	InAppPurchase.Manager iapManager {
		get {
			if (_iapManager == null) {
				// Always an IOSManager, whatever the platform; its constructor turns off
				// StoreKit's automatic transaction confirmation.
				_iapManager = new IOSManager ();
			}
			return _iapManager;
		}
	}

	void Awake()
	{
		// When DestroyIfAlreadyExists returns true, Awake returns before DontDestroyOnLoad runs
		// and before this copy becomes mInstance.
		if (BeatUtil.DestroyIfAlreadyExists(gameObject, GetType())) {
			return;
		}
		
		DontDestroyOnLoad (gameObject);
		
		mInstance = this;
	}
	
	void OnEnable()
	{
		iapManager.OnEnable ();
	}
	
	void Start()
	{
		Debug.Log ("SAInAppPurchaseManager.Start()");
	}
	
	void OnDisable()
	{
		iapManager.OnDisable ();
	}
	
	public bool CanMakePayments()
	{
		return iapManager.canMakePayments ();
	}
	
	public void GetProductData (List<string> productIdentifiers, Manager.Callback<ProductListResponse> callback )
	{
		iapManager.GetProductData (productIdentifiers, callback);
	}
	
	public void Purchase(string productIdentifier)
	{
		iapManager.purchase (productIdentifier);
	}
	
	public void RegisterInAppPurchaseCompletedCallback( InAppPurchase.Manager.Callback<ProductPurchaseResponse> cb)
	{
		iapManager.registerInAppPurchaseCompletedCallback (cb);
	}
}
