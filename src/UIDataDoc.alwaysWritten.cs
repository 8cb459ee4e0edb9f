using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TableName is the lookup key in GetHighScoreKeyInfo; the first match wins.
/// </summary>
[System.Serializable]
public class HighScoreKeyInfo {
    public string TableName;
    public string GameName;
    public string JsonKey;
};

/// <summary>
/// Only the first seven fields come from the sheet JSON; the underscore fields are filled
/// afterwards.
/// </summary>
[System.Serializable]
public class BoxTheme {
    public string GameName;     //text
    public string s0; //text
    public string s1; //text
    public string s2; //text
    public string s3; //text
    public string font; //text
    public string company; //text

    //After loading the json file,
    //Convert the junk above into actual things we can use.
    //So the data sheet can keep things like the name of the game.
    public LivingRoomGame _game;
    public Sprite _frontPic;
    public Sprite _backPic;
    
    public Sprite _gamePic1;
    public Sprite _gamePic2;
    public Sprite _gamePic3;

    public string _translationPrefix;
}

/// <summary>
/// GameName must equal a LivingRoomGame enum name for GetHighScoreUIInfo to find it.
/// </summary>
[System.Serializable]
public class HighScoreUIInfo {
	public string GameName;
	public string FrameHighlight;
	public string PrimaryColor;
	public string SecondaryColor;
	public string TopLeftCornerSprite;
	public string BottomLeftCornerSprite;
	public string ScoreColor1;
	public string ScoreColor2;
	public string ScoreColor3;
	public string ScoreColorNormal;
	public string ScoreColorYou;
}

/// <summary>
/// These field names are the JSON keys SettingsLoader saves and reloads.
/// </summary>
[System.Serializable]
public class UIDataDoc {
    public List<HighScoreUIInfo> _highscoreData;
    public List <HighScoreKeyInfo> _highscoreKeys;
    public List <BoxTheme> _boxThemes;
}
