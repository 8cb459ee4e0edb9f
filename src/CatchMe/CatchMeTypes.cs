/*
 * Declares the CatchMe contracts: Chasable groups level lifecycle hooks, active and idle updates,
 * a win check and a dot Transform; ChasableIdle adds an init step and a distance hook;
 * ScreenCorner names four corners.
 */
namespace CatchMe
{
    public interface Chasable
    {
        void OnStartLevel();
        void Active_Update(UnityEngine.Vector2 percent);
        void Inactive_Update();
        void OnPlayerWin();
        void OnReset();
        void StartActive(UnityEngine.Vector2 percent);
        void StartIdle();
        void ResetIdle();
        void CleanUp();
        bool CanWinLevel();
        UnityEngine.Transform GetDot();
    }

    public interface ChasableIdle
    {
        void Init();
        void OnPlayerDistance(float sqrDist);
    }

    public enum ScreenCorner
    {
        NE,
        NW,
        SE,
        SW
    }
}
