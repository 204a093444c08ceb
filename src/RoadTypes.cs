/// <summary>
/// Road piece shapes: straight, or a half, full or back turn to either side.
/// </summary>
public enum RoadTypes
{
    Straight,
    LeftHalfTurn,
    RightHalfTurn,
    LeftFullTurn,
    RightFullTurn,
    LeftBackTurn,
    RightBackTurn
}
