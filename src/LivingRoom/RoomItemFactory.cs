/*
 * Builds living-room furniture from templates and tracks where items sit on grids of attach
 * points. RoomItemFactory.Init gathers scene root objects and prefabs into one hidden template
 * list. Make clones a template, parents it under RoomStack and calls AddAttachPointsToObject,
 * which measures bounds and uses RoomItemUtils to lay out row-major point grids spaced _pointSize
 * apart. A RoomItem keeps one occupied flag per grid cell; AffixFurniture, RemoveAffixedFurniture
 * and CanAffixFurniture mark or test rectangular footprints on it. RoomStack, OwnedItem and
 * OwnedCartridge hold the saved state, and GetSerializableObject strips scene references from
 * placed items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LivingRoom {

    /// <summary>
    /// Init must run before Make, MakeModel or GetDimensionsForShopInfo, because it fills
    /// _itemParent and rebuilds _prefabs.
    /// </summary>
    public class RoomItemFactory : SingletonKTBehavior<RoomItemFactory> {
        /// <summary>
        /// Grid spacing in world units. It sets cell counts everywhere, and Make copies it into
        /// each RoomItem.
        /// </summary>
        public float _pointSize = 0.05f;
        /// <summary>
        /// After Init this holds the scene's root furniture first, then the inspector prefabs. All
        /// of them are inactive templates that are looked up by GameObject name.
        /// </summary>
        public GameObject[] _prefabs;


        public GameObject _debugAttachPointPrefab;

        [FormerlySerializedAs("_shell")] 
        public GameObject _shellPreab;
        
        
        private Transform _itemParent;


        /// <summary>
        /// Turns a cell-center coordinate on a 2D face into a 3D offset built from the bounds
        /// extents.
        /// </summary>
        public delegate Vector3 AttachPointMapper(Vector2 curr, Bounds b);


        /// <summary>
        /// These two arrays are passed unchanged to every ObservableLightSwitch in InitLightSwitch.
        /// </summary>
        public string[] _standardLightColors;
        public float[] _standardIntensities;

        public void Init() {
            var items = 
                GameObject.Find("Room").transform.Find("living_room_items");
            this._itemParent = GameObject.Find("RoomStack").transform;
            
            // the root furniture objects!
            var rootObjs = new List<GameObject>();

            for(int i = 0; i < items.childCount; i++) {
                var rt = items.GetChild(i).gameObject;
                // Templates are deactivated so they stay hidden; MakeModel activates each clone.
                rt.SetActive(false);
                rootObjs.Add(rt);
            }

            for(int i = 0; i < _prefabs.Length; i++) {
                var rt = _prefabs[i];
                rt.SetActive(false);
                rootObjs.Add(rt);
            }

            // Scene roots come first, but MakeModel keeps the last name match, so a prefab that
            // shares a scene root's name wins.
            this._prefabs = rootObjs.ToArray();
        }

        /// <summary>
        /// Exact root names are checked first. Otherwise the text before the first underscore is
        /// lowercased, so "Table_Oak" gives "table" and maps to TABLE. Unknown names log an error
        /// and fall back to ATTACH_FLOOR.
        /// </summary>
        public RoomItemAttachType GetAttachType(string model) {
            if(model == "Root_Floor" || model == "Root_Floor_DebugNoSpace") {
                return RoomItemAttachType.FLOOR;
            }

            if(model == "Root_BackWall") {
                return RoomItemAttachType.WALL;
            }

            var prefix = model.ToString().Split('_')[0].ToLower();
            if(prefix == "table") {
                return RoomItemAttachType.TABLE;
            }
            if(prefix == "item") {
                return RoomItemAttachType.ATTACH_FLOOR;
            }

            if(prefix == "wall") {
                return RoomItemAttachType.ATTACH_WALL;
            }

            if(model.Contains("hiddenCoin")) {
                return RoomItemAttachType.ATTACH_FLOOR;
            }

            Debug.LogError("No roomattachtype for string " + prefix);
            return RoomItemAttachType.ATTACH_FLOOR;
        }

        /// <summary>
        /// Floor items turn about Y; wall items turn about Z because they lie flat against the
        /// wall. The attach points are then rebuilt for the new bounds, which also replaces
        /// _occupiedPoints with an all-false array.
        /// </summary>
        public RoomItem RotateItem90Degrees(RoomItem toRotate) {
            Vector3 rotForObj90 = new Vector3(0, 90, 0);
            if(toRotate._itemType == RoomItemAttachType.ATTACH_WALL) {
                rotForObj90 = new Vector3(0, 0, 90);
            }

            toRotate._transform.eulerAngles += rotForObj90;
            toRotate._eulerAngles = toRotate._transform.eulerAngles;
            return AddAttachPointsToObject(toRotate);
        }

        /// <summary>
        /// Returns cell centers in row-major order, index = y * columns + x, which is the same
        /// layout RoomItem.ColRowToNdx uses. Example: half-width 0.12 with pointSize 0.05 rounds up
        /// to 0.125, which gives 5 columns; x then runs -0.1, -0.05, 0, 0.05, 0.1.
        /// </summary>
        private Vector3[] MapPointsToFace(RoomItemAttachType rit, Bounds b) {
            AttachPointMapper func = RoomItemUtils.GetMapper(rit);


            Vector2 extents2D = RoomItemUtils.Get2DExtents(b, rit);
            extents2D = RoomItemUtils.RoundExtents2DToPointSize(extents2D, _pointSize);
            Vector2 dimensions = RoomItemUtils.GetDimensionsFromExtents2D(extents2D, _pointSize);

            // The cell counts are floats, so the product is rounded to get the array length.
            Vector3[] points = new Vector3[Mathf.RoundToInt(dimensions.x * dimensions.y)];

            Vector2 curr = new Vector2(-extents2D.x, -extents2D.y) + new Vector2(_pointSize / 2f, _pointSize / 2f);
            float resetX = curr.x;
            for(int y = 0; y < dimensions.y; y++) {
                for(int x = 0; x < dimensions.x; x++) {
                    int ndx = y * (int)dimensions.x + x;
                    Vector3 point = func(curr, b);
                    points[ndx] = point;
                    curr.x += _pointSize;
                }
                curr.y += _pointSize;
                curr.x = resetX;
            }
            return points;
        }

        public RoomItem RecoverDeserialized(RoomItem data, bool debug = false) {  
            // Make replaces _occupiedPoints with a fresh array, so the saved flags are kept here
            // and put back afterwards.
            var oldOcc = data._occupiedPoints;
            // Make fills and returns the RoomItem passed to it, so item and data are the same
            // object. Because data is not null, the saved _eulerAngles are applied instead of the
            // prefab's rotation.
            RoomItem item = this.Make(data._ownedItem, data);
            item._ownedItem = data._ownedItem;
            item._transform.name = item._ownedItem.GetNickname();

            item._occupiedPoints = oldOcc;

            item._lightHex = data._lightHex;
            item._attachNdx = data._attachNdx;
            item._attachedItemIIDs = data._attachedItemIIDs;
            item._position = data._position;

            if(data.HasLight()) {
                InitLightSwitch(data);
            }

            // This count is used only for the debug print below.
            int occupiedCount = 0;
            foreach(bool b in item._occupiedPoints) {
                if(b) {
                    occupiedCount++;
                }
            }
            
            if(ModuleModel.instance._debugFurniture) {
                print("Recovered " + item._ownedItem.GetItemID() + ", occupied points: " + occupiedCount);
            }
            return item;
        }

        /// <summary>
        /// Returns an active clone of the last template whose name matches, with the template's
        /// rotation. Logs an error and returns null if no template has that name.
        /// </summary>
        public GameObject MakeModel(string item) {
            GameObject prefabToUse = null;
            for(int i = 0; i < _prefabs.Length; i++) {
                if(_prefabs[i].name == item.ToString()) {
                    prefabToUse = _prefabs[i];
                }
            }

            if(prefabToUse == null) {
                Debug.LogError("No prefab available named " + item);
                return null;
            }

            GameObject ins = UnityEngine.Object.Instantiate(prefabToUse);
            ins.transform.eulerAngles = prefabToUse.transform.eulerAngles;
            ins.SetActive(true);
            return ins;
        }

        private RoomItem AddAttachPointsToObject(RoomItem itemToFill) {

            var obj = itemToFill._transform.gameObject;
            // TransformUtils.Get3DBounds measures the item after its rotation is set, so the grid
            // follows the rotated shape.
            var b = TransformUtils.Get3DBounds(obj.transform, true);

            RoomItemAttachType rit = this.GetAttachType(itemToFill._ownedItem._model);
            Vector3[] top = new Vector3[0];
            Vector3[] bot = new Vector3[0];
           
            // A TABLE gets both a bottom grid, to rest on a surface, and a top grid, to hold
            // items. FLOOR and WALL get only a top grid; ATTACH_FLOOR and ATTACH_WALL get only a
            // bottom grid.
            if(rit == RoomItemAttachType.ATTACH_FLOOR || rit == RoomItemAttachType.TABLE) {
                bot = MapPointsToFace(RoomItemAttachType.ATTACH_FLOOR, b);
            }

            if(rit == RoomItemAttachType.FLOOR || rit == RoomItemAttachType.TABLE) {
                top = MapPointsToFace(RoomItemAttachType.FLOOR, b);
            }

            if(rit == RoomItemAttachType.ATTACH_WALL) {
                bot = MapPointsToFace(RoomItemAttachType.ATTACH_WALL, b);
            }

            if(rit == RoomItemAttachType.WALL) {
                top = MapPointsToFace(RoomItemAttachType.WALL, b);
            }

            if(top.Length >= 0) {
                Collider[] colliders = obj.GetComponents<Collider>();
                // If the model has no colliders, a BoxCollider sized to the full measured bounds
                // is added, so _colliders is never empty.
                if(colliders.Length == 0) {
                    // put a box collider on it.
                    BoxCollider col = obj.AddComponent<BoxCollider>();
                    col.size = b.extents * 2;
                    colliders = new Collider[] { col };
                }

                itemToFill._colliders = colliders;
            }


            Vector2 dims = GetDimensionsForItem(rit, b);

            itemToFill._dimensions = new Vector2(dims.x, dims.y);
            itemToFill._pointsOnTop = top;
            itemToFill._pointsOnBottom = bot;
            itemToFill._itemType = rit;
            itemToFill._bounds = b;

            // One flag per cell, all false. The length equals dims.x * dims.y, matching a floor or
            // wall top grid made from the same bounds.
            itemToFill._occupiedPoints = new bool[Mathf.RoundToInt(dims.x * dims.y)];

            return itemToFill;
        }

        public RoomItem Make(OwnedItem ownedItem, RoomItem itemToFill = null) {
            bool isNew = itemToFill == null;
            // A new RoomItem keeps the prefab's rotation. A refilled one applies its stored
            // _eulerAngles before the bounds are measured.
            itemToFill = itemToFill == null ? new RoomItem() : itemToFill;
            GameObject o = MakeModel(ownedItem._model);
            if (isNew) {
                itemToFill._eulerAngles = o.transform.eulerAngles;
            }
            o.transform.eulerAngles = itemToFill._eulerAngles;
            itemToFill._ownedItem = ownedItem;
            itemToFill._transform = o.transform;
            itemToFill = AddAttachPointsToObject(itemToFill);
            itemToFill._pointSize = this._pointSize;
            itemToFill._debugAttachPointPrefab = this._debugAttachPointPrefab;
            itemToFill._shellPrefab = this._shellPreab;
            o.transform.name = itemToFill._ownedItem.GetNickname();
            // Parenting happens after the bounds and points are computed.
            o.transform.SetParent(this._itemParent);

            if(itemToFill.HasLight()) {
                InitLightSwitch(itemToFill);
            }
            return itemToFill;
        }

        /// <summary>
        /// Measures a template without cloning it. The template is activated only while its bounds
        /// are read and then hidden again. Returns Vector2.one with an error when no template has
        /// that name.
        /// </summary>
        public Vector2 
            GetDimensionsForShopInfo(string modelName, RoomItemAttachType rit) {

            foreach(GameObject p in _prefabs) {
                if(p.name == modelName) {
                    p.SetActive(true);
                    Bounds bounds = TransformUtils.Get3DBounds(p.transform, true);
                    p.SetActive(false);
                    return GetDimensionsForItem(rit, bounds);
                }
            }
            Debug.LogError("Could not get dimensions for shop info for model: " + modelName + ", because no such prefab existed in the factory.");
            return Vector2.one;
        }


        /// <summary>
        /// A TABLE is sized by its footprint, like FLOOR, because Get2DExtents does not handle
        /// TABLE. For example, extents x 0.3 and z 0.12 with pointSize 0.05 give 12 by 5 cells.
        /// </summary>
        public Vector2 GetDimensionsForItem(RoomItemAttachType rit, Bounds b) {
            var modified = rit;
            if(rit == RoomItemAttachType.TABLE) {
                modified = RoomItemAttachType.FLOOR;
            }
            Vector2 extents2D = RoomItemUtils.Get2DExtents(b, modified);
            extents2D = RoomItemUtils.RoundExtents2DToPointSize(extents2D, _pointSize);
            return RoomItemUtils.GetDimensionsFromExtents2D(extents2D, _pointSize);
        }

        /// <summary>
        /// Reuses an existing switch component or adds one, then initializes it with the item's
        /// saved _lightHex.
        /// </summary>
        public void InitLightSwitch(RoomItem item) {
            ObservableLightSwitch obs = item._transform.GetComponent<ObservableLightSwitch>();
            if(obs == null) {
                obs = item._transform.gameObject.AddComponent<ObservableLightSwitch>();
            }
            obs.Init(_standardLightColors, _standardIntensities, item._lightHex);
        }
    }

    public static class RoomItemUtils {

        /// <summary>
        /// Floor types use the horizontal x and z extents; wall types use x and y. Any other type,
        /// including TABLE, logs an error and returns Vector2.one.
        /// </summary>
        public static Vector2 Get2DExtents(Bounds b, RoomItemAttachType rit) {
            if(rit == RoomItemAttachType.FLOOR || rit == RoomItemAttachType.ATTACH_FLOOR) {
                return new Vector2(b.extents.x, b.extents.z);
            }
            if(rit == RoomItemAttachType.WALL || rit == RoomItemAttachType.ATTACH_WALL) {
                return new Vector2(b.extents.x, b.extents.y);
            }
            Debug.LogError("Unknown roomitemtype");
            return Vector2.one;
        }

        /// <summary>
        /// Rounds each full width up to a whole number of cells, then halves it back to an extent.
        /// For example, 0.24 / 0.05 = 4.8, which rounds up to 5, giving 5 × 0.025 = 0.125.
        /// </summary>
        public static Vector2 RoundExtents2DToPointSize(Vector2 extents2D, float pointSize) {
            return new Vector2(Mathf.CeilToInt(extents2D.x * 2f / pointSize) * pointSize/2f, Mathf.CeilToInt(extents2D.y * 2f / pointSize) * pointSize/2f);
        }

        /// <summary>
        /// Full width divided by pointSize gives the cell count. After RoundExtents2DToPointSize
        /// this is a whole number, apart from float error.
        /// </summary>
        public static Vector2 GetDimensionsFromExtents2D(Vector2 extents2D, float pointSize) {
            return new Vector2(extents2D.x * 2f / pointSize, extents2D.y * 2f / pointSize);
        }


        /// <summary>
        /// The mappers add no bounds center, so their points are offsets that ShowAttachPoints uses
        /// as local positions. Attach-floor points sit on the bottom face, floor points on the top
        /// face, attach-wall points on +z, and wall points on -z.
        /// </summary>
        private static Vector3 AttachFloorMapper(Vector2 curr, Bounds bounds) {
            return new Vector3(curr.x, -bounds.extents.y, curr.y);
        }
        private static Vector3 AttachWallMapper(Vector2 curr, Bounds bounds) {
            return new Vector3(curr.x, curr.y, bounds.extents.z);
        }
        private static Vector3 WallMapper(Vector2 curr, Bounds bounds) {
            return new Vector3(curr.x, curr.y, -bounds.extents.z);
        }
        private static Vector3 FloorMapper(Vector2 curr, Bounds bounds) {
            return new Vector3(curr.x, bounds.extents.y, curr.y);
        }

        /// <summary>
        /// TABLE reaches the default case, which logs an error and returns FloorMapper;
        /// AddAttachPointsToObject never passes TABLE here.
        /// </summary>
        public static RoomItemFactory.AttachPointMapper GetMapper(RoomItemAttachType rit) {
            switch(rit) {
                case RoomItemAttachType.FLOOR:
                    return FloorMapper;
                case RoomItemAttachType.WALL:
                    return WallMapper;
                case RoomItemAttachType.ATTACH_WALL:
                    return AttachWallMapper;
                case RoomItemAttachType.ATTACH_FLOOR:
                    return AttachFloorMapper;
                default:
                    Debug.LogError("Unknown roomitemtype");
                    return FloorMapper;
            }
        }

        /// <summary>
        /// Turns marker "top_i" red for each occupied cell i. This relies on ShowAttachPoints
        /// having created those markers with the same row-major indexes.
        /// </summary>
        public static void MarkOccupiedPoints(RoomItem hasOccupied) {
            for(int i = 0 ; i < hasOccupied._occupiedPoints.Length; i++) {
                if(hasOccupied._occupiedPoints[i]) {
                    Transform point = hasOccupied._transform.Find("attachPoints");
                    if(point != null) {
                        var t = point.Find("top_" + i);
                        t.GetComponent<MeshRenderer>().material.color = Color.red;
                    }
                }
            }
        }
        
        /// <summary>
        /// max is the longer side in cells, and min holds the sum of both sides. For example, (1,1)
        /// is SMALL, (2,1) has sum 3 and is MEDIUM, and (3,1) is LARGE.
        /// </summary>
        public static FurnitureSize GetFurnitureSize(Vector2 dimensions) {
            float max = Mathf.Max(dimensions.x, dimensions.y);
            float min = dimensions.x + dimensions.y;
            if(max > 2) {
                return FurnitureSize.LARGE;
            }
            if(min > 2) {
                return FurnitureSize.MEDIUM;
            }
            return FurnitureSize.SMALL;
        }

    }

    [Serializable]
    public class RoomStack {
        public string _id;
        public List<RoomItem> _placedItems;
        public List<OwnedItem> _ownedItems;
        public List<OwnedCartridge> _ownedCartridges;
        public WorldDecorationSet _worldSettings;

        public RoomStack(string id) {
            this._id = id;
            this._placedItems = new List<RoomItem>();
            this._ownedItems = new List<OwnedItem>();
            this._ownedCartridges = new List<OwnedCartridge>();
        }

        /// <summary>
        /// Placed items are copied through GetSerializeableCopy. The owned-item, cartridge and
        /// world-setting references are shared with this stack, not cloned.
        /// </summary>
        public RoomStack GetSerializableObject() {
            var stack = new RoomStack(this._id);
            for(int i = 0;  i < this._placedItems.Count; i++) {
                stack._placedItems.Add(this._placedItems[i].GetSerializeableCopy());
            }
            stack._ownedItems = this._ownedItems;
            stack._ownedCartridges = this._ownedCartridges;
            stack._worldSettings = this._worldSettings;
            return stack;
        }

        public override string ToString() {
            return string.Format("Roomstack {0}: {1} placed, {2} items, {3} games", this._id, this._placedItems.Count, this._ownedItems.Count, this._ownedCartridges.Count);
        }
    }

    [Serializable]
    public class RoomItem   {
        public OwnedItem _ownedItem;
        public RoomItemAttachType _itemType;
        public Transform _transform;
        public Collider[] _colliders;
        public Vector3[] _pointsOnTop;
        public Vector3[] _pointsOnBottom;
        public Vector2 _dimensions;
        public Vector3 _eulerAngles;
        /// <summary>
        /// Nullable so serialized copies can clear it. Only ShowAttachPoints reads .Value, and only
        /// on its debug shell path for non-root items.
        /// </summary>
        public Bounds? _bounds;
        public float _pointSize;
        public GameObject _shellPrefab;
        public GameObject _debugAttachPointPrefab;

        /// <summary>
        /// One flag per cell of this item's top grid, in row-major order with _dimensions.x
        /// columns.
        /// </summary>
        public bool[] _occupiedPoints;

        /// <summary>
        /// Holds the GetItemID values of items affixed onto this one.
        /// </summary>
        public List<string> _attachedItemIIDs;
        /// <summary>
        /// Set on an affixed item: the host cell index where its footprint starts.
        /// </summary>
        public int _attachNdx;
        public Vector3 _position;
        public string _lightHex;

        public RoomItem() {
            this._attachedItemIIDs = new List<string>();
        }

        /// <summary>
        /// Keeps data fields only; transforms, colliders, points and prefabs are left unset. Arrays
        /// and lists are shared with the original.
        /// </summary>
        public RoomItem GetSerializeableCopy() {
            return new RoomItem() {
                _occupiedPoints = _occupiedPoints,
                _attachNdx = _attachNdx,
                _ownedItem = _ownedItem,
                _itemType = _itemType,
                _attachedItemIIDs = _attachedItemIIDs,
                _bounds = null,
                _position = _position,
                _eulerAngles = _eulerAngles,
                _lightHex = _lightHex
            };
        }

        /// <summary>
        /// A light is a direct child named "light". GetLight assumes that child exists.
        /// </summary>
        public bool HasLight() {
            return this._transform.Find("light") != null;
        }

        public Light GetLight() {
            return this._transform.Find("light").GetComponent<Light>();
        }

        /// <summary>
        /// Row-major index: with 5 columns, col 2 row 1 gives index 7.
        /// </summary>
        private int ColRowToNdx(int col, int row) {
            return row * Mathf.FloorToInt(this._dimensions.x) + col;
        }

        public bool IsPointOccupied(int col, int row) {
            return this._occupiedPoints[this.ColRowToNdx(col, row)];
        }

        public void SetPointOccupation(int col, int row, bool state) {
            this._occupiedPoints[this.ColRowToNdx(col, row)] = state;
        }

        public void TurnCollider(bool state) {
            foreach(Collider c in _colliders) {
                c.enabled = state;
            }
        }

        public bool UsesFloorDimensions() {
            return _itemType == RoomItemAttachType.ATTACH_FLOOR ||
                _itemType == RoomItemAttachType.FLOOR || _itemType == RoomItemAttachType.TABLE;
        }

        public bool UsesWallDimensions() {
            return _itemType == RoomItemAttachType.ATTACH_WALL ||
                _itemType == RoomItemAttachType.WALL;
        }

        public bool SameAttachTypeAs(RoomItem other) {
            return (UsesWallDimensions() && other.UsesWallDimensions()) || (UsesFloorDimensions() && other.UsesFloorDimensions());
        }


        /// <summary>
        /// When shown for a forItem of the other attach family, this returns an empty list. Markers
        /// that already exist are left as they are, and an empty list is returned. Passing false
        /// destroys the markers. Otherwise it builds the "top_i" markers and returns their
        /// transforms.
        /// </summary>
        public List<Transform> ShowAttachPoints(bool show, RoomItem forItem) {
            List<Transform> attachPoints = new List<Transform>();
            if(forItem != null) {
                if(!SameAttachTypeAs(forItem) && show) {
                    return attachPoints;
                }
            }

            Transform existing = _transform.Find("attachPoints");
            if(show && existing != null) {
                return attachPoints;
            }
            
            if(!show) {
                if(existing != null) {
                    UnityEngine.Object.Destroy(existing.gameObject);
                }
                return attachPoints;
            }

            var obj = new GameObject("attachPoints");
            Transform attachPointParent = obj.transform;
            Color col = new Color(0.7f, 0.7f, 1f, 1f);
            attachPointParent.SetParent(this._transform);
            attachPointParent.localPosition = Vector3.zero;

            // Floor-family markers get a world rotation of 90° about X; wall markers get none.
            bool needsRot = _itemType == RoomItemAttachType.ATTACH_FLOOR || _itemType == RoomItemAttachType.FLOOR || _itemType == RoomItemAttachType.TABLE;
            var attRot = needsRot ? new Vector3(90, 0, 0) : Vector3.zero;
            for(int i = 0; i < _pointsOnTop.Length; i++) {
                GameObject point = UnityEngine.Object.Instantiate(_debugAttachPointPrefab, attachPointParent);
                // Lifted 0.01 above the face and shrunk to a fifth of the prefab's scale.
                point.transform.localPosition = _pointsOnTop[i] + new Vector3(0f, 0.01f, 0f);
                point.name = "top_" + i;
                point.GetComponent<MeshRenderer>().material.color = col;
                point.transform.localScale = point.transform.localScale * 0.2f;
                point.transform.eulerAngles = attRot;
                attachPoints.Add(point.transform);
            }

            if(ModuleModel.instance._debugFurniture) {

                // Bottom markers are made only in furniture debug mode and are not added to the
                // returned list.
                for(int i = 0; i < _pointsOnBottom.Length; i++) {
                    GameObject point = UnityEngine.Object.Instantiate(_debugAttachPointPrefab, attachPointParent);
                    point.transform.localPosition = _pointsOnBottom[i];
                    point.name = "bot_" + i;
                    point.GetComponent<MeshRenderer>().material.color = col;
                    point.transform.eulerAngles = attRot;
                }
            }

            var isRootItem = LivingRoomUtils.IsRootFurnitureObject(this._ownedItem._model);
            if(isRootItem || !ModuleModel.instance._debugFurniture) {
                return attachPoints;
            }
            Bounds b = this._bounds.Value;

            // draw a shell around this item.
            GameObject shell = UnityEngine.Object.Instantiate(_shellPrefab);

            // The footprint uses the rounded-up grid size, and the remaining axis uses the real
            // bounds. Scaling by 1.01 makes the shell slightly larger than that box.
            if(UsesFloorDimensions()) {
                shell.transform.localScale = new Vector3(_dimensions.x * _pointSize, b.extents.y * 2f, _dimensions.y * _pointSize);
            } else if(UsesWallDimensions()) {
                shell.transform.localScale = new Vector3(_dimensions.x * _pointSize, _dimensions.y * _pointSize, b.extents.z * 2f);
            } else {
                Debug.LogError("Don't know how to show debug points for item of type: " + _itemType);
            }

            shell.transform.SetParent(attachPointParent);

            shell.name = "shell";
            shell.transform.localScale *= 1.01f;
            shell.transform.localPosition = Vector3.zero;
            shell.transform.localEulerAngles = Vector3.zero;

            return attachPoints;
        }

        /// <summary>
        /// Repeated subtraction gives the row and the remainder gives the column: with 5 columns,
        /// index 12 becomes col 2, row 2.
        /// </summary>
        private Vector2 NdxToColRow(int ndx, Vector2 dimensions) {
            int rows = 0;
            while(ndx >= dimensions.x) {
                ndx -= Mathf.RoundToInt(dimensions.x);
                rows++;
            }
            return new Vector2(ndx, rows);
        }

        /// <summary>
        /// Cells are computed on this item's grid for a footprint of the given size. Cells past the
        /// right or bottom edge are dropped, not wrapped. For example, on a 5-wide host, origin 3
        /// with a 3×1 footprint keeps only indexes 3 and 4.
        /// </summary>
        private List<int> GetIndexesForPoints(int affixOrigin, Vector2 dimensions) {
            List<int> toReturn = new List<int>();

            Vector2 asColRow = this.NdxToColRow(affixOrigin, this._dimensions);
            for(int y = 0; y < dimensions.y; y++) {
                for(int x = 0; x < dimensions.x; x++) {
                    int yy = (int)asColRow.y + y;
                    int xx = (int)asColRow.x + x;

                    bool xInBounds = xx < this._dimensions.x;
                    bool yInBounds = yy < this._dimensions.y;
                    if(xInBounds && yInBounds) {
                        toReturn.Add(yy * (int)this._dimensions.x + xx);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Marks cells without checking them, so callers should call CanAffixFurniture first.
        /// Records the placed item's current world position and its origin index.
        /// </summary>
        public void AffixFurniture(RoomItem furniturePoints, int affixOrigin, Vector3 position) {
            furniturePoints._position = furniturePoints._transform.position;
            _attachedItemIIDs.Add(furniturePoints._ownedItem.GetItemID());
            furniturePoints._attachNdx = affixOrigin;
            foreach(int ndx in GetIndexesForPoints(affixOrigin, furniturePoints._dimensions)) {
                this._occupiedPoints[ndx] = true;
            }
        }

        /// <summary>
        /// Clears cells using the stored _attachNdx and the item's current _dimensions. These must
        /// match the values used when it was affixed for the same cells to be cleared.
        /// </summary>
        public void RemoveAffixedFurniture(RoomItem furniturePoints) {
            _attachedItemIIDs.Remove(furniturePoints._ownedItem.GetItemID());
            foreach(int ndx in GetIndexesForPoints(furniturePoints._attachNdx, furniturePoints._dimensions)) {
                this._occupiedPoints[ndx] = false;
            }
        }

        public void MoveTo(Vector3 pos) {
            _transform.position = pos;
            _position = pos;
        }

        /// <summary>
        /// A footprint that overhangs the grid yields fewer indexes than dims.x × dims.y and is
        /// rejected; the 3×1 example above returns false. Any single occupied cell also rejects the
        /// placement.
        /// </summary>
        public bool CanAffixFurniture(RoomItem furniturePoints, int affixOrigin) {
            List<int> indexList = GetIndexesForPoints(affixOrigin, furniturePoints._dimensions);
            int totalIndexesForFurniture = Mathf.FloorToInt(furniturePoints._dimensions.x * furniturePoints._dimensions.y);

            if(indexList.Count != totalIndexesForFurniture) {
                return false;
            }

            foreach(int ndx in indexList) {
                if(_occupiedPoints[ndx]) {
                    return false;
                }
            }

            return true;
        }
    }


    [Serializable]
    public class OwnedItem {
        public string _id = string.Empty;
        public string _model = string.Empty;

        public long _purchaseTime;
        public int _serial;
        /// <summary>
        /// The model name comes from the id. The serial falls in 0–9,999,999, since Unity's integer
        /// Random.Range excludes its maximum.
        /// </summary>
        public OwnedItem(string id) {
            this._id = id;
            this._model = LivingRoomUtils.GetFurnitureModelNameFromID(id);
            this._purchaseTime = TimeUtils.GetUnixTime();
            this._serial = UnityEngine.Random.Range(0, 10000000);
        }

        /// <summary>
        /// Leaves _id and _model empty and the numbers zero.
        /// </summary>
        public OwnedItem() {}

        /// <summary>
        /// Used as the GameObject name for the item's model.
        /// </summary>
        public string GetNickname() {
            return this._model + this._serial;
        }

        /// <summary>
        /// Concatenates id, purchase time and serial; this string is what hosts store in
        /// _attachedItemIIDs.
        /// </summary>
        public string GetItemID() {
            return this._id + this._purchaseTime + this._serial;
        }

        public override string ToString() {
            return GetNickname();
        }

        /// <summary>
        /// The translated suffix is a format string: {0} is the translated model name and {1} is
        /// the purchase date as MM/dd/yy.
        /// </summary>
        public string GetInfoString() {
            string modelName = SingletonMonoBehavior<Translation>.instance.Get(LivingRoomUtils.GetModelTranslationKey(_model));
            string suffix = SingletonMonoBehavior<Translation>.instance.Get("ROOM_INFO_PANEL_SUFFIX");
            string dateText = TimeUtils.UnixTimeStampToDateTime(_purchaseTime).ToString("MM/dd/yy");
            return string.Format(suffix, modelName, dateText);
        }
    }


    [Serializable]
    public class OwnedCartridge {
        public LivingRoomGame _game;
        public long _purchaseTime;
        public bool _isDemo;

        /// <summary>
        /// _isDemo is not set here and stays false unless assigned elsewhere.
        /// </summary>
        public OwnedCartridge(LivingRoomGame game) {
            _game = game;
            _purchaseTime = TimeUtils.GetUnixTime();
        }

        public override string ToString() {
            return _game.ToString() + _purchaseTime + _isDemo;
        }
    }
}
