/*
 * Walks the checklist items in order and returns the id of the first item flagged for display
 * whose goal, looked up in the Goals singleton, is not yet complete, or null when every shown goal
 * is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GoalChecklist
{
    public List<object[]> _items;

    public GoalChecklist(List<object[]> items)
    {
        _items = items;
    }

    public DBKey? GetFirstUnaccomplished()
    {
        // See what goals are unaccomplished.
        for (int i = 0; i < _items.Count; i++)
        {
            bool show = (bool) _items[i][0];
            if (!show)
                continue;

            DBKey goalId = (DBKey) _items[i][1];
            
            bool goalComplete = Goals.instance.FindGoal(goalId).IsComplete();
            if (!goalComplete)
            {
                return goalId;
            }
        }

        return null;
    }
}
