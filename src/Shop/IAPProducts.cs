using System.Collections.Generic;
using System.Linq;

namespace Shop
{
    /// <summary>
    /// Defines all IAP products data so the games IAP service stays away from game logic specifics.
    /// </summary>
    public static class IAPProducts
    {
        /// <summary>
        /// Coin product IDs are this prefix followed by the coin amount, so a 25-coin pack becomes
        /// the prefix plus "25".
        /// </summary>
        public static string _furnitureIDPrefix = "com.galtavan.livingroom.furniture.";
        public static string _gameIDPrefix = "com.galtavan.livingroom.game.";
        public static string _coinIDPrefix = "com.galtavan.livingroom.coins.";

        /// <summary>
        /// Specify if any furniture is more than one coin, even though we assume most are 1 coin.
        /// </summary>
        public static Dictionary<string, int> _specialItemCosts = new Dictionary<string, int>()
        {
            {"item_light1", 2 },
            {"item_light2", 2 },
            {"item_light3", 2 },
            {"wall_light", 2 },
        };

        /// <summary>
        /// Must be set through SetFurnitureModelNames before GetFurnitureBoughtWith_COINS runs, or
        /// reading its Length throws on null.
        /// </summary>
        static string[] _modelNames;

        public static void SetFurnitureModelNames(string[] modelNames)
        {
            // Keeps the caller's array reference, so later changes to that array show up in the
            // furniture list.
            _modelNames = modelNames;
        }

        /// <summary>
        /// Returns all products that are valid to buy with MONEY.
        /// </summary>
        public static List<IAPProduct> GetProductsBoughtWith_MONEY()
        {
            return new List<IAPProduct>() { MakeCoinIAP(25), MakeCoinIAP(60), MakeCoinIAP(125) };
        }

        /// <summary>
        /// Returns all game mode products that are valid to buy with VIRTUAL CURRENCY.
        /// </summary>
        public static List<IAPProduct> GetGamesBoughtWith_COINS()
        {
            var products = new List<IAPProduct>();
            // Produces one product per enum value, in enum order.
            var games = EnumUtils.GetValues<LivingRoomGame>().ToArray();
            for (int i = 0; i < games.Length; i++)
            {
                products.Add(MakeGameProduct(games[i]));
            }
            return products;
        }

        /// <summary>
        /// Returns all furniture products that are valid to buy with VIRTUAL CURRENCY.
        /// </summary>
        public static List<IAPProduct> GetFurnitureBoughtWith_COINS()
        {
            var products = new List<IAPProduct>();
            // Produces one product per model name, in array order.
            for (int i = 0; i < _modelNames.Length; i++)
            {
                var modelName = _modelNames[i];
                var furnitureID = LivingRoomUtils.GetIDFromFurnitureModel(modelName);
                // Any model not listed in _specialItemCosts costs 1 coin. The key must match the
                // model name exactly, including case.
                var cost = 1;

                // Special items
                if (_specialItemCosts.ContainsKey(modelName))
                    cost = _specialItemCosts[modelName];

                // This constructor takes cost before type, while MakeCoinIAP passes type before
                // the coin value.
                products.Add(new IAPProduct(furnitureID, cost, UnityEngine.Purchasing.ProductType.NonConsumable, IAPStatus.UNKNOWN));
            }
            return products;
        }

        public static IAPProduct MakeGameProduct(LivingRoomGame game)
        {
            // Every game mode costs a flat 20 coins and is bought once.
            return new IAPProduct(LivingRoomUtils.GetIDFromLivingRoomGame(game), 20, UnityEngine.Purchasing.ProductType.NonConsumable, IAPStatus.UNKNOWN);
        }

        private static IAPProduct MakeCoinIAP(int coinValue)
        {
            // Consumable, so the same coin pack can be bought again and again.
            var iapProduct = new IAPProduct(_coinIDPrefix + coinValue, UnityEngine.Purchasing.ProductType.Consumable, coinValue, IAPStatus.UNKNOWN);            
            return iapProduct;
        }


    }
}
