using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

/// <summary>
/// Hands out tags to a scene's behaviours and stops, pauses or resumes what runs under them. A tag
/// acts on the MEC coroutines run with that tag and on the DOTween tweens given that id, whether or
/// not the tag was registered here. The "All" calls reach only registered tags, so app-wide
/// coroutines under tags of their own keep running.
/// </summary>
public class RoutineManager
{
    // Shared by every manager, so a tag handed out in one scene is never handed out again in the
    // next.
    static int _nextId;

    GameScene _scene;
    bool _debug;
    Dictionary<string, MonoBehaviour> _owners = new Dictionary<string, MonoBehaviour>();
    Dictionary<MonoBehaviour, List<string>> _tagsByOwner = new Dictionary<MonoBehaviour, List<string>>();

    public RoutineManager(GameScene scene, bool debug)
    {
        _scene = scene;
        _debug = debug;
    }

    void Log(object msg)
    {
        if (!_debug) return;
        Debug.Log("ROUTINES (" + _scene + "): " + msg);
    }

    /// <summary>
    /// Every call returns a new tag, so two calls with the same prefix on the same behaviour give
    /// two tags that can be killed apart.
    /// </summary>
    public string Register(MonoBehaviour m, string prefix)
    {
        _nextId++;
        string tag = prefix + "_" + m.GetInstanceID() + "_" + _nextId;
        _owners[tag] = m;
        List<string> tags;
        if (!_tagsByOwner.TryGetValue(m, out tags))
        {
            tags = new List<string>();
            _tagsByOwner.Add(m, tags);
        }
        tags.Add(tag);
        Log("Registered " + tag + " for " + m.name);
        return tag;
    }

    public void Unregister(string tag)
    {
        if (tag == null) return;
        MonoBehaviour m;
        if (!_owners.TryGetValue(tag, out m)) return;
        _owners.Remove(tag);
        _tagsByOwner[m].Remove(tag);
        if (_tagsByOwner[m].Count == 0) _tagsByOwner.Remove(m);
        Log("Unregistered " + tag);
    }

    public void UnregisterAll(MonoBehaviour m)
    {
        if ((object)m == null) return;
        List<string> tags;
        if (!_tagsByOwner.TryGetValue(m, out tags)) return;
        foreach (string tag in tags)
        {
            _owners.Remove(tag);
        }
        _tagsByOwner.Remove(m);
        Log("Unregistered all " + tags.Count + " tags of " + m.GetInstanceID());
    }

    public void Kill(string tag)
    {
        if (tag == null) return;
        Timing.KillCoroutines(tag);
        DOTween.Kill(tag);
        Log("Killed " + tag);
    }

    public void Pause(string tag)
    {
        if (tag == null) return;
        Timing.PauseCoroutines(tag);
        DOTween.Pause(tag);
        Log("Paused " + tag);
    }

    public void Resume(string tag)
    {
        if (tag == null) return;
        Timing.ResumeCoroutines(tag);
        DOTween.Play(tag);
        Log("Resumed " + tag);
    }

    public void Kill(MonoBehaviour m)
    {
        foreach (string tag in TagsOf(m)) Kill(tag);
    }

    public void Pause(MonoBehaviour m)
    {
        foreach (string tag in TagsOf(m)) Pause(tag);
    }

    public void Resume(MonoBehaviour m)
    {
        foreach (string tag in TagsOf(m)) Resume(tag);
    }

    public void KillAll()
    {
        foreach (string tag in new List<string>(_owners.Keys)) Kill(tag);
    }

    public void PauseAll()
    {
        foreach (string tag in new List<string>(_owners.Keys)) Pause(tag);
    }

    public void ResumeAll()
    {
        foreach (string tag in new List<string>(_owners.Keys)) Resume(tag);
    }

    /// <summary>
    /// Forgets every registration without stopping anything.
    /// </summary>
    public void Clear()
    {
        _owners.Clear();
        _tagsByOwner.Clear();
        Log("Cleared");
    }

    List<string> TagsOf(MonoBehaviour m)
    {
        List<string> tags;
        if ((object)m == null || !_tagsByOwner.TryGetValue(m, out tags)) return new List<string>();
        return new List<string>(tags);
    }
}
