namespace Shop
{
	/// <summary>
	/// One object an Accordion3D lays out. The accordion only moves its transform; what the
	/// object shows, and how it reacts to being focused, is up to each kind of object.
	/// </summary>
	public abstract class Accordion3DObject : KTBehavior
	{
		public abstract void Init(params object[] parms);

		/// <summary>
		/// Told for every object whenever the focus changes: true for the one now in the middle.
		/// </summary>
		public abstract void OnFocused(bool willBeFocused);

		public abstract string GetName();
	}
}
