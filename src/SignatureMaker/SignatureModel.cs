/*
 * Holds the signature scene's data: the shuffled background sprites and which one is current, the
 * tutorial flags, and any pending high score handed over through scene parameters. Init must run
 * first, since it finds the PixelCanvas and shuffles the backgrounds that the lookup and save
 * methods use. The canvas state is kept in preferences as an encoded string. RecoverSavedState
 * decodes it and resolves its background, and SaveSignature writes it back, also appending it to a
 * JSON resource list when running in the editor.
 */
using System.Collections.Generic;
using MEC;
using Newtonsoft.Json;
using UnityEngine;

namespace SignatureMaker
{
	public class SignatureModel : SingletonKTBehavior<SignatureModel>
	{
		PixelCanvas _pixelCanvas;
		public Sprite[] _allBackgroundTextures;
		int _bgNdx = 0;

		public string _returningToDemo = "no"; // from demo reactivation or randomly.
		public bool _needToSubmitHighScore = false;
		public LivingRoomGame _hsGame;
		public int _hsScore;
		public bool _showTutorial = false;

		public void Init(SceneChangeParams p)
		{
			// Defaults to "no" when the parameter is absent.
			_returningToDemo = p.Find("reactivateDemo", "no");
			_pixelCanvas = GameObject.Find("PixelCanvas").GetComponent<PixelCanvas>();

			// The order is reshuffled on every Init, so backgrounds are found by sprite name
			// rather than by index.
			_allBackgroundTextures = _allBackgroundTextures.Shuffle();

			if(p.Has(DBKey.SIGNATURE_HS_SAVED_PARAMS))
			{
				_needToSubmitHighScore = true;
				// Parameters arrive as JSON with "tableName" (a LivingRoomGame name) and "score"; the score is
				// read through a long so any JSON integer type converts.
				string enumStr = p.Find(DBKey.SIGNATURE_HS_SAVED_PARAMS, string.Empty);
				Dictionary<string, object> myDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(enumStr);
				_hsGame = EnumUtils.Parse<LivingRoomGame>((string)myDictionary["tableName"]);
				_hsScore = (int)Mathf.Round((float)System.Convert.ToInt64(myDictionary["score"]));
			}
		}

		public bool CanShowTutorial()
		{
			if(SingletonMonoBehavior<App>.instance._skipTutorials)
			{
				return false;
			}
			// The _showTutorial flag overrides the stored preference, and a preference that was
			// never set counts as "yes".
			return _showTutorial || DB.GetPref<string>(DBKey.SIG_SEE_TUTORIAL, "yes") == "yes";
		}

		public bool CanShowTutorialWelcomeWindow(SceneChangeParams scp)
		{
			if(SingletonMonoBehavior<App>.instance._skipTutorials)
			{
				return false;
			}
			// Unlike CanShowTutorial, this ignores the stored preference and depends on arriving
			// from high scores.
			return _showTutorial || scp.Has("fromHighScores");
		}

		public Texture2D GetBackground(string name)
		{
			// A name match also makes that sprite current, so GetNextBackground continues from it.
			for(int i = 0; i < _allBackgroundTextures.Length; i++)
			{
				Sprite sp = _allBackgroundTextures[i];
				if(sp.name == name)
				{
					_bgNdx = i;
					return sp.Tex2DFromSprite();
				}
			}

			// An unknown name falls back to a random sprite, which becomes current and is logged
			// as an error.
			var randNdx = UnityEngine.Random.Range(0, _allBackgroundTextures.Length);
			print(randNdx);
			_bgNdx = randNdx;
			Sprite spp = _allBackgroundTextures[_bgNdx];
			Debug.LogError("Could not find bg tex with name " + name + ". reverting to random one, " + spp.name);
			return spp.Tex2DFromSprite();
		}

		public Texture2D GetNextBackground()
		{
			_bgNdx++;
			// Wraps around: with 5 backgrounds, index 4 advances to 0.
			_bgNdx %= _allBackgroundTextures.Length;
			return _allBackgroundTextures[_bgNdx].Tex2DFromSprite();
		}

		public PixelCanvasState RecoverSavedState()
		{
			var str = DB.GetPref<string>(DBKey.SIG_USER_PIXEL_CANVAS_STATE, string.Empty);
			// A missing saved state returns null, and so does any exception while decoding or
			// resolving it.
			if(string.IsNullOrEmpty(str))
			{
				return null;
			}
			try
			{
				PixelCanvasState savedState = Crypto.DecodePixelState(str);
				var bgTex = GetBackground(savedState.bgName);
				// The stored name is replaced by the name of the texture actually returned, so a
				// fallback background is recorded on the state.
				savedState.bgName = bgTex.name;
				return savedState;
			}
			catch
			{
				Debug.LogError("Couldn't decode pixel state: " + str + " for some reason, or the try block failed. Returning a null one.");
				return null;
			}
		}

		public string GetStateString()
		{
			var state = _pixelCanvas.GetFlattenedState();
			var stateStr = Crypto.EncodePixelState(state);
			return stateStr;
		}

		public void SaveSignature()
		{
			var stateStr = GetStateString();
			DB.SetPref<string>(DBKey.SIG_USER_PIXEL_CANVAS_STATE, stateStr);

			// In the editor each new signature string is added once to the fake-signatures JSON
			// resource. Duplicates are skipped, and a missing resource starts as an empty list.
			if(Application.isEditor)
			{
				TextAsset ta = Resources.Load(DBKey.R_FAKE_SIGNATURES.ToString()) as TextAsset;
				if(ta == null)
				{
					ta = new TextAsset(JsonConvert.SerializeObject(new List<string>()));
				}
				var allSigs = JsonConvert.DeserializeObject<List<string>>(ta.text);
				if(!allSigs.Contains(stateStr))
				{
					allSigs.Add(stateStr);
					ResourcesUtils.Save(DBKey.R_FAKE_SIGNATURES, ResourcesUtils.ResourceType.JSON, JsonConvert.SerializeObject(allSigs));
				}
			}
		}
	}
}
