using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo
{
    public static class Extensions
    {
        public static Vector2 xy(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static Vector3 xy0(this Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static Color ChangeAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// Signed angle in degrees from this direction to the other, counter-clockwise positive.
        /// </summary>
        public static float AngleTo(this Vector2 from, Vector2 to)
        {
            var cross = from.x * to.y - from.y * to.x;
            var dot = from.x * to.x + from.y * to.y;
            return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// The point of the line through the ray closest to this point.
        /// </summary>
        public static Vector3 NearestPointOnLine(this Vector3 point, Ray line)
        {
            return line.origin + line.direction * Vector3.Dot(point - line.origin, line.direction);
        }

        public static bool Between(this float value, float min, float max, bool inclusive)
        {
            return inclusive ? value >= min && value <= max : value > min && value < max;
        }

        /// <summary>
        /// A random element, or the default value when there is none.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> source)
        {
            var list = source.ToList();
            if (list.Count == 0)
            {
                return default(T);
            }
            return list[Random.Range(0, list.Count)];
        }
    }
}
