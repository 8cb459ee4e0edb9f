/*
 * Builds a box object that shows a shrunken copy of an owned room item. Make instantiates the box
 * prefab, gets the item from RoomItemFactory and moves it into the slot of the box's placeholder
 * "Model/Item". It then scales the item to fit the "Model" mesh bounds, removes the placeholder
 * and applies any per-model rotation from _itemOffsetsInBox. Finally it gives the box its own
 * material copies and hands the item to the box's FurnitureBoxManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LivingRoom;
using Shop;

public class FurnitureBoxFactory : SingletonKTBehavior<FurnitureBoxFactory>
{
   public GameObject _prefab;

   /// <summary>
   /// Keyed by the item's model name, not by the id passed to Make; each value is added to the
   /// item's local Euler angles once it sits in the box.
   /// </summary>
   public Dictionary<string, Vector3> _itemOffsetsInBox;

   public FurnitureBoxFactory()
   {
      // Each listed model is turned a further 40 degrees about its local x axis inside the box.
      Dictionary<string, Vector3> dict = new Dictionary<string, Vector3>();
      dict.Add("item_pizza", new Vector3(40f, 0f, 0f));
      dict.Add("item_plate", new Vector3(40f, 0f, 0f));
      dict.Add("item_frenchfries", new Vector3(40f, 0f, 0f));
      dict.Add("item_donutbox", new Vector3(40f, 0f, 0f));
      dict.Add("item_cup2", new Vector3(40f, 0f, 0f));
      dict.Add("item_cup1", new Vector3(40f, 0f, 0f));
      _itemOffsetsInBox = dict;
   }

   public void Init()
   {
   }

   public FurnitureBoxManager Make(string id)
   {
      Transform boxInst = Instantiate(_prefab).transform;

      RoomItem room_item = LivingRoom.RoomItemFactory.instance.Make(new OwnedItem(id));

      //Disable the light by default.
      if (room_item.HasLight())
      {
         room_item.GetLight().enabled = false;
      }

      Transform rt_i = room_item._transform;
      Vector3 originalRt = rt_i.eulerAngles;
      Transform cannabistItemReplace = boxInst.Find("Model");
      Transform kanjams2 = cannabistItemReplace.Find("Item");

      // Puts the item where the placeholder is. The angles saved just before are then added back
      // on top of the rotation PasteData leaves.
      TransformUtils.PasteData(kanjams2, rt_i);
      rt_i.transform.eulerAngles = originalRt + rt_i.transform.eulerAngles;

      //Scale the thing down to fit in the bounds. 
      Vector3 rendBounds = cannabistItemReplace.GetComponent<MeshRenderer>().bounds.extents;
      Vector3 assBounds = rt_i.GetComponent<MeshRenderer>().bounds.extents;
      float xScale = rendBounds.x / assBounds.x;
      // The height ratio uses 1.2 times the item's extent, so on y the item needs 20% more room
      // than its raw size.
      float yScale = rendBounds.y / (assBounds.y * 1.2f);
      float zScale = rendBounds.z / assBounds.z;

      //Use the best non-overshooting scale to fit the thing into the bounds.
      float best_scale = xScale;
      // Picks the smallest of the three ratios. Example: box extents (1,1,1) and item extents
      // (2,0.5,4) give x 0.5, y 1/0.6≈1.67 and z 0.25. So z wins, and the scale is multiplied by
      // 0.25 × 0.66 = 0.165.
      if (yScale <= xScale && yScale <= zScale)
      {
         best_scale = yScale;
      }
      else if (zScale <= xScale && zScale <= yScale)
      {
         best_scale = zScale;
      }

      rt_i.transform.localScale *= (best_scale * 0.66f);

      // The item takes the placeholder's parent so it moves with the box model. The placeholder is
      // then destroyed and the item renamed.
      rt_i.SetParent(kanjams2.parent);

      //On your way out the door...
      UnityEngine.Object.Destroy(kanjams2.gameObject);
      rt_i.name = "Item2";

      Vector3 offset = Vector3.zero;
      string id_1 = room_item._ownedItem._model;

      if (_itemOffsetsInBox.ContainsKey(id_1))
      {
         rt_i.transform.localEulerAngles += _itemOffsetsInBox[id_1];
      }

      FurnitureBoxManager boxProps = boxInst.GetComponent<FurnitureBoxManager>();
      // Copies both materials so later changes to this box's materials don't reach other boxes
      // that share the prefab's originals.
      boxProps._fadeBoxMaterial = new Material(boxProps._fadeBoxMaterial);
      boxProps._opaqueBoxMaterial = new Material(boxProps._opaqueBoxMaterial);
      boxProps.SetRoomItem(room_item);

      return boxProps;
   }
}
