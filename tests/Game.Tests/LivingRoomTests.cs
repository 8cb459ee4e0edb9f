/*
 * Checks the living-room module: the room stack's round trip through the DB, floor grid occupancy,
 * the world decorator's tables, console mote scoring and aim accuracy, and whole flows that switch
 * modules through ModuleController. Scenes are built in layers. MakeRoom sets up the module model,
 * controller, room stack and a module factory whose prefabs sit under an inactive parent.
 * MakeFurnitureScene adds item templates, the decorator and the shelves, and RecoverSavedRoom
 * saves a decorated room, reads it back and enters the furniture module. PlacingABoughtPiece
 * stacks these on a booted app with the treasure box and yes/no modal prefabs, so tests can drive
 * taps and modal answers through Engine frames.
 */
using System.Collections.Generic;
using System.Linq;
using LivingRoom;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static ShopTests; // At and Add: scene objects along a slash path

public class LivingRoomTests
{
	public LivingRoomTests()
	{
		// xUnit makes a new instance for every test, so each one starts on a reset engine.
		Engine.Reset();
	}

	private static OwnedItem Furniture(string model)
	{
		// Items are built from the ID the model name maps to, and the tests compare items by that
		// ID.
		return new OwnedItem(LivingRoomUtils.GetIDFromFurnitureModel(model));
	}

	[Fact]
	public void SavedRoomRoundTripsThroughDBAndDemoCopiesStayUnpurchased()
	{
		GameObject go = new GameObject("LivingRoom");
		// A disabled component gets no Start or Update from Unity, so App is present without
		// running.
		go.AddComponent<App>().enabled = false;
		go.AddComponent<ModuleModel>();
		RoomStackVO vo = go.AddComponent<RoomStackVO>();
		vo._roomStack = new RoomStack("device");
		RoomItem lamp = new RoomItem { _ownedItem = Furniture("Item_Lamp"), _position = new Vector3(1f, 2f, 3f), _eulerAngles = new Vector3(0f, 90f, 0f) };
		vo._roomStack._placedItems.Add(lamp);
		vo._roomStack._ownedItems.Add(lamp._ownedItem);
		vo._roomStack._ownedCartridges.Add(new OwnedCartridge(LivingRoomGame.FROGJUMP));
		vo._roomStack._ownedCartridges.Add(new OwnedCartridge(LivingRoomGame.SUDOKU) { _isDemo = true });

		// Saving and then replacing the stack with the copy read back means the assertions see
		// only what survived serialization.
		vo.SaveStack(DBKey.ROOM_STACK);
		vo._roomStack = vo.RecoverSerializedStack(DBKey.ROOM_STACK);

		RoomItem back = vo._roomStack._placedItems.Single();
		Assert.Equal(new Vector3(1f, 2f, 3f), back._position);
		Assert.Equal(new Vector3(0f, 90f, 0f), back._eulerAngles);
		Assert.Equal(lamp._ownedItem.GetItemID(), back._ownedItem.GetItemID());
		// The lamp is both owned and placed, so nothing is left unplaced.
		Assert.Empty(vo.GetUnplacedRoomItems());
		// The SUDOKU cartridge is flagged as a demo and is expected among the unpurchased games;
		// the fully owned FROGJUMP one is not.
		List<string> unpurchased = vo.GetUnpurchasedGames().Select(p => p._id).ToList();
		Assert.Contains(LivingRoomUtils.GetIDFromLivingRoomGame(LivingRoomGame.SUDOKU), unpurchased);
		Assert.DoesNotContain(LivingRoomUtils.GetIDFromLivingRoomGame(LivingRoomGame.FROGJUMP), unpurchased);
	}

	[Fact]
	public void FurnitureFitsOnFreeGridPointsAndFreesThemWhenRemoved()
	{
		// The floor is 4 by 2 grid points, hence 8 occupancy flags; the couch and the table each
		// take 2 by 2.
		RoomItem floor = new RoomItem { _dimensions = new Vector2(4f, 2f), _occupiedPoints = new bool[8] };
		RoomItem couch = new RoomItem { _dimensions = new Vector2(2f, 2f), _ownedItem = Furniture("Item_Couch"), _transform = new GameObject("couch").transform };
		RoomItem table = new RoomItem { _dimensions = new Vector2(2f, 2f), _ownedItem = Furniture("Table_Small"), _transform = new GameObject("table").transform };

		// With the couch at point 0, point (1,1) is taken. The table is then refused at points 1
		// and 3, and after the couch is removed it fits at point 1.
		Assert.True(floor.CanAffixFurniture(couch, 0));
		floor.AffixFurniture(couch, 0, Vector3.zero);
		Assert.False(floor.CanAffixFurniture(table, 1));
		Assert.False(floor.CanAffixFurniture(table, 3));
		Assert.True(floor.IsPointOccupied(1, 1));

		// Removal clears the couch's points and its entry in the attached IDs, which frees point 1
		// for the table.
		floor.RemoveAffixedFurniture(couch);
		Assert.True(floor.CanAffixFurniture(table, 1));
		Assert.Empty(floor._attachedItemIIDs);
	}

	[Fact]
	public void WorldDecoratorFillsTheSetFromTheWallFurnitureAndWeatherTables()
	{
		GameObject go = new GameObject("World");
		new GameObject("Outside").transform.SetParent(go.transform);
		go.AddComponent<ModuleModel>();
		WorldDecorator decorator = go.AddComponent<WorldDecorator>();
		decorator.Init();

		// AddToSet returns the set, so wall, furniture and weather are chained into one set.
		WorldDecorationSet set = decorator.AddToSet(new WorldDecorationSet(), StartingWallStyle.PINK);
		set = decorator.AddToSet(set, StartingFurnitureStyle.NONE);
		set = decorator.AddToSet(set, WeatherDecorationStyle.SNOWING);

		Assert.Equal("#854B76", set._wallColor);
		Assert.Equal("#7A61C0", set._floorColor);
		// NONE, an empty room, is the one furniture choice with no resources file.
		Assert.Equal(StartingFurnitureStyle.NONE, set._startingFurnitureStyle);
		Assert.Equal("[]", set._startingRoomItems);
		Assert.Equal(WeatherDecorationStyle.SNOWING, set._weatherStyle);
		// Both light intensities come from the SNOWING weather entry.
		Assert.Equal(1.55f, set._sunSettings._intensity);
		Assert.Equal(0.63f, set._sunBounceSettings._intensity);
	}

	[Fact]
	public void ConsoleScoresMotesDestroyedAndAimAccuracy()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject go = new GameObject("Console");
		go.AddComponent<ModuleModel>();
		ConsoleModel model = go.AddComponent<ConsoleModel>();
		model.Init();
		// Four motes, each initialised; only the first two are hit, for 10 each.
		List<DustMoteBehavior> motes = Enumerable.Range(0, 4).Select(i => new GameObject("mote").AddComponent<DustMoteBehavior>()).ToList();
		motes.ForEach(m => m.Init());
		model.PrepareForMoteScoring(motes);
		motes[0].Hit(10);
		motes[1].Hit(10);

		// Dead motes are removed first, and what is destroyed is counted as a fraction: 2 of 4
		// gives 0.5.
		float destroyed = model.GetMotesDestroyed(model.RemoveDeadMotes(motes));
		List<CartInsertAnimation> anims = model.GetCartInsertAnimations(destroyed);

		Assert.Equal(0.5f, destroyed);
		// Three bad pushes (0.65, 0.8, 0.95), then the cart goes in without the good sound.
		Assert.Equal(4, anims.Count);
		Assert.All(anims.Take(3), a => Assert.False(a._goesIn));
		Assert.True(anims[3]._goesIn && anims[3]._isFinal);
		Assert.Equal("InsertCart", anims[3]._sound);

		GameCartridge cart = new GameObject("cart").AddComponent<GameCartridge>();
		cart.transform.position = new Vector3(0.075f, 0f, 0f);
		cart.transform.eulerAngles = new Vector3(0f, 350f, 0f);
		// The cart sits 0.075 off on x and is turned to 350 degrees, which is 10 degrees off, on
		// y; the expected accuracies are checked to three decimals.
		Assert.Equal(0.2575f, model.GetMinigamePositionAccuracy(Vector3.zero, cart, "x"), 3);
		Assert.Equal(0.303125f, model.GetMinigameAngleAccuracy(Vector3.zero, cart, "y"), 3);
	}

	private static GameObject Placeholder<T>(string name) where T : Component
	{
		// Under an inactive parent: a prefab doesn't wake, its copies do.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject prefab = new GameObject(name);
		prefab.transform.SetParent(prefabs.transform);
		prefab.AddComponent<T>();
		return prefab;
	}

	// booted: the app's services (goals, modals) are up, as the boot scene leaves them.
	private static ModuleModel MakeRoom(bool booted = false)
	{
		if (booted)
		{
			// The boot objects get 120 frames to come up before the room is built beside them.
			Program.BuildBootObjects();
			Engine.Step(120);
		}
		GameObject root = new GameObject("MVC");
		if (!booted)
		{
			// Without boot, App is present but disabled, and the tutorial tracker and modal
			// manager are put straight on the root.
			root.AddComponent<App>().enabled = false;
			root.AddComponent<TutorialTracker>().Init();
			root.AddComponent<ModalManager>();
		}
		ModuleModel model = root.AddComponent<ModuleModel>();
		// History starts empty; the return-from-game test reads back exactly the states entered.
		model._stateHistory = new List<RoomStateEvent>();
		model._mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		// The music needs one stem, and the sound library holds the clip of that name; the library
		// is initialised before the music behaviour.
		model._musicBehavior = model._mainCamera.gameObject.AddComponent<MusicBehavior_LivingRoom>();
		model._musicBehavior._stems = new[] { "BGM_LR-Drums" };
		SoundLibrary sounds = root.AddComponent<SoundLibrary>();
		sounds._clips = new[] { Resources.Load<AudioClip>("BGM_LR-Drums") };
		sounds.Init();
		model._musicBehavior.Init();
		root.AddComponent<ModuleController>();
		RoomStackVO vo = root.AddComponent<RoomStackVO>();
		vo._roomStack = new RoomStack("device");
		// The selectable lists start empty; the intro test counts the room items one.
		vo._selectableGames = new List<Observable>();
		vo._selectableRoomItems = new List<Observable>();
		vo._selectableShortcuts = new List<Observable>();
		new GameObject("Tutorials").AddComponent<LRTutorialManager>();
		ModuleFactory factory = root.AddComponent<ModuleFactory>();
		// The module prefabs come from Placeholder, so a module switch instantiates copies that
		// wake while the prefabs stay asleep.
		factory._visitorModule = Placeholder<VisitorController>("Visitor");
		factory._furnitureModule = Placeholder<FurnitureController>("Furniture");
		factory._consoleModule = Placeholder<ConsoleController>("Console");
		return model;
	}

	// The furniture side of the room: a template for each model of the starting sets (the floor
	// 8 x 6 grid points of 0.25, the back wall 8 x 4, a piece one point), the decorator's walls,
	// lights and outsides, and the game shelves.
	private static void MakeFurnitureScene()
	{
		// Eleven templates, each given a mesh whose two vertices are ±half its size, so its bounds
		// equal that size. The floor gives 2 / 0.25 = 8 and 1.5 / 0.25 = 6 points.
		foreach (string m in new[] { "Root_Floor", "Root_BackWall", "item_light1", "item_cup1", "wall_light", "item_pizza", "item_donutbox", "item_frenchfries", "item_light2", "item_plate", "item_cup2" })
		{
			Vector3 size = m == "Root_Floor" ? new Vector3(2f, 0.1f, 1.5f) : m == "Root_BackWall" ? new Vector3(2f, 1f, 0.1f) : Vector3.one * 0.2f;
			Add<MeshRenderer>(null, "Room/living_room_items/" + m).gameObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { size * -0.5f, size * 0.5f } };
		}
		// Placed items are parented under RoomStack; the recovery test counts its children.
		At(null, "RoomStack");
		RoomItemFactory factory = ModuleModel.instance.gameObject.AddComponent<RoomItemFactory>();
		// The point size is set before Init, which builds the grids from it.
		factory._pointSize = 0.25f;
		factory._debugAttachPointPrefab = Placeholder<MeshRenderer>("AttachPoint");
		factory.Init();

		WorldDecorator decorator = Add<WorldDecorator>(null, "World");
		At(decorator.transform, "Outside");
		// Materials with no shader only carry the colours the decorator writes, which the recovery
		// test reads.
		decorator._wallMaterialToChange = new Material((Shader)null);
		decorator._floorMaterialToChange = new Material((Shader)null);
		decorator._sunLight = Add<Light>(null, "World/Sun");
		decorator._sunBounceLight = Add<Light>(null, "World/SunBounce");
		// The one outside prefab is named after the weather; the recovery test expects its copy,
		// "SNOWING(Clone)", under the outside parent.
		decorator._outsidePrefabs = new[] { new GameObject("SNOWING") };
		decorator.Init();

		GameObject shelf = new GameObject("Shelf");
		shelf.AddComponent<MeshRenderer>();
		shelf.AddComponent<GameShelf>();
		// The shelf prefab the shelf area copies; recovery yields five shelves.
		Add<GameShelfArea>(null, "World/GameShelfArea")._shelfPrefab = shelf;
	}

	// The room as the intro saves it (pink walls, the serious set, snow), opened again: the
	// saved stack is read back and the furniture module recovers it, as each launch does.
	private static void RecoverSavedRoom()
	{
		WorldDecorationSet set = new WorldDecorationSet();
		WorldDecorator.instance.AddToSet(set, StartingWallStyle.PINK);
		WorldDecorator.instance.AddToSet(set, StartingFurnitureStyle.SERIOUS);
		WorldDecorator.instance.AddToSet(set, WeatherDecorationStyle.SNOWING);
		// The decorated set is stored in the stack and its furniture applied before saving, so the
		// saved copy carries both.
		RoomStackVO.instance._roomStack._worldSettings = set;
		WorldDecorator.instance.ApplyFurniture(set);
		RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
		RoomStackVO.instance._roomStack = RoomStackVO.instance.RecoverSerializedStack(DBKey.ROOM_STACK);
		// The "recover" intention makes the furniture module rebuild the room from the stack that
		// was just read back.
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.FURNITURE,
			new Dictionary<string, object> { { "intention", "recover" } }, "test"));
	}

	private static void AnswerYes(ModalType type)
	{
		((Modal_YesNo)ModalManager.instance.FindActiveModal(type)).OnHitYes();
		Engine.Step(60); // the modal closes
	}

	private static GameObject YesNoPrefab(string name)
	{
		GameObject prefab = new GameObject(name, typeof(RectTransform), typeof(Modal_YesNo));
		// Parents the modal prefab under App's Prefabs child, so this is only called after a
		// booted MakeRoom.
		prefab.transform.SetParent(App.instance.transform.Find("Prefabs"));
		return prefab;
	}

	[Fact]
	public void ALaterLaunchRebuildsTheSavedRoomWithItsWallsAndWeatherThenVisitorTakesOver()
	{
		ModuleModel model = MakeRoom();
		MakeFurnitureScene();

		RecoverSavedRoom();
		Assert.IsType<FurnitureController>(model._currentModule);
		// The SERIOUS set yields five shelves and five placed items under RoomStack.
		Assert.Equal(5, RoomStackVO.instance._shelves.Count);
		Assert.Equal(5, GameObject.Find("RoomStack").transform.childCount);
		Assert.Equal(ColorUtils.HexToRGB("#854B76"), WorldDecorator.instance._wallMaterialToChange.color);
		Assert.Equal(ColorUtils.HexToRGB("#7A61C0"), WorldDecorator.instance._floorMaterialToChange.color);
		// The weather's outside prefab is instantiated as the first child of the outside parent.
		Assert.Equal("SNOWING(Clone)", WorldDecorator.instance._outsideParent.GetChild(0).name);
		Assert.Equal(1.55f, WorldDecorator.instance._sunLight.intensity);

		// One frame after the switch the visitor module is current and on track.
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.VISITOR, null, "test"));
		Engine.Step();
		Assert.IsType<VisitorController>(model._currentModule);
		Assert.Equal(VisitorState.ON_TRACK, ((VisitorController)model._currentModule)._state);
	}

	// The box of owned pieces, with what its Init finds.
	private static void MakeTreasureMenu()
	{
		// Builds the object paths that TreasureMenu's Init looks up, with the menu itself on the
		// canvas's parent.
		Transform canvas = Add<CanvasGroup>(null, "TreasureMenu/TreasureBoxCanvas").transform;
		Add<Image>(canvas, "TapHand").gameObject.AddComponent<CanvasImageAnimation>();
		Add<Image>(canvas, "Blocker").gameObject.AddComponent<AppOverlay>();
		foreach (string path in new[] { "Backdrop", "Backdrop/Title", "CancelButton", "FurnitureCountBubble", "CoinCountBubble" })
		{
			Add<RectTransform>(canvas, path);
		}
		Add<TextMeshProUGUI>(canvas, "FurnitureCountBubble/BubbleSprite/Text");
		Add<TextMeshProUGUI>(canvas, "CoinCountBubble/BubbleSprite/Text");
		Add<TextMeshProUGUI>(canvas, "EmptyMessage").gameObject.AddComponent<KTLocalize>();
		Add<Shop.Accordion3D>(canvas.parent, "Accordion");
		canvas.parent.gameObject.AddComponent<TreasureMenu>();
	}

	// The player's finger on the room at a world point, through the main camera (looking down on the floor).
	private static void TapAt(Vector3 world)
	{
		// Projects the world point to the screen, then presses for one frame and releases on the
		// next.
		Vector3 screen = ModuleModel.instance._mainCamera.WorldToScreenPoint(world);
		Input.SetMouse(screen, true);
		Engine.Step();
		Input.SetMouse(screen, false);
		Engine.Step();
	}

	// The saved room recovered and the visitor after it, as at launch; then the furniture module
	// holding a piece just bought (as the shop hands it on), the main camera looking down on the floor.
	private static ModuleModel PlacingABoughtPiece(OwnedItem bought)
	{
		ModuleModel model = MakeRoom(true);
		MakeFurnitureScene();
		MakeTreasureMenu();
		ModalManager.instance._modal_place_furniture_now_yes_no = YesNoPrefab("PlaceFurniture");
		ModalManager.instance._modal_remove_furniture_yes_no = YesNoPrefab("RemoveFurniture");
		RecoverSavedRoom();
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.VISITOR, null, "test"));
		Engine.Step();
		// Five units above the origin and pitched 90 degrees on x, so the camera looks straight
		// down at the floor.
		model._mainCamera.transform.position = new Vector3(0f, 5f, 0f);
		model._mainCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		// The piece is owned before the furniture module is entered with the placeBoughtFurniture
		// intention and the piece itself.
		RoomStackVO.instance._roomStack._ownedItems.Add(bought);
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.FURNITURE, new Dictionary<string, object> {
			{ "intention", "placeBoughtFurniture" }, { "ownedItemJustPurchased", bought } }, "test"));
		Engine.Step();
		return model;
	}

	[Fact]
	public void ABoughtPiecePlacedByATapIsRemovedByATapOnItAndItsYes()
	{
		OwnedItem pizza = Furniture("item_pizza");
		PlacingABoughtPiece(pizza);
		List<RoomItem> placed = RoomStackVO.instance._roomStack._placedItems;

		// Taps floor point 20 in world space, then confirms the placement.
		TapAt(placed[0]._transform.TransformPoint(placed[0]._pointsOnTop[20]));
		AnswerYes(ModalType.PLACE_FURNITURE_NOW_YES_NO);
		Assert.Equal("item_pizza", placed.Last()._ownedItem._model);
		// A tap on the placed pizza asks about removing it, and the yes removes it.
		TapAt(placed.Last()._transform.position);
		AnswerYes(ModalType.REMOVE_FURNITURE_YES_NO);

		// Reading back from the DB shows that the removal was saved, not just applied in the
		// scene.
		RoomStack saved = RoomStackVO.instance.RecoverSerializedStack(DBKey.ROOM_STACK);
		Assert.Equal(new[] { "Root_Floor", "Root_BackWall", "item_light1", "item_cup1", "wall_light" }, saved._placedItems.Select(i => i._ownedItem._model));
		// The floor's point 20 is free again and the pizza's ID has gone from its attached IDs.
		Assert.False(saved._placedItems[0]._occupiedPoints[20]);
		Assert.DoesNotContain(pizza.GetItemID(), saved._placedItems[0]._attachedItemIIDs);
		// Still owned, so the box offers it again.
		Assert.Equal(pizza.GetItemID(), RoomStackVO.instance.GetUnplacedRoomItems().Single().GetItemID());
		// The pizza's object, named by its nickname under RoomStack, is gone from the scene.
		Assert.Null(GameObject.Find("RoomStack/" + pizza.GetNickname()));
	}

	// A wall piece tapped onto the back wall (its front face toward the room at z 0.75) hangs
	// with its back on that face.
	[Fact]
	public void AWallPieceTappedOntoTheBackWallHangsOnItsFront()
	{
		ModuleModel model = PlacingABoughtPiece(Furniture("wall_light"));
		// The camera is moved to z -5 facing +z, so taps land on the back wall.
		model._mainCamera.transform.position = new Vector3(0f, 0.5f, -5f);
		model._mainCamera.transform.rotation = Quaternion.identity;
		// The second placed item is the back wall, Root_BackWall.
		RoomItem wall = RoomStackVO.instance._roomStack._placedItems[1];

		TapAt(wall._transform.TransformPoint(wall._pointsOnTop[20]));
		AnswerYes(ModalType.PLACE_FURNITURE_NOW_YES_NO);
		RoomItem hung = RoomStackVO.instance._roomStack._placedItems.Last();
		Assert.Equal("wall_light", hung._ownedItem._model);
		Assert.True(wall._occupiedPoints[20]);
		// The wall face is at 0.75 and the piece is 0.2 deep, so its centre sits half a piece in
		// front: 0.75 - 0.1 = 0.65.
		Assert.Equal(0.65f, hung._transform.position.z, 3);
	}

	private static bool Done(DBKey goal)
	{
		// True once the named goal counts as complete.
		return Goals.instance.FindGoal(goal).IsComplete();
	}

	[Fact]
	public void RoomGoalsComeFromPlacingFinishedDemosInspectingLookingOutsideAndAcedMinigames()
	{
		ModuleModel model = PlacingABoughtPiece(Furniture("item_pizza"));
		RoomItem floor = RoomStackVO.instance._roomStack._placedItems[0];
		// Three pizzas go on points 20, 21 and 22. The first is the piece already held, and the
		// later two are picked from the box. The place-one goal holds from the first placement,
		// the place-three goal only from the third.
		for (int point = 20; point < 23; point++)
		{
			if (point > 20) FurnitureController.instance.OnSelectedItemFromBox(Furniture("item_pizza"));
			TapAt(floor._transform.TransformPoint(floor._pointsOnTop[point]));
			AnswerYes(ModalType.PLACE_FURNITURE_NOW_YES_NO);
			Assert.True(Done(DBKey.GOAL_ROOM_PLACE_1_FURNITURE));
			Assert.Equal(point == 22, Done(DBKey.GOAL_ROOM_PLACE_3_FURNITURE));
		}

		new GameObject("EventSystem").AddComponent<EventSystem>();
		model.gameObject.AddComponent<ConsoleModel>();
		model.gameObject.AddComponent<ConsoleGlowManager>().Init();
		model.gameObject.AddComponent<TVScreenManager>().Init();
		// Four returns from a completed demo, two frames each; after them all four demo-count
		// goals are expected done.
		for (int demo = 0; demo < 4; demo++)
		{
			ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO_END, new Dictionary<string, object> {
				{ "previousGame", LivingRoomGame.FROGJUMP }, { "intention", "returningFromCompletedDemoGame" } }, "test"));
			Engine.Step(2);
		}
		Assert.All(new[] { DBKey.GOAL_ROOM_DEMOS_COMPLETED_1, DBKey.GOAL_ROOM_DEMOS_COMPLETED_2, DBKey.GOAL_ROOM_DEMOS_COMPLETED_3, DBKey.GOAL_ROOM_DEMOS_COMPLETED_4 },
			goal => Assert.True(Done(goal)));

		ItemInfoPanel panel = Add<ItemInfoPanel>(null, "InfoPanel");
		Add<RectTransform>(panel.transform, "MapCanvas/ItemInfoPanel");
		Add<TextMeshProUGUI>(panel.transform, "Text").gameObject.AddComponent<KTLocalize>();
		panel.Init();
		// The same item is shown three times; the goal is still open before each show and done
		// after the third.
		for (int look = 0; look < 3; look++)
		{
			Assert.False(Done(DBKey.GOAL_ROOM_INSPECT_3_ITEMS));
			panel.Show(floor._ownedItem);
		}
		Assert.True(Done(DBKey.GOAL_ROOM_INSPECT_3_ITEMS));

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.VISITOR, new Dictionary<string, object> { { "startingPlace", "window" } }, "test"));
		// After 1750 frames at the window the goal is still open, and 60 more complete it. The
		// first music stem's pitch is expected at 0 while looking outside.
		Engine.Step(1750);
		Assert.Equal(0f, model._musicBehavior._playingSounds[0]._soundParams._pitch);
		Assert.False(Done(DBKey.GOAL_ROOM_LOOKED_OUTSIDE_30_SECS));
		Engine.Step(60);
		Assert.True(Done(DBKey.GOAL_ROOM_LOOKED_OUTSIDE_30_SECS));

		// A cartridge with one dust mote on it is loaded until each minigame the console deals
		// has been aced: a tap as the minigame starts stops the wobbling cart spot on, or blows
		// the mote off.
		GameCartridge cart = Add<GameCartridge>(null, "Cart");
		foreach (string path in new[] { "MoteArea", "MoteArea/reticle", "parent/cart", "parent/cart_back", "parent/cart_pic", "parent/DemoBox" })
		{
			Add<MeshRenderer>(cart.transform, path);
		}
		// The reticle's mesh spans -1 to 1 on each axis.
		cart.transform.Find("MoteArea/reticle").gameObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { -Vector3.one, Vector3.one } };
		Add<TextMeshPro>(cart.transform, "parent/DemoText");
		cart.Init(null, Color.white, LivingRoomGame.FROGJUMP, new OwnedCartridge(LivingRoomGame.FROGJUMP), 0);
		ConsoleController console = ModuleFactory.instance._consoleModule.GetComponent<ConsoleController>();
		// One mote per load, its life range fixed at 1 to 1.
		console._moteCount = 1;
		console._motePrefab = Placeholder<MeshRenderer>("Mote");
		console._motePrefab.AddComponent<DustMoteBehavior>()._lifeRange = new MinMax(1, 1);
		DBKey[] aced = { DBKey.GOAL_ROOM_ACED_BLOW_MIC_MINIGAME, DBKey.GOAL_ROOM_ACED_ANGLE_MINIGAME, DBKey.GOAL_ROOM_ACED_POSITION_MINIGAME };
		// At most 50 loads, stopping once all three aced goals are done. Each load waits 60
		// frames, then presses at the screen origin for 60 frames and releases.
		for (int load = 0; load < 50 && !aced.All(Done); load++)
		{
			ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.CONSOLE,
				new Dictionary<string, object> { { "intention", "loadCartridge" }, { "chosenCartridge", cart } }, "test"));
			Engine.Step(60);
			Input.SetMouse(Vector3.zero, true);
			Engine.Step(60);
			Input.SetMouse(Vector3.zero, false);
		}
		Assert.All(aced, goal => Assert.True(Done(goal)));
		// The max-power goal is expected done by the same run of loads.
		Assert.True(Done(DBKey.GOAL_ROOM_MINIGAME_MAX_POWER));
	}

	[Fact]
	public void ReturningFromAGameLandsInTheVisitorRoom()
	{
		ModuleModel model = MakeRoom();
		model._skipExcuses = true;

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO_END,
			new Dictionary<string, object> { { "previousGame", LivingRoomGame.FROGJUMP }, { "intention", "returningFromGame" } }, "test"));
		// The console module is current right after the switch, and two frames later it has handed
		// over to the visitor.
		Assert.IsType<ConsoleController>(model._currentModule);
		Engine.Step(2);

		Assert.IsType<VisitorController>(model._currentModule);
		// Only the states entered are recorded: INTRO_END, then VISITOR.
		Assert.Equal(new[] { RoomStateType.INTRO_END, RoomStateType.VISITOR }, model._stateHistory.Select(e => e._module));
	}

	private static void MakeIntro()
	{
		ModuleModel.instance.gameObject.AddComponent<Translation>();
		// The intro prefab holds controller, model, animator and view under the inactive parent,
		// with the camera, canvas and buttons its view looks up.
		GameObject intro = Placeholder<IntroController>("Intro");
		intro.AddComponent<IntroModel>();
		intro.AddComponent<Animator>();
		intro.AddComponent<IntroView>();
		Add<Camera>(intro.transform, "ShotAngle/IntroCamera");
		Add<MeshRenderer>(intro.transform, "ShotAngle/IntroCamera/IntroBG");
		Add<TextMeshPro>(intro.transform, "ShotAngle/IntroCamera/TextMeshPro");
		Add<RectTransform>(intro.transform, "IntroCanvas").gameObject.AddComponent<Canvas>().gameObject.AddComponent<CanvasGroup>();
		Add<RectTransform>(intro.transform, "IntroCanvas/DialogueParent");
		Add<RectTransform>(intro.transform, "IntroCanvas/Buttons");
		foreach (string b in new[] { "Language", "LanguageOK", "PrologueOK", "EpilogueOK", "WallsOK", "FurnitureOK", "WeatherOK", "ExitOK",
			"Green", "Pink", "Blue", "Gray", "Yellow", "Beige", "Serious", "Fun", "Fancy", "Sunny", "Snowing", "Autumn", "Raining" })
		{
			// Each button's object name is its label plus "Button"; the intro test finds
			// FurnitureOKButton this way.
			Add<RectTransform>(intro.transform, "IntroCanvas/Buttons/" + b + "Button");
		}
		ModuleFactory.instance._introModule = intro;
	}

	[Fact]
	public void ANewPlayerChoosesAFurnitureSetInTheIntroAndReachesFurnitureOK()
	{
		MakeRoom();
		MakeFurnitureScene();
		MakeIntro();
		At(null, "World/RoomStations/intro_furniture");
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO, new Dictionary<string, object> {
			{ "intention", "firstTimePlaying" }, { "visitorRecoverEvent", new RoomStateEvent(RoomStateType.VISITOR, new Dictionary<string, object>(), "test") } }, "test"));
		Transform furnitureOK = IntroView.instance.transform.Find("IntroCanvas/Buttons/FurnitureOKButton");

		// Choosing the fun set places its furniture; 100 frames then let FurnitureOK slide in.
		IntroController.instance.OnHitButton("furniture_fun");
		Engine.Step(100);

		// FurnitureOK slid in after a second and throbs.
		Assert.True(furnitureOK.localScale.x > 1f);
		List<RoomItem> placed = RoomStackVO.instance._roomStack._placedItems;
		// The fun set is floor and back wall plus three food pieces, all five owned; three items
		// are selectable.
		Assert.Equal(new[] { "Root_Floor", "Root_BackWall", "item_pizza", "item_donutbox", "item_frenchfries" }, placed.Select(i => i._ownedItem._model));
		Assert.Equal(5, RoomStackVO.instance._roomStack._ownedItems.Count);
		Assert.Equal(3, RoomStackVO.instance._selectableRoomItems.Count);
		Assert.Equal(new Vector3(-0.375f, 0.15f, -0.375f), placed[2]._transform.position);
		// For the placed pizza, point 10 of the floor is refused and point 11 accepted.
		Assert.False(placed[0].CanAffixFurniture(placed[2], 10));
		Assert.True(placed[0].CanAffixFurniture(placed[2], 11));
	}

	[Fact]
	public void ConsoleAndIntroModulesAreMadeFromTheirPrefabsAndBegin()
	{
		ModuleModel model = MakeRoom();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		model.gameObject.AddComponent<ConsoleModel>();
		model.gameObject.AddComponent<ConsoleGlowManager>().Init();
		MakeIntro();
		GameCartridge cart = new GameObject("cart").AddComponent<GameCartridge>();

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.CONSOLE,
			new Dictionary<string, object> { { "intention", "loadCartridge" }, { "chosenCartridge", cart } }, "test"));
		Assert.IsType<ConsoleController>(model._currentModule);
		// The console module keeps the cart passed in the event as its chosen cart.
		Assert.Same(cart, ConsoleModel.instance._chosenCart);

		RoomStateEvent visitor = new RoomStateEvent(RoomStateType.VISITOR, new Dictionary<string, object>(), "test");
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO,
			new Dictionary<string, object> { { "intention", "firstTimePlaying" }, { "visitorRecoverEvent", visitor } }, "test"));
		Assert.IsType<IntroController>(model._currentModule);
		// Entering the intro sets comingFromIntro to true on the visitor event it was handed.
		Assert.True((bool)visitor._parms["comingFromIntro"]);
		Assert.True(IntroView.instance._initted);
	}
}
