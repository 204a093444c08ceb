/*
 * Handles the straight road piece, which can carry force arrows and a centred row of rubies. Init
 * clears the force and hides the arrows, AddForce shows them, and the arrow sprites follow every
 * sorting layer change.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadStraight : RoadObject
{
    [SerializeField] private GameObject arrows;

    [SerializeField] private List<SpriteRenderer> arrowSprites;

    public bool HasForce { get; set; }
    public float Force { get; set; }

    public override RoadTypes GetRoadType()
    {
        return RoadTypes.Straight;
    }

    public override void Init()
    {
        base.Init();
        HasForce = false;
        arrows.SetActive(false);
    }

    public void AddForce(float force = 0f)
    {
        // RoadFactory calls this with no argument, so its transition straights get a Force of 0
        // with HasForce set.
        Force = force;
        HasForce = true;
        arrows.SetActive(true);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        line.transform.position = transform.position;
        // The integer range excludes 425, so the offset along the piece's up axis runs from 0 to
        // 4.24.
        line.transform.position += line.transform.up.normalized * Random.Range(0, 425) / 100f;
    }

    public override void ShowRubies(int count)
    {
        float rubyStep = 0.65f;
        float paddingFromLeftRight = 0.45f;
        // The row is centred at 0.45 + 1.75 = 2.2 for any count. Example: count 3 gives 0.45 +
        // (350 - 130) / 200 = 1.55, then 2.2 and 2.85.
        float spawnPosition = paddingFromLeftRight + (350 - ((count - 1) * rubyStep * 100)) / 200;
        for (int i = 0; i < count; i++)
        {
            var spawnPoint = spawnPosition + i * rubyStep;
            SpawnRuby(new Vector3(0, spawnPoint, 0));
        }
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        base.ChangeSortLayer(sortingLayer);
        foreach (var spriteRenderer in arrowSprites)
        {
            spriteRenderer.sortingLayerName = sortingLayer;
        }
    }
}
