/*
 * Starts the demo program inside the test process and checks what it shows: on screen, in the
 * view's BackgroundImage and in OpenGL textures. The fixture setup writes a five-day forecast file
 * and launches the Python weather service on a free port. It then points http_proxy at that
 * service, shows the form with stderr captured, and pumps messages until the view has drawn three
 * frames. Every test drives the single shared form through Pump and Frames, and each test that
 * changes a setting restores it in a finally block. Frames also leaves the view's GL context
 * current, which the direct Gl queries rely on.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Tao.OpenGl;

namespace Dalsanix.Tests
{
    /// <summary>
    /// Runs the demo's jobs through SLVBForm as Main creates it, under X with Mesa's OpenGL,
    /// started from src/bin/Debug with the weather stand-in as its proxy.
    /// </summary>
    [TestFixture]
    public class SLVBFormTests
    {
        /// <summary>
        /// Three directories above the test binaries' base directory; the stubs/ and src/bin/Debug
        /// paths are resolved from here.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        // The forecast that this fixture's stand-in serves, other values than its default file,
        // and a fifth day whose icon it lacks.
        private static readonly string[] Icons = { "rain", "snow", "sunny", "cloudy" };

        /// <summary>
        /// The Python weather service process; teardown kills it if it is still running.
        /// </summary>
        private Process weather;
        private string forecast;
        private SLVBForm form;
        private MeltatorView dalsanixLVB;
        /// <summary>
        /// Captured in setup because NextFps later overwrites the title, and stderr is only
        /// redirected while Show runs.
        /// </summary>
        private string startTitle;
        private string startErrors;

        [TestFixtureSetUp]
        public void StartProgram()
        {
            // Temporary forecast file passed to the service and deleted in teardown.
            forecast = Path.GetTempFileName();
            string rows = "query,city,day_of_week,low,high,icon,condition\n";
            // Day 0 becomes milwaukee,"Milwaukee,
            // WI",Day0,10,60,/ig/images/weather/rain.png,Cond0; the city is quoted because it
            // contains a comma.
            for (int day = 0; day < Icons.Length; day++)
                rows += String.Format("milwaukee,\"Milwaukee, WI\",Day{0},{1},{2},/ig/images/weather/{3}.png,Cond{0}\n", day, 10 + day, 60 + day, Icons[day]);
            // The fifth row names missing.png, an icon the service does not have, which
            // FailedFetchIsCaughtAndTheProgramGoesOn relies on.
            File.WriteAllText(forecast, rows + "milwaukee,\"Milwaukee, WI\",Day4,1,2,/ig/images/weather/missing.png,Cond4\n");
            // The port is released again before the service binds it.
            int port = FreePort();
            weather = Process.Start(new ProcessStartInfo("python3", String.Format("\"{0}\" \"{1}\" --port {2}", Path.Combine(Root, "stubs/weather_service.py"), forecast, port)) { UseShellExecute = false });
            // Pump gives up after 10 s without failing, so a service that never starts only shows
            // up as later assertion failures.
            Pump(() => Listening(port), 10000);
            // Set before the form exists, so the program's HTTP requests go to the local service
            // as their proxy.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            // Relative paths such as ../../textures/pencil.png in the clock test resolve from
            // here.
            Environment.CurrentDirectory = Path.Combine(Root, "src/bin/Debug");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            form = new SLVBForm();
            startTitle = form.Text;
            // Fetched before Show so it can be watched for frames right after the form appears.
            dalsanixLVB = Field<MeltatorView>(form, "dalsanixLVB");
            // Only Show runs with stderr redirected; errors the form writes while loading, such as
            // the failed icon download, end up in startErrors.
            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            form.Show();
            Console.SetError(stderr);
            startErrors = errors.ToString();
            // Waits up to 20 s for three frames, so each test starts with the context made and the
            // animation running.
            Pump(() => dalsanixLVB.Frame > 2, 20000);
        }

        [TestFixtureTearDown]
        public void StopProgram()
        {
            form.Dispose();
            if (!weather.HasExited)
                weather.Kill();
            File.Delete(forecast);
        }

        [Test]
        public void StartOpensTheWindowWithBothListsAndTheirIcons()
        {
            Assert.AreEqual("Dalsanix ListView Basic Demo", startTitle);
            ImageList large = Field<ImageList>(form, "large");
            // AreEqual compares in order, so the image list's key order is part of the check.
            CollectionAssert.AreEqual(new[] { "Crystal_Clear_action_run.png", "Crystal_Clear_app_kpackage.png", "Crystal_Clear_app_package_network.png", "Crystal_Clear_mimetype_dvi.png", "gimp.png" }, large.Images.Keys);
            foreach (ListView list in new ListView[] { Field<ListView>(form, "standardLV"), dalsanixLVB })
            {
                Assert.IsTrue(list.Visible);
                Assert.AreSame(large, list.LargeImageList);
                Assert.AreEqual(5, list.Items.Count);
                foreach (ListViewItem item in list.Items)
                {
                    Rectangle icon = item.GetBounds(ItemBoundsPortion.Icon);
                    // The icons are white placeholders.
                    Assert.AreEqual(Color.White.ToArgb(), ScreenPixel(list, new Point(icon.X + icon.Width / 2, icon.Y + 16)), item.Text);
                }
            }
        }

        [Test]
        public void TeapotTurnsBehindTheItems()
        {
            Bitmap first = CurrentFrame();
            Frames(3);
            Bitmap later = CurrentFrame();
            Assert.AreEqual(dalsanixLVB.ClientSize, later.Size);
            // BackColor is the clear colour in the frame timer, so any other pixel was drawn by
            // the background handler.
            Assert.Greater(Differing(later, dalsanixLVB.BackColor), 0, "nothing drawn over the clear");
            // Three frames apart, a turning teapot must change at least one pixel.
            Assert.Greater(Differing(later, first), 0, "the teapot does not turn");
        }

        [Test]
        public void SelectedItemIsHighlightedAtTheHighlightAlpha()
        {
            ListViewItem item = dalsanixLVB.Items[1];
            try
            {
                item.Selected = true;
                Frames(2);
                Rectangle label = item.GetBounds(ItemBoundsPortion.Label);
                // One pixel inside the label, where OnDrawItem fills the highlight rectangle.
                Point corner = new Point(label.X + 1, label.Y + 1);
                // At alpha 255 the fill is opaque, so the screen pixel is exactly HighlightColor.
                Assert.AreEqual(dalsanixLVB.HighlightColor.ToArgb(), ScreenPixel(dalsanixLVB, corner));
                dalsanixLVB.HighlightAlpha = 0;
                Frames(2);
                // At alpha 0 the fill is transparent and the background shows through.
                Assert.AreNotEqual(dalsanixLVB.HighlightColor.ToArgb(), ScreenPixel(dalsanixLVB, corner));
            }
            finally
            {
                // Restored so later tests see the default, unselected view.
                dalsanixLVB.HighlightAlpha = 255;
                item.Selected = false;
            }
        }

        [Test]
        public void TitleShowsFramesPerSecondUpToMaxFrameRate()
        {
            int fps = NextFps();
            Assert.That(fps > 0 && fps <= dalsanixLVB.MaxFrameRate, "FPS: " + fps);
        }

        [Test]
        public void PropertyGridFollowsTheFocusedListAndItsEditsTakeEffect()
        {
            PropertyGrid grid = Field<PropertyGrid>(form, "propertyGrid");
            ListView standardLV = Field<ListView>(form, "standardLV");
            try
            {
                standardLV.Focus();
                // One frame of pumping lets the focus change reach the grid.
                Frames(1);
                Assert.AreSame(standardLV, grid.SelectedObject);
                dalsanixLVB.Focus();
                Frames(1);
                Assert.AreSame(dalsanixLVB, grid.SelectedObject);

                // Confirms the default rate of 50 runs above 10 first; otherwise lowering the
                // limit to 10 would prove nothing.
                Assert.Greater(NextFps(), 10);
                // Set the way the grid sets it; 10 gives a timer interval of (1000 + 9) / 10 = 100
                // ms.
                TypeDescriptor.GetProperties(grid.SelectedObject)["MaxFrameRate"].SetValue(grid.SelectedObject, 10);
                // Discarded, because this reading may still count frames drawn at the old rate.
                NextFps();
                int fps = NextFps();
                Assert.That(fps > 0 && fps <= 10, "FPS: " + fps);
            }
            finally
            {
                // 50 restores the 20 ms interval.
                dalsanixLVB.MaxFrameRate = 50;
            }
        }

        [Test]
        public void ClockShowsTheLitSphereWithPencilTexturedHands()
        {
            ComboBox comboBG = Field<ComboBox>(form, "comboBG");
            try
            {
                comboBG.SelectedIndex = 1;
                Frames(2);
                using (Image pencil = Image.FromFile("../../textures/pencil.png"))
                    Assert.AreEqual(pencil.Size, Field<Size>(form, "armTextSize"));
                // The clock's scene only changes with the second, where the teapot turns every frame.
                Bitmap first, later;
                int second;
                do
                {
                    second = DateTime.Now.Second;
                    Frames(1);
                    first = CurrentFrame();
                    Frames(1);
                    later = CurrentFrame();
                } while (second != DateTime.Now.Second);
                Assert.AreEqual(0, Differing(later, first));
                // The sphere's centre lies below the middle of the view.
                Rectangle half = new Rectangle(0, 0, later.Width, later.Height / 2);
                int top = Differing(later.Clone(half, later.PixelFormat), dalsanixLVB.BackColor);
                half.Y = half.Height;
                // The bottom half must hold at least a quarter of its area more drawn pixels than
                // the top; for a 400x300 view, half is 400x150, a margin of 15000.
                Assert.Greater(Differing(later.Clone(half, later.PixelFormat), dalsanixLVB.BackColor), top + half.Width * half.Height / 4, "no sphere, or upside down");
            }
            finally
            {
                comboBG.SelectedIndex = 0;
            }
        }

        [Test]
        public void WeatherPanelsCarryEachDaysForecastAndScrollBy()
        {
            ComboBox comboBG = Field<ComboBox>(form, "comboBG");
            Frames(1);
            // A new panel, used only for its size and control bounds, which give the texture's
            // expected size and the spots to sample.
            WeatherCheat panel = new WeatherCheat();
            Rectangle icon = panel.Controls["picConditions"].Bounds;
            Rectangle high = panel.Controls["labTemp"].Bounds;
            for (int day = 0; day < Icons.Length; day++)
            {
                // One texture per forecast day, at consecutive names from 0x200001.
                Bitmap texture = ReadTexture(0x200001 + day);
                Assert.AreEqual(panel.Size, texture.Size);
                using (Bitmap expected = new Bitmap(Path.Combine(Root, "stubs/icons/" + Icons[day] + ".png")))
                    Assert.AreEqual(expected.GetPixel(0, 0).ToArgb(), texture.GetPixel(icon.X + 5, icon.Y + 5).ToArgb(), "icon of day " + day);
                Assert.Greater(Differing(texture.Clone(high, texture.PixelFormat), dalsanixLVB.BackColor), 0, "no temperature on day " + day);
            }
            try
            {
                comboBG.SelectedIndex = 2;
                // Pump does not fail on timeout, so the assertion below repeats the check.
                Pump(() => Differing(CurrentFrame(), dalsanixLVB.BackColor) > 0, 20000);
                Assert.Greater(Differing(CurrentFrame(), dalsanixLVB.BackColor), 0, "no panel scrolls by");
            }
            finally
            {
                comboBG.SelectedIndex = 0;
            }
        }

        [Test]
        public void ResizeKeepsTheProjectionInProportion()
        {
            Size old = form.Size;
            try
            {
                form.Size = new Size(old.Width + 300, old.Height + 50);
                Frames(2);
                // The frame timer sizes each bitmap by ClientSize, so the image follows the
                // resize.
                Assert.AreEqual(dalsanixLVB.ClientSize, dalsanixLVB.BackgroundImage.Size);
                // The view's top left corner is clear of the teapot, and inside the resized buffer.
                Assert.AreEqual(dalsanixLVB.BackColor.ToArgb(), CurrentFrame().GetPixel(0, 0).ToArgb());
                int[] viewport = new int[4];
                Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
                // MakeCurrent sets the viewport to ClientSize on every frame.
                Assert.AreEqual(dalsanixLVB.ClientSize, new Size(viewport[2], viewport[3]));
                double[] projection = new double[16];
                Gl.glCallList(100);
                Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projection);
                // In a symmetric perspective matrix, [5] is f and [0] is f divided by the aspect,
                // so their ratio is the aspect; for 600x400 that is 1.5.
                Assert.AreEqual((double)dalsanixLVB.Width / dalsanixLVB.Height, projection[5] / projection[0], 1e-4);
            }
            finally
            {
                // Restored so later tests see the original layout.
                form.Size = old;
            }
        }

        [Test]
        public void FailedFetchIsCaughtAndTheProgramGoesOn()
        {
            // The fixture's last day names an icon that the stand-in does not have.
            StringAssert.Contains("(404)", startErrors);
            // Makes the view's context current before the texture query.
            Frames(1);
            int width;
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0x200001 + Icons.Length);
            Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_TEXTURE_WIDTH, out width);
            // The failed download leaves this day's texture level without an image, so its width
            // reads 0.
            Assert.AreEqual(0, width);
            long frame = dalsanixLVB.Frame;
            Frames(2);
            // Frames still advancing shows the error did not stop the timer.
            Assert.Greater(dalsanixLVB.Frame, frame);
        }

        private static T Field<T>(object owner, string name)
        {
            // Throws if no such non-public instance field exists or its type does not match T.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents runs timer ticks and paints on this thread; the short sleep keeps the
                // loop from spinning. A timeout returns without failing.
                Application.DoEvents();
                Thread.Sleep(2);
            }
        }

        /// <summary>Waits for n more frames, after which the view's context is current.</summary>
        private void Frames(int n)
        {
            long target = dalsanixLVB.Frame + n;
            Pump(() => dalsanixLVB.Frame >= target, 10000);
            // Fails the test when the timer did not reach the target in 10 s.
            Assert.GreaterOrEqual(dalsanixLVB.Frame, target, "no frame drawn");
        }

        private Bitmap CurrentFrame()
        {
            // Copied because the next tick disposes the old BackgroundImage.
            return new Bitmap(dalsanixLVB.BackgroundImage);
        }

        private int NextFps()
        {
            form.Text = "";
            // Cleared first, so the next title the form writes is a fresh reading; the anchored
            // pattern rejects any other title.
            Pump(() => form.Text != "", 3000);
            Match fps = Regex.Match(form.Text, @"^FPS: (\d+)$");
            Assert.IsTrue(fps.Success, form.Text);
            return int.Parse(fps.Groups[1].Value);
        }

        private static int ScreenPixel(Control control, Point point)
        {
            Point screen = control.PointToScreen(point);
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(pixel))
                    g.CopyFromScreen(screen, Point.Empty, pixel.Size);
                return pixel.GetPixel(0, 0).ToArgb();
            }
        }

        private static int Differing(Bitmap image, Color colour)
        {
            int count = 0;
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    if (image.GetPixel(x, y).ToArgb() != colour.ToArgb())
                        count++;
            return count;
        }

        private static int Differing(Bitmap image, Bitmap other)
        {
            int count = 0;
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    if (image.GetPixel(x, y) != other.GetPixel(x, y))
                        count++;
            return count;
        }

        private static Bitmap ReadTexture(int texture)
        {
            int width, height;
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, texture);
            Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_TEXTURE_WIDTH, out width);
            Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_TEXTURE_HEIGHT, out height);
            // Width and height read 0 for a name with no image loaded.
            Assert.Greater(width * height, 0, "no texture " + texture);
            Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            // BGRA bytes into a 32bpp ARGB bitmap, the same layout ImageToTexture uploads.
            Gl.glGetTexImage(Gl.GL_TEXTURE_RECTANGLE_ARB, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
            image.UnlockBits(data);
            return image;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Listening(int port)
        {
            try
            {
                // The constructor connects, throwing SocketException while nothing listens.
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
