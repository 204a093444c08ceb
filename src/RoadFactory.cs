/*
 * Builds the endless track out of pooled road pieces and recycles it. Start lays four straights
 * and a half turn in a random direction, then fills the list up to poolCount with PickARandomRoad.
 * That method chooses a type from counters of recent turns, and SpawnWithType places the piece,
 * numbers it and runs level transitions. SetupRoad attaches each piece at the end point of the one
 * before and wires its OnCarEntered to CarEntered. CarEntered plays the transition effects, moves
 * the active pin and, as the car nears the end of the list, removes the oldest piece and spawns
 * one more. The road level rises when a transition finishes spawning; the colour level rises only
 * when the car reaches that transition's mid piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

[Serializable]
public class ReorderableListLevel : ReorderableList<RoadLevelDetails> { }

public class RoadFactory : MonoSingleton<RoadFactory>
{
    [SerializeField] private LevelChangerUIHandler levelUIHandler;

    [SerializeField] private SpeedParticle speedParticle;

    [SerializeField] private BackgroundHandler camBackground;

    [SerializeField] private ReorderableListLevel roadLevels;

    [SerializeField] private Transform roadsParent;

    [SerializeField] private int poolCount;

    [SerializeField] private HighScoreLine highScoreLine;

    [SerializeField] private Car currentCar;

    /// <summary>
    /// Held in spawn order, oldest first. UpdateActivePin and CarEntered compare indices in this
    /// list to judge what is ahead of the car.
    /// </summary>
    private List<RoadObject> activeRoads;

    /// <summary>
    /// The end-point Transform of the newest piece; the next piece copies its position and
    /// rotation. While it is null, SetupRoad puts the piece at (0, -8.5, 0).
    /// </summary>
    private Transform lastRoad;

    private RoadObject lastActivePinRoad;

    public RoadObject LastEnteredRoad { get; private set; }

    public int currentRoadLevel;

    private int currentColorLevel;

    /// <summary>
    /// The number of counted straights in a level transition. It marks the begin piece at count 1,
    /// the mid piece at count transitionRoadCount - 3 and the end piece at transitionRoadCount.
    /// </summary>
    public int transitionRoadCount = 10;

    private bool isInTransition;

    private int spawnedAfterTransitionStart;
    private int spawnedAfterTransitionEnd;

    /// <summary>
    /// Set to 1 after every turn. SpawnStraightRoad decrements it, so the pick after a turn is
    /// always a straight; later straights push it below zero, which PickARandomRoad treats the same
    /// as zero.
    /// </summary>
    private int forceToSpawnStraightCount;

    /// <summary>
    /// Running turn balance, clamped to 0..2. Left turns raise reverseTurnCount and lower
    /// turnCount, and right turns do the opposite. Both counters limit which turns PickARandomRoad
    /// may offer.
    /// </summary>
    private int reverseTurnCount;
    private int turnCount;
    private int straightCount;

    public int SpawnedRoadCount { get; set; }

    /// <summary>
    /// Set by half turns and back turns and cleared by full turns, so a back turn can never follow
    /// a full turn directly.
    /// </summary>
    private bool canAddBackTurn;

    /// <summary>
    /// The number of turns that were numbered outside transitions. It is compared against level
    /// thresholds and the saved high score.
    /// </summary>
    public int PointCount { get; set; }

    private void Awake()
    {
        SetBackgroundColor();
    }

    public void SetBackgroundColor()
    {
        camBackground.ChangeBackgroundColor(roadLevels.List.ElementAt(currentColorLevel).BackgroundColor, false);
    }

    public Color GetCurrentLevelColor()
    {
        return roadLevels.List.ElementAt(currentColorLevel).BackgroundColor;
    }

    private void Start()
    {
        isRoadHigh = false;
        activeRoads = new List<RoadObject>();
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(UnityEngine.Random.Range(0, 2) == 1 ? RoadTypes.LeftHalfTurn : RoadTypes.RightHalfTurn);
        var roadCount = activeRoads.Count;
        // The count is taken once, so this adds poolCount minus five more picks. Each pick adds
        // one piece, except the first piece of a transition, which adds two.
        for (int i = 0; i < poolCount - roadCount; i++)
        {
            PickARandomRoad();
        }

        // Needs at least three pieces, which the five fixed spawns above guarantee.
        LastEnteredRoad = activeRoads.ElementAt(2);
    }

    public void HandlePerfectRoads()
    {
        if (activeRoads != null)
        {
            foreach (var road in activeRoads)
            {
                road.HandlePerfectRoad();
            }
        }
    }

    void PickARandomRoad()
    {
        // During a transition, or right after a turn, only a straight may follow.
        if (isInTransition || forceToSpawnStraightCount > 0)
        {
            SpawnWithType(RoadTypes.Straight);
            return;
        }

        var fullPossibilityList = new List<RoadTypes>();
        // Back turns come only after a half turn or a back turn, never on road level 0, and then
        // with a one-in-three chance (the integer range 0..2 must give 1).
        if (canAddBackTurn && currentRoadLevel > 0 && UnityEngine.Random.Range(0, 3) == 1)
        {
            if (reverseTurnCount < 1)
            {
                fullPossibilityList.Add(RoadTypes.RightBackTurn);
            }

            if (turnCount < 1)
            {
                fullPossibilityList.Add(RoadTypes.LeftBackTurn);
            }
        }

        // A counter at 2 blocks more turns in that direction, and full turns need the counter at
        // 0. Example: after two left half turns, reverseTurnCount is 2 and turnCount is 0, so only
        // right half, right full and possibly straight are offered.
        if (reverseTurnCount < 2)
        {
            fullPossibilityList.Add(RoadTypes.LeftHalfTurn);
            if (reverseTurnCount < 1)
            {
                fullPossibilityList.Add(RoadTypes.LeftFullTurn);
            }
        }

        if (turnCount < 2)
        {
            fullPossibilityList.Add(RoadTypes.RightHalfTurn);
            if (turnCount < 1)
            {
                fullPossibilityList.Add(RoadTypes.RightFullTurn);
            }
        }

        // A straight is offered until three straights have come in a row. It is also the fallback
        // when nothing else qualifies, so the list is never empty for the pick below.
        if (straightCount < 3 || fullPossibilityList.Count == 0)
        {
            fullPossibilityList.Add(RoadTypes.Straight);
        }

        var type = fullPossibilityList.ElementAt(UnityEngine.Random.Range(0, fullPossibilityList.Count));
        SpawnWithType(type);
    }

    private void SpawnWithType(RoadTypes type)
    {
        RoadObject newRoad;
        // A transition overrides the requested type: every piece is a straight until
        // transitionRoadCount pieces have been counted.
        if (isInTransition && spawnedAfterTransitionStart < transitionRoadCount)
        {
            if (spawnedAfterTransitionStart == 0)
            {
                // The first transition step also lays an extra plain straight before the counted
                // one. That extra piece is not counted and not returned.
                SpawnStraightRoad();
            }

            spawnedAfterTransitionStart++;
            newRoad = SpawnStraightRoad();
            if (spawnedAfterTransitionStart == 1)
            {
                newRoad.IsLevelChangerBegin = true;
            }

            // All counted pieces except the last two get force arrows and rubies, 3 + level capped
            // at 6. Example: at level 1 each piece gets 4 rubies; with transitionRoadCount 10,
            // pieces 1 to 8 get them.
            if (spawnedAfterTransitionStart < transitionRoadCount - 1)
            {
                (newRoad as RoadStraight).AddForce();
                newRoad.ShowRubies(Mathf.Min(3 + currentRoadLevel, 6));
            }
        }
        else if (type == RoadTypes.LeftHalfTurn)
        {
            newRoad = SpawnTurnRoad(true);
            forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightHalfTurn)
        {
            newRoad = SpawnTurnRoad(false);
            forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.LeftFullTurn)
        {
            newRoad = SpawnFullTurnRoad(true);
            forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightFullTurn)
        {
            newRoad = SpawnFullTurnRoad(false);
            forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.LeftBackTurn)
        {
            newRoad = SpawnBackRoad(true);
            // A back turn toggles isRoadHigh, so the pieces after it go onto the other sorting
            // layer.
            SwitchRoadLevel();
            forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightBackTurn)
        {
            newRoad = SpawnBackRoad(false);
            SwitchRoadLevel();
            forceToSpawnStraightCount = 1;
        }
        else
        {
            newRoad = SpawnStraightRoad();
        }

        if (!isInTransition)
        {
            spawnedAfterTransitionEnd++;
        }
        // Each turn outside a transition is numbered with the running PointCount. The turn
        // numbered high score + 1 gets the high score line, but only when the saved high score
        // beats the default. Example: high score 12 puts the line on turn 13.
        if (!isInTransition && type != RoadTypes.Straight)
        {
            PointCount++;
            newRoad.SetPointIndex(PointCount, roadLevels.List.ElementAt(currentRoadLevel).TextColor);
            if (CarUserDataManager.Instance.HighScore > CarUserDataManager.Instance.DefaultHighscore &&
                PointCount == (int)CarUserDataManager.Instance.HighScore + 1)
            {
                newRoad.ShowHighScoreLine(highScoreLine);
            }
        }

        // A transition starts only after more than five pieces since the last one ended, and never
        // from the last level. It also needs PointCount to pass the next level's PointToChange. It
        // affects the spawns that follow, not this one.
        if (spawnedAfterTransitionEnd > 5 && !isInTransition && currentRoadLevel < roadLevels.List.Count - 1)
        {
            if (PointCount > roadLevels.List.ElementAt(currentRoadLevel + 1).PointToChange)
            {
                spawnedAfterTransitionEnd = 0;
                isInTransition = true;
                spawnedAfterTransitionStart = 0;
            }
        }

        if (spawnedAfterTransitionStart == transitionRoadCount - 3)
        {
            newRoad.IsLevelChangerMid = true;
        }

        // Example with 10: the tenth counted straight becomes the end piece, the transition turns
        // off and currentRoadLevel rises, so later spawns use the next level's text colour and
        // threshold.
        if (isInTransition && spawnedAfterTransitionStart >= transitionRoadCount)
        {
            newRoad.IsLevelChangerEnd = true;
            isInTransition = false;
            currentRoadLevel++;
        }


        IncreaseAddedCount(type);
    }

    private void IncreaseAddedCount(RoadTypes type)
    {
        if (type == RoadTypes.LeftHalfTurn)
        {
            canAddBackTurn = true;
            reverseTurnCount++;
            straightCount = 0;
            turnCount--;
        }
        else if (type == RoadTypes.RightHalfTurn)
        {
            canAddBackTurn = true;
            reverseTurnCount--;
            straightCount = 0;
            turnCount++;
        }
        else if (type == RoadTypes.LeftFullTurn)
        {
            // A full turn counts as two turns in its direction.
            reverseTurnCount += 2;
            straightCount = 0;
            turnCount -= 2;
            canAddBackTurn = false;
        }
        else if (type == RoadTypes.RightFullTurn)
        {
            reverseTurnCount -= 2;
            straightCount = 0;
            turnCount += 2;
            canAddBackTurn = false;
        }
        else if (type == RoadTypes.RightBackTurn)
        {
            // A back turn sets the other counter outright instead of shifting it.
            canAddBackTurn = true;
            reverseTurnCount++;
            straightCount = 0;
            turnCount = 1;
        }
        else if (type == RoadTypes.LeftBackTurn)
        {
            canAddBackTurn = true;
            reverseTurnCount = 1;
            straightCount = 0;
            turnCount++;
        }
        else
        {
            // From the fourth straight in a row on, each further straight lowers both counters by
            // one, so an old turn imbalance fades and every turn is offered again.
            straightCount++;
            if (straightCount > 3)
            {
                reverseTurnCount--;
                turnCount--;
            }

        }
        reverseTurnCount = Mathf.Min(Mathf.Max(reverseTurnCount, 0), 2);
        turnCount = Mathf.Min(Mathf.Max(turnCount, 0), 2);
    }

    private RoadObject SpawnStraightRoad()
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadStraight>();
        SetupRoad(road);
        // Consumes the forced straight set after a turn.
        forceToSpawnStraightCount--;
        return road;
    }

    private RoadObject SpawnTurnRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadTurn>();
        SetupRoad(road);
        // The flip comes after SetupRoad, but lastRoad holds the end-point Transform itself, not
        // its position. So the mirrored end point is still what the next piece reads.
        road.SetFlip(isLeft);
        return road;
    }

    private RoadObject SpawnFullTurnRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<FullTurnRoad>();
        SetupRoad(road);
        road.SetFlip(isLeft);
        return road;
    }

    private RoadObject SpawnBackRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadBackTurn>();
        SetupRoad(road);
        road.SetFlip(isLeft);
        return road;
    }

    void SetupRoad(RoadObject road)
    {
        if (lastRoad != null)
        {
            road.SetPosition(lastRoad.position);
            road.SetRotation(lastRoad.rotation);
        }
        else
        {
            road.SetPosition(new Vector3(0, -8.5f, 0));
        }

        road.transform.SetParent(roadsParent);
        if (isRoadHigh)
        {
            // The sorting layer name also serves as the physics layer name for the piece and its
            // children.
            road.ChangeSortLayer("OverRoad");
        }
        else
        {
            road.ChangeSortLayer("Road");
        }
        // The handler is removed in CarEntered after the first entry, or when the road is recycled
        // unentered, so each road reports once.
        road.OnCarEntered += CarEntered;
        lastRoad = road.GetEndPoint();
        activeRoads.Add(road);
        SpawnedRoadCount++;
    }

    private void CarEntered(RoadObject road, Car car)
    {
        // Null guard; a null road is ignored.
        if (road == null)
        {
            return;
        }

        if (road.IsLevelChangerBegin)
        {
            if (speedParticle != null) speedParticle.StartEmitting(road.transform);
            car.TransitionStart(road);
            levelUIHandler.TransitionStart();
        }
        else if (road.IsLevelChangerMid)
        {
            // The colour level changes only here, so the background changes when the car reaches
            // the mid piece, not when that piece is spawned.
            currentColorLevel++;
            if (speedParticle != null) speedParticle.StopEmitting();
            car.TransitionMid();
            camBackground.ChangeBackgroundColor(GetCurrentLevelColor(), true);
        }
        else if (road.IsLevelChangerEnd)
        {
            car.TransitionEnd();
            levelUIHandler.TransitionEnd();
        }

        if (LastEnteredRoad != null)
        {
            // The piece the car leaves moves to the DeactiveRoad layer.
            LastEnteredRoad.OnCarExit();
        }

        LastEnteredRoad = road;

        // The pin moves on only while the car has no active rope connection, or when the current
        // pin sits on a back turn.
        if (!car.HasActiveRopeConnection || lastActivePinRoad is RoadBackTurn)
        {
            UpdateActivePin();
        }

        var index = activeRoads.IndexOf(road);

        // Recycling starts once the entered piece is within the last nine of the list. Example:
        // with 20 pieces, entering index 11 or higher removes the oldest piece and picks one new
        // piece.
        if (index > activeRoads.Count - 10)
        {
            var firstActiveObject = activeRoads.FirstOrDefault();
            if (firstActiveObject != null)
            {
                activeRoads.RemoveAt(0);
                firstActiveObject.Deactivate();
                firstActiveObject.OnCarEntered -= CarEntered;
                PickARandomRoad();
            }
        }
        road.OnCarEntered -= CarEntered;
    }

    public void UpdateActivePin()
    {
        var roadIndex = activeRoads.IndexOf(LastEnteredRoad);
        var pinIndex = activeRoads.IndexOf(lastActivePinRoad);
        // A pin road that was recycled or never set gives index -1, so any tracked entered road
        // moves the pin on. A pin at or ahead of the entered road stays as it is.
        if (pinIndex < roadIndex)
        {
            currentCar.PinChanged();
            if (pinIndex > -1)
            {
                lastActivePinRoad.DeactivatePin();
                lastActivePinRoad = null;
            }

            // Only the entered piece and the one after it are searched, and the first that has a
            // Pin gets it. Example: entering index 5 with the pin at 4 turns off pin 4, then
            // checks 5 and 6.
            for (int i = roadIndex; i < Mathf.Min(roadIndex + 2, activeRoads.Count); i++)
            {
                var road = activeRoads.ElementAt(i);
                if (road.Pin != null)
                {
                    road.ActivatePin();
                    lastActivePinRoad = road;
                    break;
                }
            }
        }
    }

    public Pin GetActivePin()
    {
        return lastActivePinRoad != null ? lastActivePinRoad.Pin : null;
    }

    public RoadObject GetActiveRoad()
    {
        return lastActivePinRoad != null ? lastActivePinRoad : null;
    }

    public RoadObject GetNextStraightRoad()
    {
        RoadObject newRoad = LastEnteredRoad;
        var currentRoadIndex = activeRoads.IndexOf(LastEnteredRoad);

        // Searches forward from the entered piece itself. If no straight is found, the entered
        // piece is returned.
        for (int i = currentRoadIndex; i < activeRoads.Count; i++)
        {
            var road = activeRoads[i];
            if (road != null && road.GetRoadType() == RoadTypes.Straight)
            {
                newRoad = road;
                break;
            }
        }
        return newRoad;
    }

    public void CleanAllRoads()
    {
        foreach (var road in activeRoads)
        {
            road.Deactivate();
            // Unsubscribing here matters because CarEntered would otherwise still run for pieces
            // that have gone back to the pool.
            road.OnCarEntered -= CarEntered;
        }

        activeRoads.Clear();
    }

    bool isRoadHigh;

    /// <summary>
    /// Toggles isRoadHigh; SetupRoad uses it to choose the layer for every later piece.
    /// </summary>
    private void SwitchRoadLevel()
    {
        isRoadHigh = !isRoadHigh;
    }
}
