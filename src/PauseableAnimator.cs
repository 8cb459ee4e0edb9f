using UnityEngine;

/// <summary>
/// Stops this object's animator while the pause menu is up and gives it back its speed on resume.
/// </summary>
public class PauseableAnimator : MonoBehaviour
{
    Animator _animator;
    float _savedSpeed;
    bool _initted;
    bool _paused;

    public void Init()
    {
        // Guarded so a second Init doesn't add the pause listener twice.
        if (_initted) return;

        _animator = GetComponent<Animator>();

        ModalManager.instance._pauseCallback.AddListener(PauseListener);
        _initted = true;
    }

    void OnDestroy()
    {
        if (_initted)
        {
            ModalManager.instance._pauseCallback.RemoveListener(PauseListener);
        }
    }

    void PauseListener(AppModal.Response response, AppModal modal)
    {
        if (response == AppModal.Response.PAUSE)
        {
            // A repeat PAUSE keeps the speed saved by the first.
            if (_paused) return;
            _savedSpeed = _animator.speed;
            _animator.speed = 0;
            _paused = true;
        }
        else if (response == AppModal.Response.RESUME)
        {
            if (!_paused) return;
            _animator.speed = _savedSpeed;
            _paused = false;
        }
    }
}
