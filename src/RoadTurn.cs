/*
 * Handles the half-turn road piece, mirrored by a negative x scale for left turns; RoadBackTurn
 * reuses the flip and swaps in its own geometry. The piece shows its point number in text tinted
 * by the level colour at 0.3 alpha, and places its rubies along an arc.
 */
using GarnoNo;
using UnityEngine;

public class RoadTurn : RoadObject
{
    [ReadOnly]
    [SerializeField] protected bool isFlipped;

    [SerializeField] private PointIndexText RoadIndexText;

    public override void CleanUp()
    {
        // The number text is reset before the base cleanup returns the piece to the pool.
        RoadIndexText.Reset();
        base.CleanUp();
    }

    public override RoadTypes GetRoadType()
    {
        return isFlipped ? RoadTypes.LeftHalfTurn : RoadTypes.RightHalfTurn;
    }

    public void SetFlip(bool isFlipped)
    {
        this.isFlipped = isFlipped;
        // Mirroring the whole transform also mirrors child points such as the end point and pivot.
        transform.localScale = new Vector3(isFlipped ? -1 : 1, 1, 1);
    }

    /// <summary>
    /// This method is used only when player's new high score road shows up
    /// </summary>
    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        line.transform.position = transform.position;
        // The line starts at the piece's origin and is swung 35 degrees about the pivot: by -35
        // for x scale 1, or by +35 when mirrored.
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, -transform.localScale.x * 35);
    }

    /// <summary>
    /// Show a random line of rubies
    /// </summary>
    public override void ShowRubies(int count)
    {
        float minAngle = 10;
        float ballRadius = 4.575f;
        // The start angle lets all rubies step down by 10 degrees. Example: count 3 draws from 20
        // to 80, say 50, which gives 50, 40 and 30 degrees; for count 1 the floor of 5 applies.
        float angle = Mathf.Max(Random.Range((count - 1) * minAngle, 80), 5);

        for (int i = 0; i < count; i++)
        {
            // Each point lies on a circle of radius 4.575 centred at local (4.575, 0), the same
            // radius as GetBaseRadius.
            var xPos = ballRadius - ballRadius * Mathf.Sin(Mathf.Deg2Rad * angle);
            var yPos = ballRadius * Mathf.Cos(Mathf.Deg2Rad * angle);
            SpawnRuby(new Vector3(xPos, yPos, 0));
            angle += -minAngle;
        }
    }

    public override void SetPointIndex(int index, Color textColor)
    {
        RoadIndexText.Index = index;
        // Resetting the world rotation keeps the number upright however the piece is turned.
        RoadIndexText.transform.rotation = Quaternion.identity;
        RoadIndexText.transform.localScale = transform.localScale;
        RoadIndexText.SetColor(textColor.ChangeAlpha(0.3f));
    }

    public override float GetBaseRadius()
    {
        return 4.575f;
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        base.ChangeSortLayer(sortingLayer);
        RoadIndexText.ChangeSortingLayer(sortingLayer);
    }
}
