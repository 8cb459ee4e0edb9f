namespace LivingRoom
{
	/// <summary>
	/// The TV's screen layers (TVChannel, ChannelText, TVBlackCover) below this object. The cover
	/// starts black and the other layers hidden; TurnOn swaps them.
	/// </summary>
	public class TVScreenManager : SingletonKTBehavior<TVScreenManager>
	{
		private TVChannel[] _channels;

		public void Init()
		{
			_channels = GetComponentsInChildren<TVChannel>(true);
			foreach (TVChannel channel in _channels)
			{
				channel.Init();
				if (!(channel is TVBlackCover))
				{
					channel.Hide(0f, true);
				}
			}
		}

		public void TurnOn(bool on, float sec)
		{
			foreach (TVChannel channel in _channels)
			{
				// The black cover is shown when the screen is off, the other layers when it is on.
				if (on != (channel is TVBlackCover))
				{
					channel.Show(sec);
				}
				else
				{
					channel.Hide(sec);
				}
			}
		}
	}
}
