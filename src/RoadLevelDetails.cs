using System;
using UnityEngine;

/// <summary>
/// One level of the road: its colours, and the point count after which the road moves on to it.
/// </summary>
[Serializable]
public class RoadLevelDetails
{
    public Color BackgroundColor;
    public Color TextColor;
    public int PointToChange;
}
