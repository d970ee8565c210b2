using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// Talks to the app store for products and payments. This build reaches no app store: a product
/// request lists the store blueprint's packs of those product ids with their US prices, and every
/// purchase comes back as a failure, unpaid.
/// </summary>
public class KFFIAPManager : LORNETIASingleton<KFFIAPManager>
{
	public const string STORE_UNAVAILABLE = "store unavailable";

	public enum TransactionResultType
	{
		Succeeded,
		Failure,
		Canceled,
		Retry,
		InvalidReceipt,
		CommsError
	}

	// A purchase between the request and the store's answer.
	public class PendingPurchase
	{
		public string m_ProductId;
		public string m_PackageId;
		public string m_OfferId;
		public string m_AnalyticsId;
		public string m_TransactionId;
		public string m_Receipt;
		public string m_Signature;
		public KFFIAPProduct m_Product;
	}

	public delegate void PurchaseProductCallback(TransactionResultType resultType, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string sAnalyticsTransactionId, bool clientPaymentAnalytics, string failReason, string sReceipt, string sSignature);
	public delegate void ProductDataCallback(List<KFFIAPProduct> productList, string err);
	public delegate void IncompletePurchaseFinishedCallback(bool bWasProcessed, string sPackageID, string sOfferID, string sProductID, string sTransactionID, string failReason, string sReceipt);

	// A test store changes only what is tracked; it answers unpaid like the others.
	public bool useTestStore;

	PurchaseProductCallback mPurchaseUnverifiedCallback;
	PurchaseProductCallback mPurchaseCallback;
	ProductDataCallback mProductDataCallback;
	IncompletePurchaseFinishedCallback mIncompleteFinishedCallback;

	PendingPurchase mCurrentPurchase;
	bool mGettingProducts;
	// Purchases paid at the store but not yet delivered; without a store none arrive.
	List<PendingPurchase> mIncompletePurchases = new List<PendingPurchase>();

	public void SetPurchaseProductUnverifiedCallback(PurchaseProductCallback _callback)
	{
		mPurchaseUnverifiedCallback = _callback;
	}

	public void SetPurchaseProductCallback(PurchaseProductCallback _callback)
	{
		mPurchaseCallback = _callback;
	}

	public void SetProductDataCallback(ProductDataCallback _callback)
	{
		mProductDataCallback = _callback;
	}

	public void SetIncompletePurchaseFinishedCallback(IncompletePurchaseFinishedCallback _callback)
	{
		mIncompleteFinishedCallback = _callback;
	}

	public bool shouldUseTestStore()
	{
		return useTestStore;
	}

	public bool IsBusy()
	{
		return mGettingProducts || mCurrentPurchase != null;
	}

	public int IncompletePurchaseCount
	{
		get { return mIncompletePurchases.Count; }
	}

	public PendingPurchase getCurrentPurchase()
	{
		return mCurrentPurchase;
	}

	/// <summary>
	/// Asks the store for the products. False when a request is already running; otherwise the
	/// product data callback answers on the next frame.
	/// </summary>
	public bool GetProductData(string[] productIds)
	{
		if (mGettingProducts)
		{
			return false;
		}
		mGettingProducts = true;
		StartCoroutine(AnswerProductData(productIds));
		return true;
	}

	// Each asked id that a store blueprint row sells, priced in US cents as the row gives it.
	IEnumerator AnswerProductData(string[] productIds)
	{
		yield return null;
		mGettingProducts = false;
		List<KFFIAPProduct> products = new List<KFFIAPProduct>();
		foreach (string productId in productIds)
		{
			StoreData data = StoreDataManager.Instance.GetDataByProductID(productId);
			if (data != null)
			{
				products.Add(new KFFIAPProduct(data.Name, data.Description, productId, data.PriceInUSD, data.PriceInUSD, string.Format("${0}.{1:00}", data.PriceInUSD / 100, data.PriceInUSD % 100), "USD"));
			}
		}
		if (mProductDataCallback != null)
		{
			mProductDataCallback(products, null);
		}
	}

	/// <summary>
	/// Starts a purchase. False while another one runs; otherwise the purchase callback answers on
	/// the next frame, and with no store the answer is always a failure.
	/// </summary>
	public bool PurchaseProduct(string productID, string packageID, string offerID, KFFIAPProduct product, string clientTransactionId)
	{
		if (mCurrentPurchase != null)
		{
			return false;
		}
		mCurrentPurchase = new PendingPurchase();
		mCurrentPurchase.m_ProductId = productID;
		mCurrentPurchase.m_PackageId = packageID;
		mCurrentPurchase.m_OfferId = offerID;
		mCurrentPurchase.m_AnalyticsId = clientTransactionId;
		mCurrentPurchase.m_Product = product;
		StartCoroutine(AnswerPurchase());
		return true;
	}

	IEnumerator AnswerPurchase()
	{
		yield return null;
		PendingPurchase purchase = mCurrentPurchase;
		mCurrentPurchase = null;
		if (mPurchaseCallback != null)
		{
			mPurchaseCallback(TransactionResultType.Failure, purchase.m_PackageId, purchase.m_OfferId, purchase.m_ProductId, purchase.m_TransactionId, purchase.m_AnalyticsId, true, STORE_UNAVAILABLE, purchase.m_Receipt, purchase.m_Signature);
		}
	}

	/// <summary>
	/// Hands the oldest undelivered purchase to the server check. False when there is none.
	/// Without a store a purchase cannot be checked, so it is reported as not processed.
	/// </summary>
	public bool ProcessIncompletePurchase()
	{
		if (mIncompletePurchases.Count == 0)
		{
			return false;
		}
		PendingPurchase purchase = mIncompletePurchases[0];
		mIncompletePurchases.RemoveAt(0);
		if (mIncompleteFinishedCallback != null)
		{
			mIncompleteFinishedCallback(false, purchase.m_PackageId, purchase.m_OfferId, purchase.m_ProductId, purchase.m_TransactionId, STORE_UNAVAILABLE, purchase.m_Receipt);
		}
		return true;
	}
}
