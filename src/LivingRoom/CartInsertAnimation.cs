namespace LivingRoom
{
	/// <summary>
	/// One step of pushing a cartridge into the console, as ConsoleModel.GetCartInsertAnimations
	/// lists them: the step takes _time seconds, pushes the cart _percent of the way in and plays
	/// _sound. Only the final step can leave the cart in (_goesIn). _highlight marks the first
	/// mistake of a bad step and a flawless final step.
	/// </summary>
	public class CartInsertAnimation
	{
		public float _time;
		public string _sound;
		public bool _goesIn;
		public bool _isFinal;
		public bool _highlight;
		public float _percent;

		public CartInsertAnimation(float time, string sound, bool goesIn, bool isFinal, bool highlight, float percent)
		{
			_time = time;
			_sound = sound;
			_goesIn = goesIn;
			_isFinal = isFinal;
			_highlight = highlight;
			_percent = percent;
		}
	}
}
