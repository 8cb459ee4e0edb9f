using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;

/// <summary>
/// Singleton that runs the topmost registered back-button action when Escape is pressed; Escape is
/// the key Unity reports for the Android back button.
/// </summary>
public class AndroidBackButton : SingletonMonoBehavior<AndroidBackButton> 
{
	public bool _debug;

	// This is the stack that keeps track of the way you should return back.
	// If game requests e.g. "QUIT" and you hit "device back button"
	// the event in top of the stack is executed.
	// Each event should only take us to the next topmost event, therefore
	// each event should also remove itself from the stack. "Clear" just resets
	// the stack to the index 0 which keeps track of the None event which is
	// empty and used as default one. 
	public List<BackButtonEvent> _history;

	private string _tag;

	public void Init() {
		_tag = StringUtils.MakeTag("anbb");
		// The polling coroutine is tagged so it can be found by tag; it loops forever and is
		// started once per Init call, so calling Init twice would poll twice.
		Timing.RunCoroutine(CheckEveryFrame(), _tag);
		// Clear runs after the coroutine starts, but the coroutine first reads the history only
		// after a frame has passed, so the list exists by then.
		Clear();
	}

	public void Clear() {
		_history = new List<BackButtonEvent>();
		_history.Add(new BackButtonEvent(null, BackButtonEventType.NONE));
	}

	/// <summary>
	/// Pushes onto the top, so the newest event wins; the same event added twice must be unset
	/// twice.
	/// </summary>
	public void Set(BackButtonEvent e) {
		_history.Add(e);
		if ( _debug ) {
			print("BACK BUTTON: ASSIGNED: Event type = " + e._type);
		}
	}

	public void Unset() {
		if (_history.Count < 2) return; // index 0 is the None event. It's never removed.
		_history.RemoveAt(_history.Count - 1);
	}

	public IEnumerator<float> CheckEveryFrame() {
		while ( 1 == 1 ) {
			if ( Input.GetKeyDown(KeyCode.Escape) ) {
				// The history always holds at least the NONE entry at index 0, so reading the last
				// element never goes out of range.
				BackButtonEvent b = _history[_history.Count - 1];
				// The NONE entry has a null UnityEvent, so it must be skipped rather than invoked.
				if ( b._type != BackButtonEventType.NONE ) {
					if ( _debug ) {
						print("BACK BUTTON: Performed event type " + b._type);
					}
					b._event.Invoke();
				}
			}

			yield return Timing.WaitForOneFrame;
		}
	}
}
[System.Serializable]
public class BackButtonEvent {
	public UnityEngine.Events.UnityEvent _event;
	public BackButtonEventType _type;

	public BackButtonEvent(UnityEngine.Events.UnityEvent e, BackButtonEventType t) {
		_event = e;
		_type = t;
	}
}
