// Stand-in for Stan's Assets Android Native plug-in: Google Play in-app billing. There is no store and no payment
// here: every purchase is answered unpaid (response 6, ERROR). Test hook: a test's own call to
// AndroidInAppPurchaseManager.TestSetNextPurchasePaid(sku) makes the next Purchase(sku) succeed once, as paid.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public interface AN_BillingClient
{
	void AddProduct(string SKU);
	void Connect(string base64EncodedPublicKey);
	void Consume(string SKU);
	AndroidInventory Inventory { get; }
	void Purchase(string SKU);
	void RetrieveProducDetails();
}

public class GoogleProductTemplate
{
	public string SKU;
	// The store's price text; no store answers here, so it stays empty.
	public string LocalizedPrice = string.Empty;
}

public class GooglePurchaseTemplate
{
	public string OrderId;
	public string SKU;
	public long Time;
	public string Token;
}

public class BillingResult
{
	internal BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		Response = response;
		Message = message;
		Purchase = purchase;
	}

	public bool IsSuccess
	{
		get { return Response == 0; }
	}

	public string Message { get; }
	public GooglePurchaseTemplate Purchase { get; }
	public int Response { get; }
}

public class AndroidInventory
{
	internal AndroidInventory() { }

	internal readonly List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

	public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();

	public bool IsProductPurchased(string SKU)
	{
		return Purchases.Exists(p => p.SKU == SKU);
	}
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };
	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

	static readonly LocalClient mClient = new LocalClient();

	public static AN_BillingClient Client
	{
		get { return mClient; }
	}

	// For tests only: the next Purchase of this SKU is paid (once).
	public static void TestSetNextPurchasePaid(string sku)
	{
		mClient.PaidSku = sku;
	}

	sealed class LocalClient : AN_BillingClient
	{
		internal string PaidSku;
		readonly AndroidInventory mInventory = new AndroidInventory();
		bool mConnected;

		public AndroidInventory Inventory
		{
			get { return mInventory; }
		}

		public void AddProduct(string SKU)
		{
			if (!mInventory.Products.Exists(p => p.SKU == SKU))
				mInventory.Products.Add(new GoogleProductTemplate { SKU = SKU });
		}

		public void Connect(string base64EncodedPublicKey)
		{
			mConnected = true;
			Debug.Log("[Billing] connected");
			ActionBillingSetupFinished(new BillingResult(0, "Setup successful."));
		}

		public void RetrieveProducDetails()
		{
			Debug.Log("[Billing] products: " + string.Join(", ", mInventory.Products.ConvertAll(p => p.SKU)));
			ActionRetrieveProducsFinished(mConnected ? new BillingResult(0, "Products retrieved.") : new BillingResult(3, "Billing service unavailable."));
		}

		public void Purchase(string SKU)
		{
			BillingResult result;
			if (!mConnected) result = new BillingResult(3, "Billing service unavailable.");
			else if (!mInventory.Products.Exists(p => p.SKU == SKU)) result = new BillingResult(4, "Item unavailable: " + SKU);
			else if (PaidSku != SKU) result = new BillingResult(6, "Purchase not paid: " + SKU);
			else
			{
				PaidSku = null;
				GooglePurchaseTemplate p = new GooglePurchaseTemplate();
				p.SKU = SKU;
				p.OrderId = "GPA.local-" + LocalIdentity.NewToken().Substring(0, 16);
				p.Token = LocalIdentity.NewToken();
				p.Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				mInventory.Purchases.Add(p);
				result = new BillingResult(0, "Purchase successful.", p);
			}
			Debug.Log("[Billing] purchase " + SKU + ": " + result.Response + " " + result.Message);
			ActionProductPurchased(result);
		}

		public void Consume(string SKU)
		{
			GooglePurchaseTemplate p = mInventory.Purchases.Find(x => x.SKU == SKU);
			BillingResult result;
			if (p == null) result = new BillingResult(8, "Item not owned: " + SKU);
			else
			{
				mInventory.Purchases.Remove(p);
				result = new BillingResult(0, "Consumed.", p);
			}
			Debug.Log("[Billing] consume " + SKU + ": " + result.Response + " " + result.Message);
			ActionProductConsumed(result);
		}
	}
}
