/*
 * Handles the back-turn road piece, a RoadTurn variant with its own radius, perfect point and high
 * score line placement. A flipped piece reports LeftBackTurn instead of a half-turn type, and
 * ShowRubies places nothing.
 */
using UnityEngine;

public class RoadBackTurn : RoadTurn
{
    public override RoadTypes GetRoadType()
    {
        return isFlipped ? RoadTypes.LeftBackTurn : RoadTypes.RightBackTurn;
    }

    public override float GetBaseRadius()
    {
        return 3.305f;
    }

    [SerializeField] private Transform EnterRoad;
    [SerializeField] private Transform ExitRoad;

    [SerializeField] private Transform PerfectPoint;
    public override void ShowRubies(int count)
    {
    }

    public override Transform GetPerfectPoint()
    {
        return PerfectPoint;
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        // Drawn over other roads, the entry and exit parts are turned 270 and 90 degrees about z;
        // on any other layer they go back to zero. Either way, every child then takes the physics
        // layer of the same name.
        if (sortingLayer == "OverRoad")
        {
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 270);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else
        {
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 0);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 0);
        }
        SetLayer(sortingLayer);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        // The line moves 4.25 × 1.278 = 5.4315 units along the piece's up axis and is then swung
        // 150 degrees about the pivot. An unflipped piece (x scale 1) swings by -150 degrees and a
        // mirrored one by +150.
        line.transform.position = transform.position + transform.up * 4.25f * 1.278f;
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, -transform.localScale.x * 150f);
    }
}
