// Stand-in for the engine's GL immediate-mode drawing: every call draws nothing.
namespace UnityEngine
{
    public static class GL
    {
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;
        public const int LINE_STRIP = 2;

        /// <summary>
        /// Unlike Unity, no matrix stack is kept, so PopMatrix restores nothing.
        /// </summary>
        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void LoadIdentity()
        {
        }

        public static void LoadProjectionMatrix(Matrix4x4 mat)
        {
        }

        public static void MultMatrix(Matrix4x4 m)
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Vertex(Vector3 v)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }

        public static void TexCoord2(float x, float y)
        {
        }

        public static void Color(Color c)
        {
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }
}
