// Stand-in for the Unity engine: Sprite, Texture, Texture2D, RenderTexture, Material and Graphics (no pixels are kept).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture()
        {
            StandIn.Driver.ResetHooks += () => active = null;
        }

        public RenderTexture(int width, int height, int depth) { }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp) { }

        public void MarkRestoreExpected() { }
    }

    public static class Graphics
    {
        // Leaves the destination as the active render texture, as the engine does.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            RenderTexture.active = dest;
        }
    }
}
