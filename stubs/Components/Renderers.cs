// Stand-in for the Unity engine: Renderer, SpriteRenderer, TrailRenderer and ParticleSystemRenderer (state only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layer ids in the order their names were first used; 0 is "Default".
        private static readonly List<string> s_SortingLayers = new List<string> { "Default" };

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>
        /// Here any name gets the next index the first time its ID is read; Unity's IDs come from
        /// the sorting layers defined in the project.
        /// </summary>
        public int sortingLayerID
        {
            get
            {
                int id = s_SortingLayers.IndexOf(m_SortingLayerName);
                if (id < 0)
                {
                    id = s_SortingLayers.Count;
                    s_SortingLayers.Add(m_SortingLayerName);
                }
                return id;
            }
            set => m_SortingLayerName = value > 0 && value < s_SortingLayers.Count ? s_SortingLayers[value] : "Default";
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        [SerializeField] private bool m_Emitting = true;

        public float time { get => m_Time; set => m_Time = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public bool emitting { get => m_Emitting; set => m_Emitting = value; }

        /// <summary>
        /// Does nothing here, since no trail points are stored; Unity's Clear removes all points
        /// drawn so far.
        /// </summary>
        public void Clear() { }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
