// Stand-in for SharpGL's OpenGL class: a renderer, so its calls draw nothing. Display list and
// texture names are handed out from a counter, matrices read as identity and GL_VIEWPORT gives
// the size of the control that owns the context.
using System;
using System.Windows.Forms;

namespace SharpGL
{
    public class OpenGL
    {
        public const uint GL_ALWAYS = 0x0207;
        public const uint GL_AMBIENT = 0x1200;
        public const uint GL_BGRA_EXT = 0x80E1;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_COLOR_MATERIAL = 0x0B57;
        public const uint GL_COMPILE = 0x1300;
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_LEQUAL = 0x0203;
        public const uint GL_LESS = 0x0201;
        public const uint GL_LIGHT0 = 0x4000;
        public const uint GL_LIGHTING = 0x0B50;
        public const uint GL_LINEAR = 0x2601;
        public const uint GL_LINEAR_MIPMAP_NEAREST = 0x2701;
        public const uint GL_LINES = 0x0001;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_MODELVIEW_MATRIX = 0x0BA6;
        public const uint GL_NEAREST_MIPMAP_LINEAR = 0x2702;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_POSITION = 0x1203;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_PROJECTION_MATRIX = 0x0BA7;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_REPEAT = 0x2901;
        public const uint GL_REPLACE = 0x1E01;
        public const uint GL_RGBA = 0x1908;
        public const uint GL_SMOOTH = 0x1D01;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_TEXTURE_ENV = 0x2300;
        public const uint GL_TEXTURE_ENV_MODE = 0x2200;
        public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_TEXTURE_WRAP_S = 0x2802;
        public const uint GL_TEXTURE_WRAP_T = 0x2803;
        public const uint GL_TRIANGLE_STRIP = 0x0005;
        public const uint GL_UNSIGNED_BYTE = 0x1401;
        public const uint GL_VIEWPORT = 0x0BA2;

        private readonly Control owner;
        private uint nextName = 1;

        internal OpenGL(Control owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// One counter hands out display list and texture names, unlike OpenGL, where the two name
        /// spaces are separate. A range of 0 returns the next name here, where glGenLists returns
        /// 0.
        /// </summary>
        public uint GenLists(int range)
        {
            uint first = nextName;
            nextName += (uint)range;
            return first;
        }

        public void GenTextures(int n, uint[] textures)
        {
            for (int i = 0; i < n; i++)
                textures[i] = nextName++;
        }

        /// <summary>
        /// Only GL_VIEWPORT is answered, with the owner's current client size, because no viewport
        /// is ever set. Any other query leaves the array as it was.
        /// </summary>
        public void GetInteger(uint pname, int[] parameters)
        {
            if (pname == GL_VIEWPORT)
            {
                parameters[0] = 0;
                parameters[1] = 0;
                parameters[2] = owner.ClientSize.Width;
                parameters[3] = owner.ClientSize.Height;
            }
        }

        /// <summary>
        /// Ignores pname and every Translate, Rotate or MultMatrix call: each query gives the
        /// identity matrix, with ones at 0, 5, 10 and 15.
        /// </summary>
        public void GetDouble(uint pname, double[] parameters)
        {
            for (int i = 0; i < 16 && i < parameters.Length; i++)
                parameters[i] = (i % 5 == 0) ? 1.0 : 0.0;
        }

        public IntPtr NewQuadric() { return IntPtr.Zero; }
        public void DeleteQuadric(IntPtr quadric) { }
        public void Cylinder(IntPtr qobj, double baseRadius, double topRadius, double height, int slices, int stacks) { }
        public void Begin(uint mode) { }
        public void End() { }
        public void BindTexture(uint target, uint texture) { }
        public void BlendFunc(uint sfactor, uint dfactor) { }
        public void Build2DMipmaps(uint target, uint internalFormat, int width, int height, uint format, uint type, IntPtr data) { }
        public void CallList(uint list) { }
        public void Clear(uint mask) { }
        public void ClearColor(float red, float green, float blue, float alpha) { }
        public void Color(double red, double green, double blue) { }
        public void DeleteLists(uint list, int range) { }
        public void DeleteTextures(int n, uint[] textures) { }
        public void DepthFunc(uint func) { }
        public void Disable(uint cap) { }
        public void Enable(uint cap) { }
        public void DrawText3D(string faceName, float fontSize, float deviation, float extrusion, string text) { }
        public void EndList() { }
        public void Flush() { }
        public void Light(uint light, uint pname, float[] parameters) { }
        public void LineWidth(float width) { }
        public void LoadIdentity() { }
        public void MatrixMode(uint mode) { }
        public void MultMatrix(double[] m) { }
        public void NewList(uint list, uint mode) { }
        public void Ortho(double left, double right, double bottom, double top, double zNear, double zFar) { }
        public void PopMatrix() { }
        public void PushMatrix() { }
        /// <summary>
        /// Leaves the pixel buffer unchanged, where OpenGL fills it.
        /// </summary>
        public void ReadPixels(int x, int y, int width, int height, uint format, uint type, IntPtr pixels) { }
        public void Rotate(double angle, double x, double y, double z) { }
        public void Rotate(float anglex, float angley, float anglez) { }
        public void Scale(double x, double y, double z) { }
        public void ShadeModel(uint mode) { }
        public void TexCoord(double s, double t) { }
        public void TexEnv(uint target, uint pname, float param) { }
        public void TexParameter(uint target, uint pname, float param) { }
        public void Translate(double x, double y, double z) { }
        public void Vertex(double x, double y, double z) { }
    }
}
