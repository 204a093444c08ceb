using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Angles in degrees, counter-clockwise from the positive x axis.
    /// </summary>
    public static class Helper
    {
        public static float AngleBetweenVector2(Vector2 from, Vector2 to)
        {
            // Measured from 'from' toward 'to'.
            return DirectionToDegree(to - from);
        }

        public static float DirectionToDegree(Vector2 direction)
        {
            // Atan2 gives -180 to 180: (0, -1) gives -90 and (-1, 0) gives 180.
            return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }

        public static Vector2 DegreeToDirection(float degree)
        {
            var radian = degree * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        }
    }
}
