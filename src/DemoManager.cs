/*
 * Records which living-room game demos have been completed and gives each game's remaining demo
 * time. Completions are stored as a JSON dictionary under a single preference key. Init expects
 * parms[0] to be the debug bool and parms[1] a SetupTask, which it reports back to App as
 * complete. If App's quick-demo flag is set, the demo time and the minimum demo time both drop to
 * 5. Each completion query reads and deserializes the stored preference again. CompleteDemo writes
 * to it only when the game is not already marked true.
 */
using System.Collections.Generic;
using MEC;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

public class DemoManager : SingletonMonoBehavior<DemoManager>
{
    public bool _debug;
    public Dictionary<LivingRoomGame, float> _secondsRemainingInDemos;
    public int _demoTime = 60;
    public float _minimumTimeForDemo = 10;
    void Log(object msg)
    {
        if (!_debug)
        {
            return;
        }
        print("DEMOS: " + msg);
    }
    
    

    public void Init(List<object> parms)
    {
        _secondsRemainingInDemos = new Dictionary<LivingRoomGame, float>();
        _debug = (bool)parms[0];
        if (SingletonMonoBehavior<App>.instance._quickDemos)
        {
            print("DEMOS: Set demos to be quick, 10 secs regardless.");
            _demoTime = 5;
            _minimumTimeForDemo = _demoTime;
        }
        SetupTask t = (SetupTask)parms[1];
        SingletonMonoBehavior<App>.instance.TaskComplete(t);
    }


    Dictionary<LivingRoomGame, bool> GetCompletions()
    {
        // The default value is a serialized empty dictionary, so when no preference is stored the
        // result is an empty dictionary.
        var serializedCompletionDict = JsonConvert.SerializeObject(new Dictionary<LivingRoomGame, bool>());
        var completionDictString = DB.GetPref<string>(DBKey.DEMO_COMPLETIONS, serializedCompletionDict);
        var d = JsonConvert.DeserializeObject<Dictionary<LivingRoomGame, bool>>(completionDictString);
        return d;
    }

    void SaveCompletions(Dictionary<LivingRoomGame, bool> completions)
    {
        var serializedCompletionDict = JsonConvert.SerializeObject(completions);
        DB.SetPref<string>(DBKey.DEMO_COMPLETIONS, serializedCompletionDict);
        Log("Saved completions.");
    }

    public bool HaveCompletedDemo(LivingRoomGame game)
    {
        var completions = GetCompletions();
        // A game that is missing from the dictionary counts as not completed.
        var haveComletedDemo = completions.ContainsKey(game) && completions[game];
        Log(game + " completed? " + haveComletedDemo);
        return haveComletedDemo;
    }

    public float GetTimeLeftInDemo(LivingRoomGame game)
    {
        // Nothing in this class adds entries to _secondsRemainingInDemos, so a game without an
        // entry gets the full _demoTime.
        if (_secondsRemainingInDemos.ContainsKey(game))
        {
            return _secondsRemainingInDemos[game];
        }
        return _demoTime;
    }

    public void CompleteDemo(LivingRoomGame game)
    {
        var completions = GetCompletions();
        var haveCompletedDemo = completions.ContainsKey(game) && completions[game];
        if (haveCompletedDemo)
        {
            Log("Look out: Already completed demo for game: " + game);   
        }
        else
        {
            // This branch is reached when the game is missing from the dictionary or stored as
            // false.
            completions.Add(game, true);
            Log("Completed demo: " + game);
            SaveCompletions(completions);
        }
    }
}
