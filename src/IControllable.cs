/// <summary>
/// Contract requiring a RoutineManager property, two ModalCallback properties and a Begin method
/// that takes scene-change parameters.
/// </summary>
public interface IControllable
{
    RoutineManager _routines { get; set; }
    ModalCallback _highScoreCallback { get; set; }
    ModalCallback _pauseMenuCallback { get; set; }

    void Begin(SceneChangeParams parms);
}
