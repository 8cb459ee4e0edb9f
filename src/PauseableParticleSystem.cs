using UnityEngine;

/// <summary>
/// Freezes this object's particle system while the pause menu is up and lets it run again on
/// resume, if it was playing when paused.
/// </summary>
public class PauseableParticleSystem : MonoBehaviour
{
    ParticleSystem _particles;
    bool _initted;
    bool _pausedWhilePlaying;

    public void Init()
    {
        // Guarded so a second Init doesn't add the pause listener twice.
        if (_initted) return;

        _particles = GetComponent<ParticleSystem>();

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
            if (_pausedWhilePlaying) return;
            if (_particles.isPlaying)
            {
                _pausedWhilePlaying = true;
                _particles.Pause();
            }
        }
        else if (response == AppModal.Response.RESUME)
        {
            if (_pausedWhilePlaying)
            {
                _particles.Play();
                _pausedWhilePlaying = false;
            }
        }
    }
}
