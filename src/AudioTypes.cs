/// <summary>
/// SoundManager's clips and groups lists follow this order.
/// </summary>
public enum AudioTypes
{
    RopeFling,
    Explosion,
    LevelUp,
    UnlockCar,
    Error,
    Popup,
    SlideOpen,
    MenuScroll,
    RubyBonus,
    RubyCollect
}
