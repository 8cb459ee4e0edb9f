using System.Collections.Generic;
using System.Linq;
using LivingRoom;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class LivingRoomTests
{
	public LivingRoomTests()
	{
		Engine.Reset();
	}

	private static OwnedItem Furniture(string model)
	{
		return new OwnedItem(LivingRoomUtils.GetIDFromFurnitureModel(model));
	}

	[Fact]
	public void SavedRoomRoundTripsThroughDBAndDemoCopiesStayUnpurchased()
	{
		GameObject go = new GameObject("LivingRoom");
		go.AddComponent<App>().enabled = false;
		go.AddComponent<ModuleModel>();
		RoomStackVO vo = go.AddComponent<RoomStackVO>();
		vo._roomStack = new RoomStack("device");
		RoomItem lamp = new RoomItem { _ownedItem = Furniture("Item_Lamp"), _position = new Vector3(1f, 2f, 3f), _eulerAngles = new Vector3(0f, 90f, 0f) };
		vo._roomStack._placedItems.Add(lamp);
		vo._roomStack._ownedItems.Add(lamp._ownedItem);
		vo._roomStack._ownedCartridges.Add(new OwnedCartridge(LivingRoomGame.FROGJUMP));
		vo._roomStack._ownedCartridges.Add(new OwnedCartridge(LivingRoomGame.SUDOKU) { _isDemo = true });

		vo.SaveStack(DBKey.ROOM_STACK);
		vo._roomStack = vo.RecoverSerializedStack(DBKey.ROOM_STACK);

		RoomItem back = vo._roomStack._placedItems.Single();
		Assert.Equal(new Vector3(1f, 2f, 3f), back._position);
		Assert.Equal(new Vector3(0f, 90f, 0f), back._eulerAngles);
		Assert.Equal(lamp._ownedItem.GetItemID(), back._ownedItem.GetItemID());
		Assert.Empty(vo.GetUnplacedRoomItems());
		List<string> unpurchased = vo.GetUnpurchasedGames().Select(p => p._id).ToList();
		Assert.Contains(LivingRoomUtils.GetIDFromLivingRoomGame(LivingRoomGame.SUDOKU), unpurchased);
		Assert.DoesNotContain(LivingRoomUtils.GetIDFromLivingRoomGame(LivingRoomGame.FROGJUMP), unpurchased);
	}

	[Fact]
	public void FurnitureFitsOnFreeGridPointsAndFreesThemWhenRemoved()
	{
		RoomItem floor = new RoomItem { _dimensions = new Vector2(4f, 2f), _occupiedPoints = new bool[8] };
		RoomItem couch = new RoomItem { _dimensions = new Vector2(2f, 2f), _ownedItem = Furniture("Item_Couch"), _transform = new GameObject("couch").transform };
		RoomItem table = new RoomItem { _dimensions = new Vector2(2f, 2f), _ownedItem = Furniture("Table_Small"), _transform = new GameObject("table").transform };

		Assert.True(floor.CanAffixFurniture(couch, 0));
		floor.AffixFurniture(couch, 0, Vector3.zero);
		Assert.False(floor.CanAffixFurniture(table, 1));
		Assert.False(floor.CanAffixFurniture(table, 3));
		Assert.True(floor.IsPointOccupied(1, 1));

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

		WorldDecorationSet set = decorator.AddToSet(new WorldDecorationSet(), StartingWallStyle.PINK);
		set = decorator.AddToSet(set, StartingFurnitureStyle.NONE);
		set = decorator.AddToSet(set, WeatherDecorationStyle.SNOWING);

		Assert.Equal("#854B76", set._wallColor);
		Assert.Equal("#7A61C0", set._floorColor);
		// The repo holds no R_FURNITURE_SET_<STYLE> resources, so NONE (an empty room) is the furniture choice Init fills.
		Assert.Equal(StartingFurnitureStyle.NONE, set._startingFurnitureStyle);
		Assert.Equal("[]", set._startingRoomItems);
		Assert.Equal(WeatherDecorationStyle.SNOWING, set._weatherStyle);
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
		List<DustMoteBehavior> motes = Enumerable.Range(0, 4).Select(i => new GameObject("mote").AddComponent<DustMoteBehavior>()).ToList();
		motes.ForEach(m => m.Init());
		model.PrepareForMoteScoring(motes);
		motes[0].Hit(10);
		motes[1].Hit(10);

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
		Assert.Equal(0.2575f, model.GetMinigamePositionAccuracy(Vector3.zero, cart, "x"), 3);
		Assert.Equal(0.303125f, model.GetMinigameAngleAccuracy(Vector3.zero, cart, "y"), 3);
	}

	private static GameObject Placeholder<T>(string name) where T : Component
	{
		GameObject prefab = new GameObject(name);
		prefab.AddComponent<T>();
		return prefab;
	}

	// Makes each missing object along the slash path under parent and adds T to the last.
	private static T Add<T>(Transform parent, string path) where T : Component
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = parent.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.SetParent(parent);
			}
			parent = child;
		}
		return parent.gameObject.AddComponent<T>();
	}

	private static ModuleModel MakeRoom()
	{
		GameObject root = new GameObject("MVC");
		root.AddComponent<App>().enabled = false;
		root.AddComponent<TutorialTracker>().Init();
		root.AddComponent<ModalManager>();
		ModuleModel model = root.AddComponent<ModuleModel>();
		model._stateHistory = new List<RoomStateEvent>();
		model._mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		model._musicBehavior = model._mainCamera.gameObject.AddComponent<MusicBehavior_LivingRoom>();
		model._musicBehavior._stems = new[] { "BGM_LR-Drums" };
		SoundLibrary sounds = root.AddComponent<SoundLibrary>();
		sounds._clips = new[] { Resources.Load<AudioClip>("BGM_LR-Drums") };
		sounds.Init();
		model._musicBehavior.Init();
		root.AddComponent<ModuleController>();
		RoomStackVO vo = root.AddComponent<RoomStackVO>();
		vo._roomStack = new RoomStack("device");
		vo._selectableGames = new List<Observable>();
		vo._selectableRoomItems = new List<Observable>();
		vo._selectableShortcuts = new List<Observable>();
		new GameObject("Tutorials").AddComponent<LRTutorialManager>();
		ModuleFactory factory = root.AddComponent<ModuleFactory>();
		factory._visitorModule = Placeholder<VisitorController>("Visitor");
		factory._furnitureModule = Placeholder<FurnitureController>("Furniture");
		factory._consoleModule = Placeholder<ConsoleController>("Console");
		return model;
	}

	[Fact]
	public void RecoveringFurnitureModuleBuildsTheShelvesThenVisitorTakesOver()
	{
		ModuleModel model = MakeRoom();
		GameObject shelfArea = new GameObject("GameShelfArea");
		shelfArea.transform.SetParent(new GameObject("World").transform);
		GameObject shelf = new GameObject("Shelf");
		shelf.AddComponent<MeshRenderer>();
		shelf.AddComponent<GameShelf>();
		shelfArea.AddComponent<GameShelfArea>()._shelfPrefab = shelf;

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.FURNITURE,
			new Dictionary<string, object> { { "intention", "recover" } }, "test"));
		Assert.IsType<FurnitureController>(model._currentModule);
		Assert.Equal(5, RoomStackVO.instance._shelves.Count);

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.VISITOR, null, "test"));
		Engine.Step();
		Assert.IsType<VisitorController>(model._currentModule);
		Assert.Equal(VisitorState.ON_TRACK, ((VisitorController)model._currentModule)._state);
	}

	[Fact]
	public void ReturningFromAGameLandsInTheVisitorRoom()
	{
		ModuleModel model = MakeRoom();
		model._skipExcuses = true;

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO_END,
			new Dictionary<string, object> { { "previousGame", LivingRoomGame.FROGJUMP }, { "intention", "returningFromGame" } }, "test"));
		Assert.IsType<ConsoleController>(model._currentModule);
		Engine.Step(2);

		Assert.IsType<VisitorController>(model._currentModule);
		Assert.Equal(new[] { RoomStateType.INTRO_END, RoomStateType.VISITOR }, model._stateHistory.Select(e => e._module));
	}

	[Fact]
	public void ConsoleAndIntroModulesAreMadeFromTheirPrefabsAndBegin()
	{
		ModuleModel model = MakeRoom();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		model.gameObject.AddComponent<ConsoleModel>();
		model.gameObject.AddComponent<ConsoleGlowManager>().Init();
		model.gameObject.AddComponent<Translation>();
		GameObject intro = Placeholder<IntroController>("Intro");
		intro.AddComponent<IntroModel>();
		intro.AddComponent<Animator>();
		intro.AddComponent<IntroView>();
		Add<Camera>(intro.transform, "ShotAngle/IntroCamera");
		Add<MeshRenderer>(intro.transform, "ShotAngle/IntroCamera/IntroBG");
		Add<TextMeshPro>(intro.transform, "ShotAngle/IntroCamera/TextMeshPro");
		Add<RectTransform>(intro.transform, "IntroCanvas").gameObject.AddComponent<Canvas>();
		Add<RectTransform>(intro.transform, "IntroCanvas/DialogueParent");
		Add<RectTransform>(intro.transform, "IntroCanvas/Buttons");
		foreach (string b in new[] { "Language", "LanguageOK", "PrologueOK", "EpilogueOK", "WallsOK", "FurnitureOK", "WeatherOK", "ExitOK",
			"Green", "Pink", "Blue", "Gray", "Yellow", "Beige", "Serious", "Fun", "Fancy", "Sunny", "Snowing", "Autumn", "Raining" })
		{
			Add<RectTransform>(intro.transform, "IntroCanvas/Buttons/" + b + "Button");
		}
		ModuleFactory.instance._introModule = intro;
		GameCartridge cart = new GameObject("cart").AddComponent<GameCartridge>();

		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.CONSOLE,
			new Dictionary<string, object> { { "intention", "loadCartridge" }, { "chosenCartridge", cart } }, "test"));
		Assert.IsType<ConsoleController>(model._currentModule);
		Assert.Same(cart, ConsoleModel.instance._chosenCart);

		RoomStateEvent visitor = new RoomStateEvent(RoomStateType.VISITOR, new Dictionary<string, object>(), "test");
		ModuleController.instance.ChangeModule(new RoomStateEvent(RoomStateType.INTRO,
			new Dictionary<string, object> { { "intention", "firstTimePlaying" }, { "visitorRecoverEvent", visitor } }, "test"));
		Assert.IsType<IntroController>(model._currentModule);
		Assert.True((bool)visitor._parms["comingFromIntro"]);
		Assert.True(IntroView.instance._initted);
	}
}
