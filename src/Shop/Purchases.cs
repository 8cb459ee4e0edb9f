/*
 * Runs in-app purchases in one of two modes. In real mode, requests go to IAPService and results
 * come back through three callback events; in fake mode, the same handlers are invoked directly
 * with success. Init reads the debug and fake flags, loads the money-bought product list and the
 * saved purchase record, creates the callbacks and then starts initialization. IAP_OnInit copies
 * store prices onto matching products and sets _state. IAP_OnPurchase records each purchase to DB
 * as JSON and pays coin products unless the receipt was already recorded.
 */
using System.Collections.Generic;
using MEC;
using Newtonsoft.Json;
using Shop;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace Shop
{
	/// <summary>
	/// Purchases is a monobehavior that runs on the offscreen canvas called Store.
	/// You can invoke a purchase or restore using the code below:
	///
	/// SingletonMonoBehavior Purchases.instance.Purchase(productStringIDThatMatchesProductConfig);
	/// SingletonMonoBehavior Purchases.instance.Restore();
	///
	/// Purchases Stores the IAPProducts in _allProducts.
	/// </summary>
	public class Purchases : SingletonMonoBehavior<Purchases>
	{
		public enum State
		{
			READY,
			NOT_INITTED,
			INIT_ERROR,
		}

		UnityAction<string> _cb;
		/// <summary>
		/// When true, products with a positive _coinValue put coins straight into the wallet on
		/// purchase.
		/// </summary>
		[HideInInspector] public bool _awardCoinsQuietly = true;
		public State _state = State.NOT_INITTED;
		SetupTask _thisTask;

		bool _debug;
		public bool _fake;
		/// <summary>
		/// Fake purchases pass a null Product to the purchase handler, so the product being bought
		/// is held here instead.
		/// </summary>
		[HideInInspector] public IAPProduct _fakePurchasedProduct;
		public List<IAPProduct> _allProducts;
		/// <summary>
		/// Saved to DB as JSON after every purchase; its receipts decide whether a purchase pays
		/// coins again.
		/// </summary>
		public List<IAPProduct> _previousPurchases;

		/// <summary>
		/// Created in Init, which must run before TryToInitialize hands them to IAPService.
		/// </summary>
		[HideInInspector] public IAP_InitCallback onInit;
		[HideInInspector] public IAP_PurchaseCallback onPurchase;
		[HideInInspector] public IAP_RestoreCallback onRestore;

		void Log(object msg)
		{
			if (!_debug)
				return;

			if (_fake)
			{
				msg = ": (FAKE): " + msg.ToString();
			}

			MonoBehaviour.print("<color=cyan>PURCHASES: </color>" + msg.ToString());
		}

		public void RecoverPurchases()
		{
			string json = DB.GetPref(DBKey.IAP_RECORDED_PURCHASES, string.Empty);
			_previousPurchases = JsonConvert.DeserializeObject<List<IAPProduct>>(json);
			// A missing record or a JSON null deserializes to null, so an empty list takes its
			// place.
			_previousPurchases = _previousPurchases == null ? new List<IAPProduct>() : _previousPurchases;
			
			Log("Recovered " + _previousPurchases.Count + " previously purchased products.");
		}

		void SavePurchases()
		{
			string json = JsonConvert.SerializeObject(_previousPurchases);
			DB.SetPref(DBKey.IAP_RECORDED_PURCHASES, json);
			Log("Saved " + _previousPurchases.Count + " purchased products to DB.");
		}

		public IAPProduct FindIAPProduct(string id)
		{
			foreach (IAPProduct p in _allProducts)
			{
				if (p._id == id)
					return p;
			}

			return null;
		}

		public void TryToInitialize()
		{
			if (_fake)
			{
				Log("Started up purchases with _fake on. Purchases will always say ok, now.");
				IAP_OnInit(true, null, InitializationFailureReason.AppNotKnown);
				return;
			}
			else
			{
				IAPService.instance.Init(_debug, _allProducts, onInit, onPurchase, onRestore);
			}
		}

		public void Init(List<object> parms)
		{
			_debug = (bool) parms[0];

			if (DB.GetPref(DBKey.FORCE_DEBUG_PURCHASES_ON, false))
				_debug = true;

			_fake = (bool) parms[1];

			// The task argument is optional; without it a no-op task named purchases is built so
			// that TaskComplete still receives one.
			if (parms.Count > 2)
				_thisTask = (SetupTask) parms[2];
			else
				_thisTask = new SetupTask((List<object> obj) => { }, new List<object>(), "purchases");

			_allProducts = IAPProducts.GetProductsBoughtWith_MONEY();

			RecoverPurchases();
			
			// Setup callbacks.
			onInit = new IAP_InitCallback();
			onInit.AddListener(IAP_OnInit);

			onPurchase = new IAP_PurchaseCallback();
			onPurchase.AddListener(IAP_OnPurchase);

			onRestore = new IAP_RestoreCallback();
			onRestore.AddListener(IAP_OnRestore);

			// Start up Initialization process.
			TryToInitialize();

			// Completes the setup task right after starting initialization; in real mode the store
			// may not have answered yet, so _state can still be NOT_INITTED.
			App.instance.TaskComplete(_thisTask);
		}

		public void Purchase(string id)
		{
			_fakePurchasedProduct = null;
			
			IAPProduct p = FindIAPProduct(id);
			if (p == null)
			{
				Log("Could not purchase, because a product with ID: " + id + " does not exist.");
			}
			else
			{
				if (_fake)
				{
					_fakePurchasedProduct = FindIAPProduct(id);
					onPurchase.Invoke(true, null, PurchaseFailureReason.Unknown);
				}
				else
				{
					Log("Attempting purchase for " + id);
					IAPService.instance.BuyProductID(p._id);
				}
			}
		}

		public void Restore()
		{
			if (_fake)
			{
				Log("Attempting restoration...");
				PurchaseRestoreResult r = PurchaseRestoreResult.CONTINUING;
				onRestore.Invoke(r);
			}
			else
			{
				IAPService.instance.RestorePurchases();
			}
		}

		void IAP_OnInit(bool success, IStoreController controller, InitializationFailureReason error)
		{
			// In fake mode every call counts as success and the controller is null, so no prices
			// are assigned.
			if (success || _fake)
			{
				string buff = string.Empty;
				foreach (IAPProduct p in _allProducts)
				{
					buff += p.ToString() + "\n";
				}
				if (controller == null)
				{
					Log("Controller handed to init function was null, you must be starting up with fake purchases. Assigned no prices.");
				}
				else
				{
					Product[] allStoreProducts = controller.products.all;

					// Each store product is matched to ours by id; store products with no match
					// are ignored, and any of ours left without a price string are reported below.
					foreach (Product p in allStoreProducts)
					{
						foreach (IAPProduct ourp in _allProducts)
						{
							if (ourp._id == p.definition.id)
							{
								ourp.OnInittedService(p);
								buff += "\nMatched product: " + ourp.GetPriceLogSring();
							}
						}
					}

					foreach (IAPProduct p in _allProducts)
					{
						if (string.IsNullOrEmpty(p._meta_localizedPriceString))
						{
							Debug.LogError("Missing a price for product: " + p._id);
						}
					}
				}

				Log("Purchases initted, with " + _allProducts.Count + " products: " + buff);
				_state = State.READY;
			}
			else
			{
				Log("Purchases failed. Reason = " + error.ToString());
				_state = State.INIT_ERROR;
			}
		}

		void IAP_OnPurchase(bool success, Product product, PurchaseFailureReason error)
		{
			if (success || _fake)
			{	
				IAPProduct p;
				// Only the real path can set this, so fake purchases always count as new.
				bool previouslyPurchased = false;
				if (_fake)
				{
					if (_fakePurchasedProduct == null)
					{
						Debug.LogError("Fake purchasing is on, but the onpurchase function received a null fakePurchasedProduct.");
					}
					
					p = _fakePurchasedProduct;
				}
				else
				{
					p = FindIAPProduct(product.definition.id);
					if (!string.IsNullOrEmpty(product.receipt))
					{
						foreach (IAPProduct prevP in _previousPurchases)
						{
							if (prevP._receipt == product.receipt)
							{
								previouslyPurchased = true;
								break;
							}
						}
					}
					// The catalog instance itself is updated, and that same instance is appended
					// to _previousPurchases below.
					p.PurchasedAs(product);
				}
				
				Log(p._id + " was purchased. Saving info to DB.");
				
				// ANALYTICS.
				KTAnalytics.instance.OnPurchase_UseMoney(p);
				
				// Just to be safe, put in our list.
				_previousPurchases.Add(p);
				
				SavePurchases();
				
				// Example: a product with _coinValue 500 and an unseen receipt adds 500 coins; the
				// same receipt bought again adds none, though it is still recorded.
				if (_awardCoinsQuietly && p._coinValue > 0)
				{
					// If we previously purchased something, don't give us coins back, 'cause we already paid for 'em.
					if (previouslyPurchased)
					{
						Log("Trying to purchase a product that you previously purchased");
					}
					else
					{
						Log("Was awarding coins quietly. Slipped " + p._coinValue + " into your wallet.");
						Wallet.instance.AddCoins(p._coinValue);
					}
				}
			}
			else
			{
				Log("Purchase attempt for " + product.definition.id + " failed b/c " + error);
			}
		}

		void IAP_OnRestore(PurchaseRestoreResult result)
		{
			print("RESTORED WITH RESULT: " + result.ToString());
			
			// Only a CONTINUING result plays the sound, and only when a SoundLibrary instance
			// exists.
			if (result == PurchaseRestoreResult.CONTINUING && SoundLibrary.instance != null)
			{
				SoundLibrary.instance.PlaySound("CaChing", 0.1f);
			}
		}
	}
}
