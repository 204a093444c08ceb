// Stand-in for the device's haptic engine behind GarnoNo.Haptic.iOSHapticFeedback: prints the feedback type.
public static class NativeHaptics
{
    public static void Trigger(string feedbackType)
    {
        StandIn.Driver.Output("Haptic: " + feedbackType);
    }
}
