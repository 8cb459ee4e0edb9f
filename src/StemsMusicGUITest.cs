/*
 * Draws debug buttons: one starts the stems music with two tracks playing, and one per stem sets
 * how many tracks play, e.g. the third button plays 3.
 */
using UnityEngine;

public class StemsMusicGUITest : KTBehavior
{
	/// <summary> Playback test by level. </summary>
	public void OnGUI()
	{
		MusicBehavior_Stems sm	= GetComponent<MusicBehavior_Stems>();

		if (GUILayout.Button("Start music."))
		{
			sm.Init();
			sm.StartMusic(new System.Collections.Generic.Dictionary<string, float>());
			sm.ChangePlayingTracks(2);
		}
		
		for (int i = 0; i < sm._stems.Length; i ++)
		{
			if (GUILayout.Button("Play " + (i+1) + " tracks.")) sm.ChangePlayingTracks(i+1);
		}
	}
}
