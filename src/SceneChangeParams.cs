/*
 * Carries the destination scene, the scene being left and string key-value pairs across a scene
 * change. Construction always sets both scenes. NONE is rerouted to LivingRoom, and the previous
 * scene is parsed from the active Unity scene's name. Find returns a caller-supplied default for
 * missing keys.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;

//Simplifying so that there is just a dictionary and some funcs...
public class SceneChangeParams
{
    public Dictionary<string, string> _params;
    public GameScene _newScene;
    public GameScene _previousScene;

    public SceneChangeParams(GameScene s)
    {
        Init(s);
    }

    public SceneChangeParams(string s)
    {
        var gs =  EnumUtils.Parse<GameScene>(s);
        Init(gs);
    }

    public void Init(GameScene s)
    {
        _newScene = s;
        if (_newScene == GameScene.NONE)
        {
            Debug.LogWarning("Cannot go to scene NONE, rerouting to Living Room.");
            _newScene = GameScene.LivingRoom;
        }

        try
        {
            // If parsing the active scene's name as a GameScene throws, the previous scene becomes
            // NONE.
            _previousScene = EnumUtils.Parse<GameScene>(SceneManager.GetActiveScene().name);
        }
        catch
        {
            Debug.LogWarning("SceneChangeParams improperly created. Active scene was not GameScene.");
            _previousScene = GameScene.NONE;
        }
        _params = new Dictionary<string, string>();
    }

    public void Add(string key, string val)
    {
        // Dictionary.Add throws on a duplicate key, so any existing entry is removed first and the
        // last value added wins.
        if(Has(key))
        {
            _params.Remove(key);
            Debug.Log("REPLACING KEY: " + key + "(" + val + ").");
        }
        _params.Add(key, val);
    }

    public void Add(DBKey key, string val)
    {
        // DBKey overloads use the enum name as the key, so Add(DBKey.X, v) and Has("X") refer to
        // the same entry.
        Add(key.ToString(), val);
    }

    public bool Has(DBKey key)
    {
        return Has(key.ToString());
    }

    public bool Has(string key)
    {
        return _params.ContainsKey(key);
    }

    public string Find(DBKey key, string defaultVal)
    {
        return Find(key.ToString(), defaultVal);
    }

    public string Find(string key, string defaultVal)
    {
        if (_params.ContainsKey(key))
        {
            return _params[key];
        }
        return defaultVal;
    }

    public override string ToString()
    {
        string s = "Params for " + _newScene + ":\n";
        foreach(var kv in _params)
        {
            s += kv.Key + " : " + kv.Value + ", ";
        }
        return s;
    }
}
