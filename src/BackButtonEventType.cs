/// <summary>
/// Kinds of back-button event, with NONE as zero: pauser, previous scene or closing a modal.
/// </summary>
public enum BackButtonEventType : int
{
	NONE = 0,
	PAUSER = 1,
	PREV_SCENE = 2,
	CLOSE_MODAL = 3
}
