/*
 * Creates the game-cartridge object for an owned cartridge and sets it on its shelf. Init must run
 * first, because Make parents every cartridge under the "Cartridges" object that Init looks up.
 * Make picks the label texture and colour for the cartridge's game from the two inspector
 * dictionaries and colours fresh copies of the front and back materials. It then initialises the
 * GameCartridge component and moves the cartridge to the latch point of the shelf that matches the
 * game's place in the LivingRoomGame enum. It returns an Observable added to the cartridge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace LivingRoom
{
   public class CartridgeFactory : SingletonKTBehavior<CartridgeFactory>
   {
      [Serializable]
      public class CartridgePicDictionary : SerializableDictionary<LivingRoomGame, Texture2D>
      {
      }
      [Serializable]
      public class CartridgeColorDictionary : SerializableDictionary<LivingRoomGame, Color>
      {
      }
      public GameObject _cartridgePrefab;
      [Inspectionary("Key", "Value")]
      public CartridgePicDictionary _pics;
      [Inspectionary("Key", "Value")]
      public CartridgeColorDictionary _colors;

      Transform _cartridgeParent;

      public void Init()
      {
         _cartridgeParent = GameObject.Find("Cartridges").transform;
      }

      public Observable Make(OwnedCartridge ownedCart)
      {
         LivingRoomGame game = ownedCart._game;

         if (ModuleModel.instance._debugFurniture)
         {
            print("MADE CARTRIDGE: " + ownedCart.ToString());
         }

         // A game with no picture entry gets a new 1x1 texture instead.
         Texture2D pic = _pics.ContainsKey(game) ? _pics[game] : new Texture2D(1, 1);
         GameObject cartInst = Instantiate(_cartridgePrefab);
         MeshRenderer front_rend = cartInst.transform.Find("parent/cart").GetComponent<MeshRenderer>();
         MeshRenderer back_rend = cartInst.transform.Find("parent/cart_back").GetComponent<MeshRenderer>();
         // Fresh materials per cartridge, so the colour set below affects only this instance.
         Material fmat = new Material(front_rend.material);
         Material bmat = new Material(back_rend.material);
         if (_colors.ContainsKey(game))
         {
            fmat.color = _colors[game];
         }
         else {
            print("CARTRIDGE FOR: " + game + " didn't know what color it should be.");
            // A game with no colour entry is logged and gets a random colour, which can differ on
            // each Make call.
            fmat.color = ColorUtils.Random(0f, 1f);
         }

         // The back always takes the front's final colour, including a random one.
         bmat.color = fmat.color;
         front_rend.material = fmat;
         back_rend.material = bmat;
         GameCartridge gc = cartInst.GetComponent<GameCartridge>();
         // childCount is read before SetParent below, so it is the number of children the parent
         // had before this cartridge joined, e.g. 0 for the first one.
         gc.Init(pic, Color.white, game, ownedCart, _cartridgeParent.childCount);
         cartInst.name = "Cart_" + game;
         gc.transform.SetParent(_cartridgeParent);

         //Now, take the cart and put it on the shelf it belongs to
         List<GameShelf> shelves = RoomStackVO.instance._shelves;
         List<LivingRoomGame> gameEnums = EnumUtils.GetValues<LivingRoomGame>().ToList();
         // Shelves match the enum in reverse order. With 5 shelves, the first enum value goes to
         // shelf 4 and the fifth to shelf 0.
         int shelfIndex = shelves.Count - 1 - gameEnums.IndexOf(game);
         GameShelf shelfBelongsTo = shelves[shelfIndex];
         shelves[shelfIndex]._occupied = true;

         gc._shelf = shelfBelongsTo;
         shelfBelongsTo._occupied = true;
         gc.gameObject.transform.position = shelfBelongsTo._latchPoint.transform.position;
         gc.gameObject.transform.eulerAngles = RoomStackVO.instance._cartShelfRotation;

         // The returned Observable is initialised with null and linked back to the cartridge.
         Observable gcObservable = gc.gameObject.AddComponent<Observable>();
         gcObservable.Init(null);
         gcObservable._gameCartridge = gc;
         return gcObservable;
      }
   }
}
