/*
 * Draws a 3D view of the textures, reflectors and isopach polygons that Texture builds into OpenGL
 * display lists, and lets the mouse pan (right drag), rotate (Shift+left drag, as a virtual
 * trackball) and zoom (wheel). OpenGLInitialized creates the Texture and the axes list, so
 * loadTextures and drawing depend on it having run first. Mouse handlers change
 * translateX/translateY, scale and matrix_rot, then re-sort the textures by depth. Each frame
 * paints the textures in that order with blending on, and draws each texture's isopach and
 * reflector lists over it. A user close only unchecks parent.frmSet.chkShowFence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SharpGL;

namespace DRAROVIO
{
    internal class frmFence : Form
    {
        private frmMain parent;
        private int mouse_x;
        private int mouse_y;
        /// <summary>
        /// Unit trackball vector for the last accepted mouse position; rotation drags are measured
        /// from it.
        /// </summary>
        private double[] rotVector;
        /// <summary>
        /// Accumulated view rotation, 16 values in the order OpenGL's MultMatrix reads them
        /// (column-major). Only the upper 3x3 ever differs from identity.
        /// </summary>
        private double[] matrix_rot;
        private double translateX;
        private double translateY;
        /// <summary>
        /// Uniform zoom factor. axes() divides its sizes by it, so the axes keep the same on-screen
        /// size at any zoom.
        /// </summary>
        private double scale;
        private bool translating;
        private bool rotating;
        private Texture texture;
        private Color background;

        private IContainer components;
        private OpenGLControl openGLControl;

        /// <summary>
        /// uint.MaxValue marks a display list that has not been generated yet.
        /// </summary>
        private uint list_axes = uint.MaxValue;
        public List<call_lists> list_reflectors = new List<call_lists>();
        public List<call_lists> list_isopach_polygon = new List<call_lists>();
        private uint list_axes_scale = uint.MaxValue;
        /// <summary>
        /// First of a run of consecutive display lists, one per texture: texture k is drawn by
        /// list_texture_start + k.
        /// </summary>
        private uint list_texture_start = uint.MaxValue;

        public frmFence(frmMain parentForm)
        {
            InitializeComponent();

            parent = parentForm;
            this.Text = Defines.msg["IDS_UI_FENCEDIAGRAM"];
            openGLControl.MouseWheel += new MouseEventHandler(openGLControl_MouseWheel);
        }

        /// <summary>
        /// Resets the view to identity rotation, no pan and scale 1 before init applies its
        /// starting rotation.
        /// </summary>
        private void openGLControl_OpenGLInitialized(object sender, EventArgs e)
        {
            rotVector = new double[3];
            matrix_rot = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            translateX = 0;
            translateY = 0;
            scale = 1;
            background = Color.FromArgb(255, 191, 242, 255);
            init();
        }

        /// <summary>
        /// Modelview is rebuilt each frame as translate, then scale, then rotation, so panning
        /// works in screen units whatever the zoom or rotation.
        /// </summary>
        private void openGLControl_OpenGLDraw(object sender, RenderEventArgs args)
        {
            OpenGL gl = openGLControl.OpenGL;

            gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            gl.Enable(OpenGL.GL_DEPTH_TEST);
            gl.DepthFunc(OpenGL.GL_LEQUAL);

            gl.MatrixMode(OpenGL.GL_MODELVIEW);
            gl.LoadIdentity();
            gl.Translate(translateX, translateY, 0.0);
            gl.Scale(scale, scale, scale);
            gl.MultMatrix(matrix_rot);

            // The RGB axes are only shown while a rotation drag is in progress.
            if (rotating)
                gl.CallList(list_axes);

            gl.CallList(list_axes_scale);

            texture.renderText(gl);

            gl.Enable(OpenGL.GL_BLEND);
            gl.BlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);

            // sort_order holds texture indices in descending depth after sortFaces, so the blended
            // textures are painted starting with the one of greatest depth.
            for (int i = 0; i < texture.nTextures(); i++)
            {
                gl.Enable(OpenGL.GL_TEXTURE_2D);
                gl.CallList(texture.sort_order[i] + list_texture_start);
                gl.Disable(OpenGL.GL_TEXTURE_2D);

                // GL_ALWAYS lets the isopach and reflector lists tagged with this texture's file
                // number show on top of it even where they sit at or behind its surface; GL_LESS
                // is restored before the next texture.
                gl.DepthFunc(OpenGL.GL_ALWAYS);
                for (int p = 0; p < list_isopach_polygon.Count; p++)
                {
                    if (list_isopach_polygon[p].file_number == texture.sort_order[i])
                    {
                        // An isopach entry covers num_lists consecutive display lists starting at
                        // list_number.
                        for (uint j = 0; j < list_isopach_polygon[p].num_lists; j++)
                            gl.CallList(list_isopach_polygon[p].list_number + j);
                    }
                } // for p

                for (int r = 0; r < list_reflectors.Count; r++)
                {
                    if (list_reflectors[r].file_number == texture.sort_order[i])
                        gl.CallList(list_reflectors[r].list_number);
                } // for r
                gl.DepthFunc(OpenGL.GL_LESS);
            } // for i

            gl.Flush();
        }

        private void openGLControl_Resized(object sender, EventArgs e)
        {
            OpenGL gl = openGLControl.OpenGL;

            gl.MatrixMode(OpenGL.GL_PROJECTION);
            gl.LoadIdentity();
            // Keeps x in -1..1 and scales the y range by height/width, e.g. 400x200 pixels gives y
            // in -0.5..0.5, so both axes use the same units per pixel.
            double aspect = (double)openGLControl.Height / (double)openGLControl.Width;
            gl.Ortho(-1.0, 1.0, -aspect, aspect, -100.0, 100.0);
            gl.MatrixMode(OpenGL.GL_MODELVIEW);
        }

        private void frmFence_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes for other reasons, such as the application ending, go ahead normally.
            if (e.CloseReason != CloseReason.UserClosing)
                return;

            // Hide rather than close
            e.Cancel = true;
            parent.frmSet.chkShowFence.Checked = false;
        }

        public void SetBackgroundColour(Color col)
        {
            OpenGL gl = openGLControl.OpenGL;
            background = col;
            // Takes effect at the next Clear, i.e. the next frame.
            gl.ClearColor(background.R / 255.0f, background.G / 255.0f, background.B / 255.0f, background.A / 255.0f);
        }

        /// <summary>
        /// Copies the current framebuffer into a bitmap. BGR matches the byte order GDI+ uses for
        /// Format24bppRgb, and the default 4-byte pack alignment of ReadPixels matches the bitmap's
        /// 4-byte-aligned row stride.
        /// </summary>
        public Bitmap Screenshot()
        {
            OpenGL gl = openGLControl.OpenGL;

            Bitmap bmp = new Bitmap(openGLControl.Width, openGLControl.Height);
            BitmapData data = bmp.LockBits(openGLControl.ClientRectangle, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // 32992 = GL_BGR
            gl.ReadPixels(0, 0, openGLControl.Width, openGLControl.Height, 32992u, OpenGL.GL_UNSIGNED_BYTE, data.Scan0);
            bmp.UnlockBits(data);
            // OpenGL returns rows bottom-up; a 180° rotation plus a horizontal flip is a vertical
            // flip.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            return bmp;
        }

        private void init()
        {
            OpenGL gl = openGLControl.OpenGL;

            gl.ClearColor(background.R / 255.0f, background.G / 255.0f, background.B / 255.0f, background.A / 255.0f);
            gl.ShadeModel(OpenGL.GL_SMOOTH);
            gl.Enable(OpenGL.GL_LIGHTING);
            gl.Enable(OpenGL.GL_LIGHT0);
            gl.Enable(OpenGL.GL_DEPTH_TEST);
            gl.Enable(OpenGL.GL_COLOR_MATERIAL);

            float[] light = new float[4];
            // A w of 0 makes LIGHT0 a directional light coming from (2, 2, 2).
            light[0] = 2.0f;
            light[1] = 2.0f;
            light[2] = 2.0f;
            light[3] = 0.0f;
            gl.Light(OpenGL.GL_LIGHT0, OpenGL.GL_POSITION, light);
            light[0] = 1.0f;
            light[1] = 1.0f;
            light[2] = 1.0f;
            light[3] = 0.0f;
            gl.Light(OpenGL.GL_LIGHT0, OpenGL.GL_AMBIENT, light);

            translating = false;
            rotating = false;

            // Starting view: 45° about -Z, then 30° about X, each added in front of the previous
            // rotation.
            matrix_rotate(0.0, 0.0, -1.0, Math.PI / 4.0);
            matrix_rotate(1.0, 0.0, 0.0, Math.PI / 6.0);

            // Created here rather than in the constructor, so it needs a GL context.
            texture = new Texture();

            axes();
        }

        public void loadTextures(frmMain main_form, List<string> selected, List<int> selected_reflectors)
        {
            OpenGL gl = openGLControl.OpenGL;
            // The list ids are passed by ref so Texture can fill in where it put the texture,
            // reflector, scale-axis and isopach lists.
            texture.set_path(main_form, selected, gl, ref list_texture_start, selected_reflectors, ref list_reflectors, ref list_axes_scale, ref list_isopach_polygon);
        }

        /// <summary>
        /// Builds the axes display list: each axis is a shaft cylinder of length 0.2/scale and a
        /// cone head 15% as long. Quadric cylinders run along +Z, so X is turned +90° about Y and Y
        /// -90° about X.
        /// </summary>
        private void axes()
        {
            float length = (float)(0.2 / scale);
            float head_length = 0.15f * length;
            float radius = (float)(0.005 / scale);
            float head_radius = 2.0f * radius;

            OpenGL gl = openGLControl.OpenGL;
            IntPtr quadric = gl.NewQuadric();

            // Frees the previous list so rebuilding on every wheel step does not keep allocating
            // lists.
            if (list_axes != uint.MaxValue)
                gl.DeleteLists(list_axes, 1);

            list_axes = gl.GenLists(1);
            gl.NewList(list_axes, OpenGL.GL_COMPILE);

            // X axis
            gl.Color(1.0, 0.0, 0.0);
            gl.PushMatrix();
            gl.Rotate(90.0f, 0.0f, 1.0f, 0.0f);
            gl.Cylinder(quadric, radius, radius, length, 32, 32);
            gl.Translate(0.0f, 0.0f, length);
            gl.Cylinder(quadric, head_radius, 0.0, head_length, 32, 32);
            gl.PopMatrix();

            // Y axis
            gl.Color(0.0, 1.0, 0.0);
            gl.PushMatrix();
            gl.Rotate(-90.0f, 1.0f, 0.0f, 0.0f);
            gl.Cylinder(quadric, radius, radius, length, 32, 32);
            gl.Translate(0.0f, 0.0f, length);
            gl.Cylinder(quadric, head_radius, 0.0, head_length, 32, 32);
            gl.PopMatrix();

            // Z axis
            gl.Color(0.0, 0.0, 1.0);
            gl.PushMatrix();
            gl.Cylinder(quadric, radius, radius, length, 32, 32);
            gl.Translate(0.0f, 0.0f, length);
            gl.Cylinder(quadric, head_radius, 0.0, head_length, 32, 32);
            gl.PopMatrix();

            gl.EndList();
            gl.DeleteQuadric(quadric);
        }

        private void openGLControl_MouseUp(object sender, MouseEventArgs e)
        {
            translating = false;
            rotating = false;
        }

        /// <summary>
        /// Each wheel event scales by 0.9 (down) or 1.1 (up or zero delta); the factors do not
        /// cancel, 0.9 × 1.1 = 0.99.
        /// </summary>
        private void openGLControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta < 0)
            {
                scale *= 0.9;
                axes();
                return;
            }
            scale *= 1.1;
            axes();
        }

        /// <summary>
        /// Right button starts panning; Shift+left starts a trackball rotation. Any other press
        /// only records the position.
        /// </summary>
        private void openGLControl_MouseDown(object sender, MouseEventArgs e)
        {
            mouse_x = e.X;
            mouse_y = e.Y;

            if (e.Button == MouseButtons.Right)
                translating = true;

            OpenGL gl = openGLControl.OpenGL;

            if (e.Button == MouseButtons.Left && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                int[] viewport = new int[4];
                gl.GetInteger(OpenGL.GL_VIEWPORT, viewport);

                // The trackball sphere's radius is half the smaller viewport side, e.g. 150 for a
                // 400x300 viewport.
                double radius = viewport[2] / 2.0;
                double half_height = viewport[3] / 2.0;
                if (half_height < radius)
                    radius = half_height;

                // Position relative to the viewport centre with y pointing up.
                int x = e.X - viewport[2] / 2;
                int y = viewport[3] / 2 - e.Y;
                int dist2 = x * x + y * y;
                double radius2 = radius * radius;
                double len;

                // Outside the sphere the point is taken on its rim (z = 0); inside it is lifted
                // onto the sphere, so a click at the centre gives (0, 0, 1) after normalising.
                if (dist2 > radius2)
                {
                    rotVector[0] = x;
                    rotVector[1] = y;
                    rotVector[2] = 0.0;
                    len = Math.Sqrt((double)dist2);
                }
                else
                {
                    rotVector[0] = x;
                    rotVector[1] = y;
                    rotVector[2] = Math.Sqrt(radius2 - dist2);
                    len = Math.Sqrt(dist2 + rotVector[2] * rotVector[2]);
                }
                rotVector[0] /= len;
                rotVector[1] /= len;
                rotVector[2] /= len;

                rotating = true;
            }
        }

        private void openGLControl_MouseMove(object sender, MouseEventArgs e)
        {
            // dy is inverted so dragging upwards is positive, matching OpenGL's y axis.
            int dx = e.X - mouse_x;
            int dy = mouse_y - e.Y;

            // No movement returns before any work, including the depth re-sort.
            if (dx == 0 && dy == 0)
                return;

            OpenGL gl = openGLControl.OpenGL;
            int[] viewport = new int[4];
            gl.GetInteger(OpenGL.GL_VIEWPORT, viewport);
            double aspect = (double)viewport[3] / (double)viewport[2];

            if (translating)
            {
                // The viewport width spans 2 units and the height 2*aspect units: in a 400x200
                // viewport, a 100-pixel move in either direction pans by 0.5.
                double tx = 2.0 * dx / viewport[2];
                double ty = 2.0 * aspect * dy / viewport[3];
                translateX += tx;
                translateY += ty;
            }

            if (rotating)
            {
                // Same sphere projection as in MouseDown, for the current position.
                double radius = viewport[2] / 2.0;
                double half_height = viewport[3] / 2.0;
                if (half_height < radius)
                    radius = half_height;

                int x = e.X - viewport[2] / 2;
                int y = viewport[3] / 2 - e.Y;
                int dist2 = x * x + y * y;
                double radius2 = radius * radius;
                double[] newVector = new double[3];
                double len;

                if (dist2 > radius2)
                {
                    newVector[0] = x;
                    newVector[1] = y;
                    newVector[2] = 0.0;
                    len = Math.Sqrt((double)dist2);
                }
                else
                {
                    newVector[0] = x;
                    newVector[1] = y;
                    newVector[2] = Math.Sqrt(radius2 - dist2);
                    len = Math.Sqrt(dist2 + newVector[2] * newVector[2]);
                }
                newVector[0] /= len;
                newVector[1] /= len;
                newVector[2] /= len;

                double diff = (newVector[0] - rotVector[0]) * (newVector[0] - rotVector[0])
                            + (newVector[1] - rotVector[1]) * (newVector[1] - rotVector[1])
                            + (newVector[2] - rotVector[2]) * (newVector[2] - rotVector[2]);

                // Very small moves are skipped without updating rotVector, so they add up until
                // the squared distance passes 1e-05. This also keeps the cross product from being
                // near zero length before it is divided by its length.
                if (diff > 1e-05)
                {
                    // Rotation axis is the cross product of the two vectors
                    double[] axis = new double[3];
                    axis[0] = rotVector[1] * newVector[2] - rotVector[2] * newVector[1];
                    axis[1] = rotVector[2] * newVector[0] - rotVector[0] * newVector[2];
                    axis[2] = rotVector[0] * newVector[1] - rotVector[1] * newVector[0];
                    len = Math.Sqrt(axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2]);
                    axis[0] /= len;
                    axis[1] /= len;
                    axis[2] /= len;

                    double angle = newVector[0] * rotVector[0] + newVector[1] * rotVector[1] + newVector[2] * rotVector[2];
                    // Rounding can push the dot product of two unit vectors a little above 1,
                    // where Acos would return NaN.
                    if (angle > 1.0)
                        angle = 1.0;
                    angle = Math.Acos(angle);

                    // matrix_rotate's array, read column-major, rotates by -angle about the given
                    // axis; negating the axis makes the net turn +angle about the drag axis.
                    matrix_rotate(-axis[0], -axis[1], -axis[2], angle);

                    rotVector[0] = newVector[0];
                    rotVector[1] = newVector[1];
                    rotVector[2] = newVector[2];
                }
            }

            mouse_x = e.X;
            mouse_y = e.Y;

            sortFaces(gl);
        }

        /// <summary>
        /// Expects a unit-length axis. The new rotation is multiplied in front of matrix_rot, so
        /// each drag turns the scene about axes fixed to the view rather than to the already
        /// rotated model.
        /// </summary>
        private void matrix_rotate(double X, double Y, double Z, double angle)
        {
            double[] rot = new double[16];
            double[] result = new double[16];
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double one_minus_cos = 1.0 - cos;

            rot[0] = cos + X * X * one_minus_cos;
            rot[1] = X * Y * one_minus_cos - Z * sin;
            rot[2] = X * Z * one_minus_cos + Y * sin;
            rot[3] = 0.0;
            rot[4] = Y * X * one_minus_cos + Z * sin;
            rot[5] = cos + Y * Y * one_minus_cos;
            rot[6] = Y * Z * one_minus_cos - X * sin;
            rot[7] = 0.0;
            rot[8] = Z * X * one_minus_cos - Y * sin;
            rot[9] = Z * Y * one_minus_cos + X * sin;
            rot[10] = cos + Z * Z * one_minus_cos;
            rot[11] = 0.0;
            rot[12] = 0.0;
            rot[13] = 0.0;
            rot[14] = 0.0;
            rot[15] = 1.0;

            result[0] = matrix_rot[0] * rot[0] + matrix_rot[1] * rot[4] + matrix_rot[2] * rot[8];
            result[1] = matrix_rot[0] * rot[1] + matrix_rot[1] * rot[5] + matrix_rot[2] * rot[9];
            result[2] = matrix_rot[0] * rot[2] + matrix_rot[1] * rot[6] + matrix_rot[2] * rot[10];
            result[3] = 0.0;
            result[4] = matrix_rot[4] * rot[0] + matrix_rot[5] * rot[4] + matrix_rot[6] * rot[8];
            result[5] = matrix_rot[4] * rot[1] + matrix_rot[5] * rot[5] + matrix_rot[6] * rot[9];
            result[6] = matrix_rot[4] * rot[2] + matrix_rot[5] * rot[6] + matrix_rot[6] * rot[10];
            result[7] = 0.0;
            result[8] = matrix_rot[8] * rot[0] + matrix_rot[9] * rot[4] + matrix_rot[10] * rot[8];
            result[9] = matrix_rot[8] * rot[1] + matrix_rot[9] * rot[5] + matrix_rot[10] * rot[9];
            result[10] = matrix_rot[8] * rot[2] + matrix_rot[9] * rot[6] + matrix_rot[10] * rot[10];
            result[11] = 0.0;
            result[12] = 0.0;
            result[13] = 0.0;
            result[14] = 0.0;
            result[15] = 1.0;

            Array.Copy(result, matrix_rot, 16);
        }

        /// <summary>
        /// Orders textures by the depth of their centres. The matrices read back are those left by
        /// the last draw, so they do not yet include the change from the current mouse move.
        /// </summary>
        private void sortFaces(OpenGL gl)
        {
            double[] modelview = new double[16];
            gl.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, modelview);
            double[] projection = new double[16];
            gl.GetDouble(OpenGL.GL_PROJECTION_MATRIX, projection);

            // Only the z column of the combined matrix is needed for depth
            double[] combined = new double[16];
            // combined[2 + 4j] is the coefficient of component j in the clip-space z row of
            // projection × modelview.
            combined[2] = modelview[0] * projection[2] + modelview[1] * projection[6] + modelview[2] * projection[10] + modelview[3] * projection[14];
            combined[6] = modelview[4] * projection[2] + modelview[5] * projection[6] + modelview[6] * projection[10] + modelview[7] * projection[14];
            combined[10] = modelview[8] * projection[2] + modelview[9] * projection[6] + modelview[10] * projection[10] + modelview[11] * projection[14];
            combined[14] = modelview[12] * projection[2] + modelview[13] * projection[6] + modelview[14] * projection[10] + modelview[15] * projection[14];

            int count = texture.sort_order.Length;
            double[] depth = new double[count];

            for (int i = 0; i < count; i++)
            {
                double x = texture.centres[i].x;
                double y = texture.centres[i].y;
                double z = texture.centres[i].z;
                // With w = 1 the translation term is added in full. The orthographic projection
                // keeps clip w at 1, so this is already the depth value.
                double zd = x * combined[2] + y * combined[6] + z * combined[10] + combined[14];
                depth[i] = zd;
                // sort_order is reset to 0..count-1 so Array.Sort carries it along with the depths
                // as keys.
                texture.sort_order[i] = (uint)i;
            } // for i

            Array.Sort<double, uint>(depth, texture.sort_order);
            // Ascending sort then reverse leaves the greatest depth first, the order OpenGLDraw
            // paints in.
            Array.Reverse(texture.sort_order);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.openGLControl = new OpenGLControl();
            ((ISupportInitialize)(this.openGLControl)).BeginInit();
            this.SuspendLayout();
            // 
            // openGLControl
            // 
            this.openGLControl.AutoSize = true;
            this.openGLControl.Dock = DockStyle.Fill;
            this.openGLControl.DrawFPS = false;
            this.openGLControl.Location = new Point(0, 0);
            this.openGLControl.Name = "openGLControl";
            this.openGLControl.OpenGLVersion = SharpGL.Version.OpenGLVersion.OpenGL2_1;
            this.openGLControl.RenderContextType = RenderContextType.NativeWindow;
            this.openGLControl.RenderTrigger = RenderTrigger.TimerBased;
            this.openGLControl.Size = new Size(496, 437);
            this.openGLControl.TabIndex = 0;
            this.openGLControl.OpenGLInitialized += new EventHandler(this.openGLControl_OpenGLInitialized);
            this.openGLControl.OpenGLDraw += new RenderEventHandler(this.openGLControl_OpenGLDraw);
            this.openGLControl.Resized += new EventHandler(this.openGLControl_Resized);
            this.openGLControl.MouseDown += new MouseEventHandler(this.openGLControl_MouseDown);
            this.openGLControl.MouseMove += new MouseEventHandler(this.openGLControl_MouseMove);
            this.openGLControl.MouseUp += new MouseEventHandler(this.openGLControl_MouseUp);
            // 
            // frmFence
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(496, 437);
            this.Controls.Add(this.openGLControl);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "frmFence";
            this.Text = "Fence Diagram";
            this.FormClosing += new FormClosingEventHandler(this.frmFence_FormClosing);
            ((ISupportInitialize)(this.openGLControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Ties display lists to a texture through file_number, which OpenGLDraw compares with
        /// sort_order entries. Reflector entries are drawn from list_number only.
        /// </summary>
        public struct call_lists
        {
            public uint list_number;
            public int num_lists;
            public int file_number;
        }
    }
}
