using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Runs the scene's missions in order: only the active one, the first neither completed nor
/// skipped, takes gameplay events.
/// </summary>
public class MissionsManager : MonoSingleton<MissionsManager>
{
    [SerializeField] private List<BaseMission> missions;

    public List<BaseMission> Missions
    {
        get { return missions; }
    }

    /// <summary>
    /// Null once every mission is completed or skipped.
    /// </summary>
    public BaseMission ActiveMission
    {
        get { return missions.FirstOrDefault(o => !o.IsCompleted && !o.IsSkipped); }
    }

    /// <summary>
    /// Each mission skipped so far adds IncrementalSkipPrice to the base price.
    /// </summary>
    public int CurrentSkipPrice
    {
        get
        {
            var settings = GameManager.Instance.GameSettings;
            return settings.BaseSkipPrice + settings.IncrementalSkipPrice * missions.Count(o => o.IsSkipped);
        }
    }

    void Start()
    {
        // Single-round missions start again from 0 in every round.
        foreach (var mission in missions)
        {
            mission.Initialize();
        }
    }

    public void EventReport(MissionsType type, int value)
    {
        var mission = ActiveMission;
        if (mission != null && mission.Type == type)
        {
            mission.EnterValue(value);
        }
    }

    /// <summary>
    /// Called at the end of a round.
    /// </summary>
    public void CheckMissionCompleted()
    {
        var mission = ActiveMission;
        if (mission != null && mission.CompletionCheck())
        {
            mission.CompleteMission();
        }
    }

    public int GetUnclaimedMissionCount()
    {
        return missions.Count(o => o.IsCompleted && !o.IsClaimed);
    }
}
