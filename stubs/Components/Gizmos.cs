// Stand-in for the Unity engine: Gizmos (editor drawing; only the colour is kept).
namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos()
        {
            StandIn.Driver.ResetHooks += () => color = Color.white;
        }

        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
