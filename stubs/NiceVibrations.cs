// Stand-in for the MoreMountains Nice Vibrations plugin: only its namespace is used.
namespace MoreMountains.NiceVibrations
{
    public static class NiceVibrationsStandIn { }
}
