/// <summary>
/// Has no named values; a field of this type holds 0 unless it is given a value cast from an int.
/// </summary>
public enum MarketItemState
{
}
