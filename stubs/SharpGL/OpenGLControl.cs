// Stand-in for SharpGL.WinForms' OpenGLControl: a plain UserControl holding an OpenGL that draws
// nothing. It raises OpenGLInitialized once (at EndInit), Resized when its size changes and
// OpenGLDraw when it paints.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SharpGL
{
    public enum RenderContextType { DIBSection, NativeWindow, HiddenWindow, FBO }

    public enum RenderTrigger { TimerBased, Manual }

    public class RenderEventArgs : EventArgs
    {
        public RenderEventArgs(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; private set; }
    }

    public delegate void RenderEventHandler(object sender, RenderEventArgs args);

    public class OpenGLControl : UserControl, ISupportInitialize
    {
        private readonly OpenGL gl;
        private bool initialized;

        public OpenGLControl()
        {
            gl = new OpenGL(this);
        }

        public OpenGL OpenGL { get { return gl; } }
        public bool DrawFPS { get; set; }
        public Version.OpenGLVersion OpenGLVersion { get; set; }
        public RenderContextType RenderContextType { get; set; }
        /// <summary>
        /// Stored and ignored: no timer redraws the control as SharpGL's TimerBased mode does, so
        /// OpenGLDraw is raised only when the control paints.
        /// </summary>
        public RenderTrigger RenderTrigger { get; set; }

        public event EventHandler OpenGLInitialized;
        public event RenderEventHandler OpenGLDraw;
        public event EventHandler Resized;

        public void BeginInit() { }

        public void EndInit()
        {
            if (initialized)
                return;
            initialized = true;
            OpenGLInitialized?.Invoke(this, EventArgs.Empty);
            Resized?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (initialized)
                Resized?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            OpenGLDraw?.Invoke(this, new RenderEventArgs(e.Graphics));
        }
    }
}

namespace SharpGL.Version
{
    public enum OpenGLVersion { OpenGL2_1, OpenGL3_0, OpenGL3_1, OpenGL3_2, OpenGL3_3, OpenGL4_0 }
}
