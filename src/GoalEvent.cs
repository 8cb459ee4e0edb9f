/*
 * Concrete UnityEvent<Goal> type that Goal and GoalData instantiate for goal events.
 */
using UnityEngine.Events;

public class GoalEvent : UnityEvent<Goal>
{

}
