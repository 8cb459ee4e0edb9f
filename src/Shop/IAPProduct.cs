using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Shop
{
    /// <summary>
    /// Stored as JSON by Purchases. Newtonsoft.Json builds instances through the public
    /// parameterless constructor when reading them back.
    /// </summary>
    [Serializable]
    /// <summary>
    /// The product IDs must match up with the product catalog.
    /// </summary>
    public class IAPProduct
    {
        /// <summary>
        /// Must match a plugged in android/ios product string of the same product type.
        /// </summary>
        public string _id; 

        /// <summary>
        /// What type of product this is - either for coins, consumable with $$, or subscription.
        /// </summary>
        public ProductType _type; 

        /// <summary>
        /// Some time prior to init, we will set the price of the product in $$ and crossref that with a received product. This is the status of this crossref.
        /// </summary>
        public IAPStatus _status; 

        /// <summary>
        /// If specified, upon purchase, this amount of coins will be awarded quietly to the user.
        /// </summary>
        public int _coinValue; 

        /// <summary>
        /// Only for consumables. What it costs in terms of coins.
        /// </summary>
        public int _coinPrice; 

        /// <summary>
        /// Whether a product has receipt is automatically filled in when a product is bought.
        /// </summary>
        public bool _hasReceipt;

        /// <summary>
        /// A long string that will validate we purchased the product.
        /// </summary>
        public string _receipt;

        /// <summary>
        /// Not used, but can be printed or seen in reports if you need it.
        /// </summary>
        public string _transactionID;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public string _def_storeSpecificID;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public string _def_id;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        ///
        /// ISO currency code.
        /// </summary>
        public string _meta_iso_currencyCode;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public decimal _meta_localizedPrice;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public string _meta_localizedPriceString;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public string _meta_localizedTitle;

        /// <summary>
        /// GETS WRITTEN TO WITH SERVER DATA FROM THE PRODUCT CATALOG AFTER CALLING INITIALIZE.
        /// </summary>
        public string _meta_localizedDescription;

        /// <summary>
        /// You can use the constructor to put coin values in. If you do this, we'll assume you are making a
        /// product that is sold as a coin package to the user.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="t"></param>
        /// <param name="coinValue"></param>
        public IAPProduct(string id, ProductType t, int coinValue, IAPStatus status = IAPStatus.UNKNOWN)
        {
            // Coin package sold for money: coin price 0, and the coin value is awarded on
            // purchase.
            Init(id, t, 0, coinValue, status);
        }
        
        /// <summary>
        /// You can use the constructor to make a product sold as an item, and the coin value will be the price.
        /// This is because we don't actually sell consumables for money, but rather sell them with coins. We just give the items away,
        /// which is why the value stuff is different than the coin award type product.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="coinPrice"></param>
        /// <param name="t"></param>
        public IAPProduct(string id, int coinPrice, ProductType t = ProductType.NonConsumable, IAPStatus status = IAPStatus.UNKNOWN)
        {
            // A price of zero or less is only logged; the product is still created. The overload
            // is picked by the second argument: an int here, a ProductType in the coin-package
            // constructor.
            if (coinPrice <= 0)
            {
                Debug.LogError("You created an IAP product in a way that probably expected a coin price, but it had no price!");
            }
            
            // Coin value is 0, so Purchases never awards coins for these products.
            Init(id, t, coinPrice, 0, status);
        }

        /// <summary>
        /// Leaves every field at its default: null strings, zero coins, and the first ProductType
        /// and IAPStatus values.
        /// </summary>
        public IAPProduct()
        {
            
        }

        void Init(string id, ProductType t, int coinPrice, int coinValue, IAPStatus status = IAPStatus.UNKNOWN)
        {
            _coinPrice = coinPrice;
            _coinValue = coinValue;
            _id = id;
            _type = t;
            _status = status;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{_id} = {_status} ({_type})";
        }

        /// <summary>
        /// Stores only receipt data; the catalog metadata fields are left as they were.
        /// </summary>
        public void PurchasedAs(Product product)
        {
            _status = IAPStatus.PURCHASED;
            _hasReceipt = product.hasReceipt;
            _receipt = product.receipt;
            _transactionID = product.transactionID;
        }

        public void OnInittedService(Product product)
        {
            // A mismatch is only logged. Metadata is still copied, so _def_id can differ from _id.
            if (product.definition.id != _id)
            {
                Debug.LogError("Initting a product from the IAP Service which had a different _id than the product it thought it was. The one registered on our side was " + _id + ", which didd not match " + product.definition.id + ".");
            }
            
            _def_storeSpecificID = product.definition.storeSpecificId;
            _def_id = product.definition.id;
            _meta_iso_currencyCode = product.metadata.isoCurrencyCode;
            _meta_localizedPrice = product.metadata.localizedPrice;
            _meta_localizedPriceString = product.metadata.localizedPriceString;
            _meta_localizedTitle = product.metadata.localizedTitle;
            _meta_localizedDescription = product.metadata.localizedDescription;
        }

        /// <summary>
        /// Null fields concatenate as empty, and the string always ends in " - ", e.g. "id = USD -
        /// 0.99 - $0.99 - title - description - ".
        /// </summary>
        public string GetPriceLogSring()
        {
            string toReturn = _id + " = " +
                              _meta_iso_currencyCode + " - " +
                              _meta_localizedPrice + " - " +
                              _meta_localizedPriceString + " - " +
                              _meta_localizedTitle + " - " +
                              _meta_localizedDescription + " - ";

            return toReturn;
        }
    }
}
