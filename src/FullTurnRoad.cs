/// <summary>
/// A turn round the same pivot as the half turn that ends half a turn on.
/// </summary>
public class FullTurnRoad : RoadTurn
{
    public override RoadTypes GetRoadType()
    {
        return isFlipped ? RoadTypes.LeftFullTurn : RoadTypes.RightFullTurn;
    }
}
