using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tao.OpenGl;
using Tao.Platform.X11;

namespace Dalsanix
{
    /// <summary>
    /// A ListView that draws its items over an animated OpenGL background. Each frame is
    /// rendered through GLX into the back buffer of the view's window, read back and shown as
    /// the BackgroundImage, because Mono paints the items in a child window that would hide a
    /// frame swapped onto the view itself.
    /// </summary>
    public class MeltatorView : ListView
    {
        public delegate void PostInit();
        public delegate void DrawBackground(long frame);

        /// <summary>Raised once, when the rendering context is made and current.</summary>
        public event PostInit AfterInitRC;
        /// <summary>Raised for every frame, after the clear, with the frame number.</summary>
        public event DrawBackground RenderBackground;

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        private static IntPtr display;
        private IntPtr context;
        private Timer frameTimer = new Timer();
        private long frame;
        private int maxFrameRate;
        private Color highlightColor = SystemColors.Highlight;
        private byte highlightAlpha = 255;

        public MeltatorView()
        {
            frameTimer.Tick += new EventHandler(frameTimer_Tick);
            MaxFrameRate = 50;
        }

        [Category("Appearance")]
        public Color HighlightColor
        {
            get { return highlightColor; }
            set { highlightColor = value; Invalidate(true); }
        }

        /// <summary>Opacity of the highlight: 0 clear, 255 opaque.</summary>
        [Category("Appearance")]
        public byte HighlightAlpha
        {
            get { return highlightAlpha; }
            set { highlightAlpha = value; Invalidate(true); }
        }

        /// <summary>Frames a second, at most.</summary>
        [Category("Behavior")]
        public int MaxFrameRate
        {
            get { return maxFrameRate; }
            set
            {
                // Rounded up, so the interval never allows more frames than asked for.
                frameTimer.Interval = (1000 + value - 1) / value;
                maxFrameRate = value;
            }
        }

        /// <summary>Frames drawn so far.</summary>
        [Browsable(false)]
        public long Frame
        {
            get { return frame; }
        }

        /// <summary>
        /// Loads the image into the named GL_TEXTURE_RECTANGLE_ARB texture, top row first, so
        /// texel coordinates are pixels counted from the image's top left corner.
        /// </summary>
        public static void ImageToTexture(int texture, Image image)
        {
            using (Bitmap bitmap = new Bitmap(image))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, texture);
                Gl.glTexImage2D(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_RGBA, bitmap.Width, bitmap.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                bitmap.UnlockBits(data);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (display == IntPtr.Zero)
                display = XOpenDisplay(IntPtr.Zero);
            bool first = context == IntPtr.Zero;
            if (first)
            {
                IntPtr visual = Glx.glXChooseVisual(display, 0, new int[] { Glx.GLX_RGBA, Glx.GLX_DOUBLEBUFFER, Glx.GLX_DEPTH_SIZE, 16, 0 });
                context = Glx.glXCreateContext(display, visual, IntPtr.Zero, true);
            }
            // A recreated window keeps the context, and with it the display lists and textures.
            MakeCurrent();
            if (first)
            {
                if (AfterInitRC != null)
                    AfterInitRC();
                frameTimer.Start();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Glx.glXMakeCurrent(display, IntPtr.Zero, IntPtr.Zero);
            base.OnHandleDestroyed(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Current before the Resize handlers run, so what they compile lands in this context.
            if (IsHandleCreated && context != IntPtr.Zero)
                MakeCurrent();
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                frameTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Makes this view's context current, its viewport the whole view.</summary>
        private void MakeCurrent()
        {
            Glx.glXMakeCurrent(display, Handle, context);
            Gl.glViewport(0, 0, ClientSize.Width, ClientSize.Height);
        }

        private void frameTimer_Tick(object sender, EventArgs e)
        {
            Size size = ClientSize;
            if (!IsHandleCreated || size.Width <= 0 || size.Height <= 0)
                return;
            MakeCurrent();
            Gl.glClearColor(BackColor.R / 255f, BackColor.G / 255f, BackColor.B / 255f, 1f);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
            if (RenderBackground != null)
                RenderBackground(frame);
            frame++;

            Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppRgb);
            BitmapData data = image.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            Gl.glReadPixels(0, 0, size.Width, size.Height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
            image.UnlockBits(data);
            // The swap lands on the covered window, but it is also when Mesa takes up a new size.
            Glx.glXSwapBuffers(display, Handle);
            // OpenGL's rows run bottom-up.
            image.RotateFlip(RotateFlipType.RotateNoneFlipY);
            Image old = BackgroundImage;
            BackgroundImage = image;
            if (old != null)
                old.Dispose();
            // Restarted, so the next frame waits a whole interval after this one and a frame
            // that takes longer than the interval cannot keep the message loop from input.
            frameTimer.Stop();
            frameTimer.Start();
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            ListViewItem item = e.Item;
            Rectangle icon = item.GetBounds(ItemBoundsPortion.Icon);
            Rectangle label = item.GetBounds(ItemBoundsPortion.Label);
            bool highlighted = item.Selected && (Focused || !HideSelection);

            // The image list and the label's alignment follow the View, as in a standard list.
            ImageList images = View == View.LargeIcon || View == View.Tile ? LargeImageList : SmallImageList;
            if (images != null && item.ImageIndex >= 0 && item.ImageIndex < images.Images.Count)
                images.Draw(e.Graphics, icon.X + (icon.Width - images.ImageSize.Width) / 2, icon.Y, item.ImageIndex);
            if (highlighted)
                using (Brush brush = new SolidBrush(Color.FromArgb(HighlightAlpha, HighlightColor)))
                    e.Graphics.FillRectangle(brush, label);

            using (StringFormat format = new StringFormat())
            using (Brush text = new SolidBrush(highlighted ? SystemColors.HighlightText : ForeColor))
            {
                format.Alignment = View == View.LargeIcon ? StringAlignment.Center : StringAlignment.Near;
                format.Trimming = StringTrimming.EllipsisCharacter;
                e.Graphics.DrawString(item.Text, Font, text, label, format);
            }
        }
    }
}
