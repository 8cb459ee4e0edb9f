/*
 * Freezes a 2D rigidbody while the modal manager reports a pause and puts its velocities back on
 * resume. Init subscribes to the manager's pause callback once, guarded by _initted, and OnDestroy
 * unsubscribes only if that subscription succeeded.
 */
using UnityEngine;

public class PauseableRigidbody2D : MonoBehaviour
{
    Rigidbody2D body;
    Vector3 savedVelocity;
    float savedAngularVelocity;
    bool _initted;
    bool _pausedWhileActive;

    public void Awake()
    {
        // Any exception from Init is swallowed; _initted then stays false, so a later Init call
        // can still subscribe.
        try
        {
            Init();
        }
        catch
        {

        }
    }

    public void Init()
    {
        if (_initted) return;

        body = GetComponent<Rigidbody2D>();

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
            // A repeated PAUSE returns early so the velocities saved at the first pause are kept.
            if (_pausedWhileActive) return;

            // Only a body that was simulating is marked for restore; a body already disabled at
            // pause stays disabled after RESUME.
            if (body.simulated)
            {
                _pausedWhileActive = true;
            }

            savedVelocity = body.velocity;
            savedAngularVelocity = body.angularVelocity;
            body.simulated = false;
        }
        else if (response == AppModal.Response.RESUME)
        {
            if (_pausedWhileActive)
            {
                body.velocity = savedVelocity;
                body.angularVelocity = savedAngularVelocity;
                body.simulated = true;
                _pausedWhileActive = false;
            }
        }
    }
}
