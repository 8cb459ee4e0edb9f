/*
 * Builds living-room game box objects from the box themes in the loaded UI settings. Init must run
 * first: it resolves each theme's game and translation prefix, and looks up its five sprites by
 * name in _boxSprites. MakeGameBox then instantiates the box prefab, puts the theme's sprites on
 * the cover, back and three picture slots, and fills six text children through AddTranslatedText.
 * AddTranslatedText localizes a key on each child and turns the theme's <sN> markup into rich-text
 * tags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBoxFactory : SingletonKTBehavior<GameBoxFactory>
{
	public List<BoxTheme> _themes;

	public Sprite[] _boxSprites;

	public GameObject _boxPrefab;

	/// <summary>
	/// Linear scan by exact sprite name; a miss logs an error and returns null, so that slot on the
	/// box later gets a null sprite instead of throwing.
	/// </summary>
	private Sprite FindTextureWithName(string texName)
	{
		foreach (Sprite sprite in _boxSprites)
		{
			if (sprite.name == texName)
			{
				return sprite;
			}
		}
		Debug.LogError("Couldn't find game box texture called: " + texName);
		return null;
	}

	public void Init()
	{
		// The list is the settings object's own list, so the fields filled in below are written
		// onto those same theme objects.
		_themes = SingletonMonoBehavior<SettingsLoader>.instance._uiData._boxThemes;
		foreach (BoxTheme theme in _themes)
		{
			// Any exception, such as a GameName that does not parse as a LivingRoomGame, is
			// swallowed, so that theme keeps whatever fields were set before the throw and the
			// loop moves on to the next theme.
			try
			{
				theme._game = EnumUtils.Parse<LivingRoomGame>(theme.GameName);
				GameScene gameScene = LivingRoomUtils.GetGameScene(theme._game);
				theme._translationPrefix = LivingRoomUtils.GetTranslationPrefix(gameScene);
				// Sprite names come from the prefix: a prefix P looks up P_cover, P_back, P1, P2
				// and P3.
				theme._frontPic = FindTextureWithName(theme._translationPrefix + "_cover");
				theme._backPic = FindTextureWithName(theme._translationPrefix + "_back");
				theme._gamePic1 = FindTextureWithName(theme._translationPrefix + "1");
				theme._gamePic2 = FindTextureWithName(theme._translationPrefix + "2");
				theme._gamePic3 = FindTextureWithName(theme._translationPrefix + "3");
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Adds a KTLocalize to the named child so its TextMeshPro shows the localized text for prefix
	/// plus keySuffix in the theme font, then rewrites that text. Each &lt;sN&gt; (N from 0 to 3)
	/// becomes a tag built from the theme's matching sN field, and each &lt;/sN&gt; becomes a
	/// colour tag for the base colour. For example, with s2 set to X, "a&lt;s2&gt;b&lt;/s2&gt;c"
	/// becomes "a&lt;X&gt;b&lt;#RRGGBB&gt;c", where RRGGBB is the colour passed in.
	/// </summary>
	private void AddTranslatedText(Transform model, string childName, string keySuffix, BoxTheme theme, Color color)
	{
		Transform transform = model.Find(childName);
		string translationKey = theme._translationPrefix + keySuffix;
		string fontSettingName = theme.font;
		TMPro.TextMeshPro textMesh = transform.GetComponent<TMPro.TextMeshPro>();
		textMesh.color = color;
		KTLocalize localizer = transform.gameObject.AddComponent<KTLocalize>();
		localizer._fontSettingName = fontSettingName;
		localizer.ChangeKeyAndUpdate(translationKey, false);
		TMPro.TextMeshPro localized = transform.GetComponent<TMPro.TextMeshPro>();
		// Closing tags are swapped for this tag so that text after a styled run returns to the
		// colour passed in.
		string baseColorTag = "<#" + ColorUtility.ToHtmlStringRGB(color) + ">";
		string content = localized.text;
		string[] styles = new string[4] { theme.s0, theme.s1, theme.s2, theme.s3 };
		string stripped = content;
		for (int i = 0; i < 4; i++)
		{
			string openTag = "<s" + i + ">";
			string closeTag = "</s" + i + ">";
			// Each pass replaces the first remaining opening tag and, if one exists, the first
			// closing tag, so tags are paired in order of appearance; an opening tag with no
			// closing tag is still replaced.
			while (content.Contains(openTag))
			{
				string styleTag = "<" + styles[i] + ">";
				content = StringUtils.ReplaceFirst(content, openTag, styleTag);
				if (content.Contains(closeTag))
				{
					content = StringUtils.ReplaceFirst(content, closeTag, baseColorTag);
				}
			}
			// stripped is a tag-stripped copy that is never assigned back to the component.
			stripped = stripped.Replace(openTag, string.Empty);
			stripped = stripped.Replace(closeTag, string.Empty);
		}
		localized.text = content;
		localized.enableCulling = true;
	}

	public GameObject MakeGameBox(LivingRoomGame game)
	{
		BoxTheme boxTheme = null;
		// The loop does not stop at a match, so if two themes share a game, the last one in the
		// list is used.
		foreach (BoxTheme theme in _themes)
		{
			if (theme._game == game)
			{
				boxTheme = theme;
			}
		}
		if (boxTheme == null)
		{
			Debug.LogError("Couldn't find theme for game: " + game);
			return null;
		}
		GameObject box = Object.Instantiate(_boxPrefab);
		box.name = game + "_box";
		Transform model = box.transform.Find("Model");
		Color color = ColorUtils.HexToRGB(boxTheme.s0);
		// The theme's s1 colours the front title and spine title, and s2 colours the spine
		// subtitle and the three back blurbs.
		Color textColorOnTitle = ColorUtils.HexToRGB(boxTheme.s1);
		Color textColor = ColorUtils.HexToRGB(boxTheme.s2);
		SpriteRenderer cover = model.Find("Gamebox_cover").Find("frog_cover").GetComponent<SpriteRenderer>();
		cover.sprite = boxTheme._frontPic;
		AddTranslatedText(model, "Gamebox_title", "_BOX_TITLE", boxTheme, textColorOnTitle);
		AddTranslatedText(model, "Gamebox_spinetitle", "_BOX_TITLE", boxTheme, textColorOnTitle);
		AddTranslatedText(model, "Gamebox_spinesubtitle", "_BOX_SUBTITLE_SIDE", boxTheme, textColor);
		SpriteRenderer back = model.Find("Gamebox_back").Find("frog_back").GetComponent<SpriteRenderer>();
		back.sprite = boxTheme._backPic;
		SpriteRenderer picture1 = model.Find("Gamebox_introduction").Find("frog_pict1").GetComponent<SpriteRenderer>();
		picture1.sprite = boxTheme._gamePic1;
		SpriteRenderer picture2 = model.Find("Gamebox_introduction").Find("frog_pict2").GetComponent<SpriteRenderer>();
		picture2.sprite = boxTheme._gamePic2;
		SpriteRenderer picture3 = model.Find("Gamebox_introduction").Find("frog_pict3").GetComponent<SpriteRenderer>();
		picture3.sprite = boxTheme._gamePic3;
		AddTranslatedText(model, "Gamebox_blurb1", "_BOX_BACK_BLURB_1", boxTheme, textColor);
		AddTranslatedText(model, "Gamebox_blurb2", "_BOX_BACK_BLURB_2", boxTheme, textColor);
		AddTranslatedText(model, "Gamebox_blurb3", "_BOX_BACK_BLURB_3", boxTheme, textColor);
		return box;
	}
}
