// Stand-in for the Unity engine: Camera (state only; nothing is drawn).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Color m_BackgroundColor;
        [SerializeField] private float m_Depth;
        [SerializeField] private RenderTexture m_TargetTexture;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>
        /// Render draws nothing in this stub, while Unity's Camera.Render draws the camera's view
        /// into its target texture.
        /// </summary>
        public void Render() { }
    }
}
