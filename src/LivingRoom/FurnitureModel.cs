namespace LivingRoom
{
	public class FurnitureModel : SingletonKTBehavior<FurnitureModel>
	{
		/// <summary>
		/// The shop adds one to GOAL_ROOM_BUY_2_FURNITURE for every furniture bought, so any count
		/// means furniture was bought at least once.
		/// </summary>
		public bool HasEverBoughtFurniture()
		{
			return Goals.instance.FindGoal(DBKey.GOAL_ROOM_BUY_2_FURNITURE)._currentCount > 0;
		}
	}
}
