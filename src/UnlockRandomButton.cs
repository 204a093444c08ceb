/// <summary>
/// The market's random unlock button; it keeps its afford state like any buy button.
/// </summary>
public class UnlockRandomButton : MarketBuyButton
{
}
