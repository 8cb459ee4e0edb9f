/*
 * Holds the shop state that the shop's other scripts share through one singleton instance: viewing
 * and device mode, current category, which products have had focus, tutorial flags and a stack of
 * back actions. Init must run before anything else here, because it creates the back-action and
 * focus lists, the category array and today's furniture list. Init picks the phone or tablet
 * layout, then seeds Unity's global random state with the index of the current time bucket and
 * draws furniture IDs from a Deck to build today's furniture, then sets the starting category.
 * GetNextCategory cycles from that category's index, and back actions are pushed by AddBackAction
 * and popped newest-first by ConsumeBackAction.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Shop
{
    public class ShopModel : SingletonKTBehavior<ShopModel>
    {
        [HideInInspector] public ViewingMode _viewingMode;
        [HideInInspector] public ProductCategory _currentCategory;
        [HideInInspector] public GameBoxManager _lookingCloselyAt;
        /// <summary>
        /// Used as a stack: the last action added is the first one ConsumeBackAction removes and
        /// runs. It stays null until Init or ClearBackActions creates it.
        /// </summary>
        [HideInInspector] public List<UnityAction> _backActions;
        [HideInInspector] public bool _mailCatSaidHello;

        public GameBoxManager _mostRecentlyPurchasedGame = null;
        public Transform _mostRecentlyBoughtFurnitureTransform = null;
        public LivingRoom.OwnedItem _mostRecentlyBoughtOwnedItem = null;

        public List<IAPProduct> _todaysFurniture;

        /// <summary>
        /// Every value of ProductCategory, in the order EnumUtils returns them; _categoryIndex is
        /// the current position in this array and starts at 0.
        /// </summary>
        private ProductCategory[] _categories;
        private int _categoryIndex;
        /// <summary>
        /// Empty unless sell-all furniture is switched on, in which case Init fills it with every
        /// model name and puts those items at the front of today's list.
        /// </summary>
        private string[] _extraFurnitureToSell = new string[] { };

        public ShopDeviceMode _deviceMode;

        [HideInInspector] public EventSystem _eventSystem;

        [HideInInspector] public bool _isInShopModal;
        public bool _tweeningAccordion;
        public bool _canChangeCategories = true;
        public bool _isShopReady;
        public GameBoxManager _focusedProduct;
        public bool _inShopTutorial = false;
        public bool _hasScrolledAccordionEnough = false;
        /// <summary>
        /// Counts focus events rather than distinct products, since OnFocusedOnItem adds without
        /// checking for duplicates.
        /// </summary>
        [HideInInspector] public List<GameBoxManager> _productsThatHaveHadFocus;

        public bool _isReadyToBuyInTutorial;

        public void Init( LivingRoom.RoomStateEvent e )
        {
            _productsThatHaveHadFocus = new List<GameBoxManager>();
            // _inShopTutorial changes only when the event carries an "intention" key, and it
            // becomes true only for "showTutorial". Otherwise it keeps its earlier value.
            if( e._parms.ContainsKey( "intention" ) )
            {
                // The cast throws if the stored value is not a string.
                string intention = (string) e._parms[ "intention" ];
                _inShopTutorial = intention == "showTutorial";
            }
            // GameObject.Find returns null when there is no object named EventSystem, and then
            // GetComponent throws.
            _eventSystem = GameObject.Find( "EventSystem" ).GetComponent<EventSystem>();

            if( App.instance._device.ThinnerThan( DeviceType.ANDROID_8_5 ) )
            {
                _deviceMode = ShopDeviceMode.PHONE;
            } else {
                _deviceMode = ShopDeviceMode.TABLET;
            }

            _categories = EnumUtils.GetValues<ProductCategory>().ToArray();
            // Uses whatever _categoryIndex holds at this point, which is 0 on the first Init.
            _currentCategory = _categories[ _categoryIndex ];

            _backActions = new List<UnityAction>();

            // NEW SHOP ONLY STOCKS ONE PIECE OF FURNITURE PER TYPE PER CATEGORY (FLOOR, WALL, TABLE)
            // MOREOVER, FURNITURE SHOULD HAVE DIFFERENT SIZES (SMALL, MED, LARGE)
            uint totalSeconds = 86400;
            // Splits a day into equal windows, using integer division. For example, 4 changes per
            // day gives 86400 / 4 = 21600 seconds, which is six hours. A value of 0 throws a
            // division by zero.
            uint secondsPerChange = totalSeconds / LivingRoom.ModuleModel.instance._furnitureTypeChangesPerDay;
            uint seconds = (uint)TimeUtils.GetUnixTime();
            // The uint division already drops the fraction, so the bucket number is the count of
            // whole windows since the Unix epoch. For example, 1,000,000,000 s / 21600 = 46296.
            int bucket = Mathf.FloorToInt( seconds / secondsPerChange );
            // Seeds Unity's global random state with the bucket number. Until the reseed after the
            // loop, anything that draws from UnityEngine.Random follows the same sequence for
            // every Init inside the same window.
            UnityEngine.Random.InitState( bucket );
            Deck<string> shuffleBag = new Deck<string>();
            shuffleBag.Init( LivingRoom.RoomStackVO.instance.GetAllFurnitureIDs() );
            _todaysFurniture = new List<IAPProduct>();

            // The first item of each attach type still on this list is taken. After that, an item
            // is taken if its size is still on the size list. Once both lists are empty, items
            // fill the list up to availableToday.
            List<LivingRoom.RoomItemAttachType> wishlistTypes = new List<LivingRoom.RoomItemAttachType>() {
                LivingRoom.RoomItemAttachType.ATTACH_FLOOR,
                LivingRoom.RoomItemAttachType.ATTACH_WALL,
                LivingRoom.RoomItemAttachType.TABLE
            };
            List<LivingRoom.FurnitureSize> wishlistSizes = EnumUtils.GetValues<LivingRoom.FurnitureSize>().ToList();

            // The cap can't exceed the number of furniture IDs in the deck.
            int availableToday = Mathf.Min( LivingRoom.ModuleModel.instance._furnitureAvailablePerDay, shuffleBag.Count );

            Dictionary<string, LivingRoom.RoomItemShopInfo> shopInfo = LivingRoom.RoomStackVO.instance._allItemShopInfo;

            string line = $"TODAY: \n";
            for( int j = 0; j < shuffleBag.Count; j++ )
            {
                string id = shuffleBag.Get();
                if( shopInfo.ContainsKey( id ) )
                {
                    LivingRoom.RoomItemShopInfo info = shopInfo[ id ];
                    // An item whose type is still wanted is taken whatever its size. Only the
                    // third branch checks availableToday, so the type and size picks can push the
                    // list past the cap. With three sizes, up to six items can be taken before the
                    // cap applies.
                    if( wishlistTypes.Contains( info._type ) )
                    {
                        wishlistTypes.Remove( info._type );
                    } else if( wishlistSizes.Contains( info._size ) )
                    {
                        wishlistSizes.Remove( info._size );
                    } else
                    {
                        if( wishlistSizes.Count == 0 && wishlistTypes.Count == 0 && _todaysFurniture.Count < availableToday )
                        {
                            // do nothing here, just add it bc we haven't filled up the list yet
                        } else
                        {
                            continue;
                        }
                    }

                    line += $"{info._modelName}, size: {info._size}, type: {info._type}\n";
                    // FindCoinIAPProduct returns null when no coin product matches, and that null
                    // is added as it is.
                    _todaysFurniture.Add( FindCoinIAPProduct( id ) );
                }
                else
                {
                    Debug.LogWarning( $"There was no key in the shop infos dict related to item: {id}. Not letting it in." );
                    continue;
                }
            }
            // Sell-all throws away the picks made above. The list is rebuilt only from every model
            // name, through the extras loop below.
            if( LivingRoom.ModuleModel.instance._sellAllFurniture )
            {
                _todaysFurniture = new List<IAPProduct>();
                _extraFurnitureToSell = LivingRoom.RoomStackVO.instance._allModelNames.ToArray();
                line = $"All extra today, no chosen, bc selling all furniture:\n";
            }

            // Each extra is inserted at index 0, so the extras end up ahead of the chosen items
            // and in reverse order of the array.
            for( int k = 0; k < _extraFurnitureToSell.Length; k++ )
            {
                IAPProduct itemAsIAP = FindCoinIAPProduct( LivingRoomUtils.GetIDFromFurnitureModel( _extraFurnitureToSell[ k ] ) );
                _todaysFurniture.Insert( 0, itemAsIAP );
                line = line + "EXTRA: " + _extraFurnitureToSell[ k ] + "\n";
            }

            // Overwrites the configured daily amount with the final list size, so the next Init
            // uses this count as its cap.
            LivingRoom.ModuleModel.instance._furnitureAvailablePerDay = _todaysFurniture.Count;

            if( LivingRoom.ModuleModel.instance._debugFurniture )
            {
                print( line );
            }

            // Reseeds with the raw seconds, so random use after Init no longer repeats the
            // sequence for the whole window.
            UnityEngine.Random.InitState( (int)seconds );

            // set initial category
            _currentCategory = (ProductCategory)( LivingRoom.ModuleModel.instance._startInFurnitureCategory ? 1 : 0 );
            // When no games are left unbought, the shop opens on furniture whatever the setting
            // says, and the index is moved to the furniture entry.
            if( LivingRoom.RoomStackVO.instance.GetUnpurchasedGames().Length == 0 )
            {
                _currentCategory = ProductCategory.FURNITURE;
                for( int j = 0; j < _categories.Length; j++ )
                {
                    if( _categories[j] == _currentCategory )
                    {
                        _categoryIndex = j;
                    }
                }
            }

            // Moves the index onto the chosen category, so the first GetNextCategory goes on from
            // it.
            while( _categories[ _categoryIndex ] != _currentCategory )
            {
                _categoryIndex++;
            }
        }

        /// <summary>
        /// Loads the translated buy label and puts the coin-price sprite text, preceded by two
        /// spaces, into its {0} placeholder.
        /// </summary>
        public string GetBuyButtonText( IAPProduct forProduct )
        {
            string text = SingletonMonoBehavior<Translation>.instance.Get( "IAP_SHOP_BUY" );
            text = String.Format( text, "  " + LivingRoomUtils.GetCoinCounterSpriteText( forProduct._coinPrice, "before" ) );
            return text;
        }

        public void ResetProductFocusCount()
        {
            _productsThatHaveHadFocus = new List<GameBoxManager>();
            _hasScrolledAccordionEnough = false;
        }

        public void OnFocusedOnItem( GameBoxManager gbm )
        {
            _focusedProduct = gbm;
            _productsThatHaveHadFocus.Add( gbm );
            // Becomes true on the fourth focus event in a row since the last reset, for example
            // after swiping past four products. The same product focused twice counts twice.
            _hasScrolledAccordionEnough = _productsThatHaveHadFocus.Count > 3;
        }

        /// <summary>
        /// Returns false in the tutorial until the buy lesson has set _isReadyToBuyInTutorial. It
        /// also returns false while the accordion is tweening or before the shop is marked ready.
        /// </summary>
        public bool CanShowBuyUI()
        {
            if( _inShopTutorial && !_isReadyToBuyInTutorial)
            {
                return false;
            }
            if( _tweeningAccordion || !_isShopReady )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds one list of coin games followed by coin furniture and returns the first product
        /// whose id matches. Games are checked first, so an id found in both lists resolves to the
        /// game. If nothing matches, it logs an error and returns null.
        /// </summary>
        private IAPProduct FindCoinIAPProduct( string id )
        {
            List<IAPProduct> allProducts = new List<IAPProduct>();
            allProducts = allProducts.Concat( IAPProducts.GetGamesBoughtWith_COINS() ).ToList();
            allProducts = allProducts.Concat( IAPProducts.GetFurnitureBoughtWith_COINS() ).ToList();

            foreach( IAPProduct product in allProducts )
            {
                if( product._id == id )
                {
                    return product;
                }
            }

            Debug.LogError( $"Tried to find IAP product: {id} but none existed in the IAPProducts lists." );

            return null;
        }

        /// <summary>
        /// Furniture returns a fresh array copied from today's list, so a caller changing the array
        /// doesn't change the list. Any category other than games or furniture logs an error and
        /// returns null.
        /// </summary>
        public IAPProduct[] GetProductsForCategory( ProductCategory cat )
        {
            if( cat == ProductCategory.GAMES )
            {
                return LivingRoom.RoomStackVO.instance.GetUnpurchasedGames();
            }
            if( cat == ProductCategory.FURNITURE )
            {
                return ShopModel.instance._todaysFurniture.ToArray();
            }

            Debug.LogError( $"Don't know how to get products for category: {cat}" );
            return null;
        }

        /// <summary>
        /// Needs _mostRecentlyPurchasedGame to be set. The loop doesn't stop at the first hit, so
        /// the last selectable game that matches wins, and the result is null when none matches.
        /// </summary>
        public LivingRoom.GameCartridge GetMostRecentlyBoughtGameCartridge()
        {
            LivingRoom.GameCartridge cartridge = null;
            LivingRoomGame gameEnum = LivingRoomUtils.GetLivingRoomGameFromID( _mostRecentlyPurchasedGame._product._id );
            foreach( LivingRoom.Observable ob in LivingRoom.RoomStackVO.instance._selectableGames )
            {
                if( ob._gameCartridge._game == gameEnum )
                {
                    cartridge = ob._gameCartridge;
                }
            }

            return cartridge;
        }

        /// <summary>
        /// Moves forward one category and wraps around. With two categories and index 1, the index
        /// goes to 2, resets to 0, and returns the first category.
        /// </summary>
        public ProductCategory GetNextCategory()
        {
            _categoryIndex++;
            if( _categoryIndex >= _categories.Length )
            {
                _categoryIndex = 0;
            }
            _currentCategory = _categories[ _categoryIndex ];
            return _currentCategory;
        }

        /// <summary>
        /// With an empty stack it logs an error and does nothing.
        /// </summary>
        public void ConsumeBackAction()
        {
            if( _backActions.Count < 1 )
            {
                Debug.LogError( "No back action remaining." );
                return;
            }
            UnityAction action = _backActions[ _backActions.Count - 1 ];
            // The action is removed before it runs, so if it adds or consumes back actions itself
            // it works on the already-shortened stack.
            _backActions.RemoveAt( _backActions.Count - 1 );
            action();
        }

        public void ClearBackActions()
        {
            // Replaces the list rather than clearing it, so a list someone else still holds keeps
            // its old entries.
            _backActions = new List<UnityAction>();
        }

        public void AddBackAction( UnityAction action )
        {
            _backActions.Add( action );
        }
    }
}
