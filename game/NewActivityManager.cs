/*
 * Keeps per-category counters of new content and raises OnActivityChanged whenever they change.
 * ActivityType is treated as a bit set: each method tests the given value against each category
 * with &, so a combined value clears, adds to or sums several counters at once. Init must run
 * first, because the dictionary is created there and the other methods index it.
 */
using Core;
using System;
using System.Collections.Generic;

public class NewActivityManager : Singleton<NewActivityManager>
{
    private Dictionary<ActivityType, int> newActivities;

    public event Action OnActivityChanged;

    public void Init()
    {
        newActivities = new Dictionary<ActivityType, int>()
        {
            { ActivityType.NewMessage, 0},
            { ActivityType.NewPhoto, 0},
            { ActivityType.NewShopItems, 0},
            { ActivityType.NewGirl, 0},
            { ActivityType.NewQuest, 0}
        };
    }
	/// <summary>
	/// Sets each matched counter to zero, then raises OnActivityChanged even if nothing matched. It
	/// returns this so calls can be chained.
	/// </summary>
	public NewActivityManager ClearActivityItem(ActivityType type)
    {
        if ((type & ActivityType.NewMessage) != 0)
            newActivities[ActivityType.NewMessage] = 0;

        if ((type & ActivityType.NewPhoto) != 0)
            newActivities[ActivityType.NewPhoto] = 0;

        if ((type & ActivityType.NewShopItems) != 0)
            newActivities[ActivityType.NewShopItems] = 0;

        if ((type & ActivityType.NewShopItems) != 0)
            newActivities[ActivityType.NewShopItems] = 0;

        if ((type & ActivityType.NewQuest) != 0)
            newActivities[ActivityType.NewQuest] = 0;

        OnActivityChanged?.Invoke();

        return this;
    }

    /// <summary>
    /// Adds count to each matched counter, so NewMessage|NewPhoto with count 2 adds 2 to both; like
    /// ClearActivityItem, it always raises the event and returns this.
    /// </summary>
    public NewActivityManager SetActivityItem(ActivityType type, int count = 1)
    {
        if ((type & ActivityType.NewMessage) != 0)
            newActivities[ActivityType.NewMessage] += count;

        if ((type & ActivityType.NewPhoto) != 0)
            newActivities[ActivityType.NewPhoto] += count;

        if ((type & ActivityType.NewShopItems) != 0)
            newActivities[ActivityType.NewShopItems] += count;

        if ((type & ActivityType.NewQuest) != 0)
            newActivities[ActivityType.NewQuest] += count;

        OnActivityChanged?.Invoke();

        return this;
    }

    /// <summary>
    /// Sums the matched counters, so 3 messages and 1 photo give 4 for NewMessage|NewPhoto; a
    /// category with no bit set in type contributes nothing.
    /// </summary>
    public int GetActivityCount(ActivityType type)
    {
        int count = 0;

        if ((type & ActivityType.NewMessage) != 0)
            count += newActivities[ActivityType.NewMessage];

        if ((type & ActivityType.NewPhoto) != 0)
            count += newActivities[ActivityType.NewPhoto];

        if ((type & ActivityType.NewShopItems) != 0)
            count += newActivities[ActivityType.NewShopItems];

        if ((type & ActivityType.NewQuest) != 0)
            count += newActivities[ActivityType.NewQuest];

        return count;
    }
}
