/*
 * Shows a standard ListView beside a MeltatorView that draws OpenGL backgrounds behind its items,
 * so the two can be compared. When the view raises AfterInitRC, the form compiles display lists
 * 100–103 and uploads the pencil and weather textures. After that, each frame the view raises
 * RenderBackground with a frame count, and one of three background methods handles it. Every
 * background calls list 100 first, which holds the projection and is recompiled whenever the view
 * is resized. The combo boxes swap the active background and the object the property grid edits,
 * and a one-second timer turns the view's frame counter into the title text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Tao.OpenGl;
using Tao.FreeGlut;
using System.Diagnostics;

namespace Dalsanix
{
    public class SLVBForm : System.Windows.Forms.Form
    {

        #region Generated stuff

        private System.Windows.Forms.ImageList large;
        /// <summary>
        /// Holds the ImageList and the Timer, so disposing it in Dispose also stops the frame-rate
        /// timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView standardLV;
        private System.Windows.Forms.SplitContainer splitContainer2;
        /// <summary>
        /// Its Frame counter, RenderBackground event and AfterInitRC event drive all of the
        /// background drawing below.
        /// </summary>
        private MeltatorView dalsanixLVB;
        private Timer fps;
        private PropertyGrid propertyGrid;
        private SplitContainer splitContainer1;
        private ComboBox comboPropertySelector;
        private ComboBox comboBG;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each list gets its own groups and items because a ListViewItem can belong to only one
        /// ListView at a time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SLVBForm));
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Good", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Bad", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("document.dvi", 4);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Items can have long text names and wrapping should match on both sides.", 2);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("你好世界 (Mandarin Unicode)", 1);
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Crystal Clear Icon Set released under GNU", 3);
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("Gears are cliché", 0);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Good", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup4 = new System.Windows.Forms.ListViewGroup("Bad", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("document.dvi", 4);
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("Items can have long text names and wrapping should match on both sides.", 2);
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("你好世界 (Mandarin Unicode)", 1);
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("Crystal Clear Icon Set released under GNU", 3);
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem("Gears are cliché", 0);
            this.large = new System.Windows.Forms.ImageList(this.components);
            this.standardLV = new System.Windows.Forms.ListView();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.fps = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.comboBG = new System.Windows.Forms.ComboBox();
            this.comboPropertySelector = new System.Windows.Forms.ComboBox();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.dalsanixLVB = new MeltatorView();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // large
            // 
            this.large.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("large.ImageStream")));
            this.large.TransparentColor = System.Drawing.Color.Transparent;
            this.large.Images.SetKeyName(0, "Crystal_Clear_action_run.png");
            this.large.Images.SetKeyName(1, "Crystal_Clear_app_kpackage.png");
            this.large.Images.SetKeyName(2, "Crystal_Clear_app_package_network.png");
            this.large.Images.SetKeyName(3, "Crystal_Clear_mimetype_dvi.png");
            this.large.Images.SetKeyName(4, "gimp.png");
            // 
            // standardLV
            // 
            this.standardLV.BackColor = System.Drawing.SystemColors.HotTrack;
            this.standardLV.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewGroup1.Header = "Good";
            listViewGroup1.Name = "groupGood";
            listViewGroup2.Header = "Bad";
            listViewGroup2.Name = "groupBad";
            this.standardLV.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2});
            this.standardLV.HideSelection = false;
            this.standardLV.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5});
            this.standardLV.LabelEdit = true;
            this.standardLV.LargeImageList = this.large;
            this.standardLV.Location = new System.Drawing.Point(0, 0);
            this.standardLV.Name = "standardLV";
            this.standardLV.ShowGroups = false;
            this.standardLV.Size = new System.Drawing.Size(224, 321);
            this.standardLV.TabIndex = 0;
            this.standardLV.UseCompatibleStateImageBehavior = false;
            this.standardLV.Enter += new System.EventHandler(this.activate_LVChange);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.standardLV);
            this.splitContainer2.Panel2.Controls.Add(this.dalsanixLVB);
            this.splitContainer2.Size = new System.Drawing.Size(456, 321);
            this.splitContainer2.SplitterDistance = 224;
            this.splitContainer2.TabIndex = 2;
            // 
            // fps
            // 
            this.fps.Enabled = true;
            this.fps.Interval = 1000;
            this.fps.Tick += new System.EventHandler(this.fps_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.comboBG);
            this.splitContainer1.Panel1.Controls.Add(this.comboPropertySelector);
            this.splitContainer1.Panel1.Controls.Add(this.propertyGrid);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(635, 321);
            this.splitContainer1.SplitterDistance = 175;
            this.splitContainer1.TabIndex = 4;
            // 
            // comboBG
            // 
            this.comboBG.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.comboBG.FormattingEnabled = true;
            this.comboBG.Items.AddRange(new object[] {
            "Teapot Background",
            "Clock",
            "Milwaukee Weather"});
            this.comboBG.Location = new System.Drawing.Point(0, 300);
            this.comboBG.Name = "comboBG";
            this.comboBG.Size = new System.Drawing.Size(175, 21);
            this.comboBG.TabIndex = 5;
            this.comboBG.Text = "Teapot Background";
            this.comboBG.SelectedIndexChanged += new System.EventHandler(this.comboBG_SelectedIndexChanged);
            // 
            // comboPropertySelector
            // 
            this.comboPropertySelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboPropertySelector.FormattingEnabled = true;
            this.comboPropertySelector.Items.AddRange(new object[] {
            "Standard ListView",
            "Meltator ListView"});
            this.comboPropertySelector.Location = new System.Drawing.Point(3, 3);
            this.comboPropertySelector.Name = "comboPropertySelector";
            this.comboPropertySelector.Size = new System.Drawing.Size(169, 21);
            this.comboPropertySelector.TabIndex = 4;
            this.comboPropertySelector.Text = "Standard ListView";
            this.comboPropertySelector.SelectedIndexChanged += new System.EventHandler(this.combo_LVChange);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.Location = new System.Drawing.Point(3, 30);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.SelectedObject = this.dalsanixLVB;
            this.propertyGrid.Size = new System.Drawing.Size(169, 252);
            this.propertyGrid.TabIndex = 3;
            // 
            // dalsanixLVB
            // 
            this.dalsanixLVB.BackColor = System.Drawing.SystemColors.HotTrack;
            this.dalsanixLVB.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewGroup3.Header = "Good";
            listViewGroup3.Name = "groupGood";
            listViewGroup4.Header = "Bad";
            listViewGroup4.Name = "groupBad";
            this.dalsanixLVB.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup3,
            listViewGroup4});
            this.dalsanixLVB.HideSelection = false;
            this.dalsanixLVB.HighlightAlpha = ((byte)(255));
            this.dalsanixLVB.HighlightColor = System.Drawing.SystemColors.Highlight;
            listViewItem6.ToolTipText = "Tooltip";
            this.dalsanixLVB.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem6,
            listViewItem7,
            listViewItem8,
            listViewItem9,
            listViewItem10});
            this.dalsanixLVB.LabelEdit = true;
            this.dalsanixLVB.LargeImageList = this.large;
            this.dalsanixLVB.Location = new System.Drawing.Point(0, 0);
            this.dalsanixLVB.MaxFrameRate = 50;
            this.dalsanixLVB.Name = "dalsanixLVB";
            this.dalsanixLVB.OwnerDraw = true;
            this.dalsanixLVB.ShowGroups = false;
            this.dalsanixLVB.Size = new System.Drawing.Size(228, 321);
            this.dalsanixLVB.TabIndex = 1;
            this.dalsanixLVB.UseCompatibleStateImageBehavior = false;
            this.dalsanixLVB.Resize += new System.EventHandler(this.dalsanixLVB_Resize);
            this.dalsanixLVB.Enter += new System.EventHandler(this.activate_LVChange);
            this.dalsanixLVB.AfterInitRC += new MeltatorView.PostInit(this.dalsanixLVB_AfterInitRC);
            this.dalsanixLVB.RenderBackground += new MeltatorView.DrawBackground(this.Teapot_Background);
            // 
            // SLVBForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(635, 321);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SLVBForm";
            this.Text = "Dalsanix ListView Basic Demo";
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Background Animations

        /// <summary>
        /// Serves both as the texture name the pencil image is uploaded to and as the one bound for
        /// the clock hands and in list 102.
        /// </summary>
        private const int texPencil = 512;
        /// <summary>
        /// Pixel size of the pencil image, used as texture coordinates; stays 0×0 if the image
        /// fails to load, which puts every hand texcoord at zero.
        /// </summary>
        private Size armTextSize;

        /// <summary>
        /// Angles grow linearly with the frame count at three rates, so at frame 1800 the teapot is
        /// turned 120°, 150° and about 257° about X, Y and Z.
        /// </summary>
        private void Teapot_Background(long frame)
        {
            // List 100 reloads projection and identity modelview, so the transforms that follow
            // start fresh every frame.
            Gl.glCallList(100);
            Gl.glPushMatrix();
            Gl.glTranslatef(40f, -20f, -80f);
            Gl.glRotated(frame / 15.0, 1.0, 0.0, 0.0);
            Gl.glRotated(frame / 12.0, 0.0, 1.0, 0.0);
            Gl.glRotated(frame / 7.0, 0.0, 0.0, 1.0);
            Gl.glCallList(101);
        }

        private void Clock_Background(long frame)
        {
            int second = DateTime.Now.Second;
            int minute = DateTime.Now.Minute;
            int hour = DateTime.Now.Hour;

            Gl.glCallList(100);
            Gl.glCallList(102);
            Gl.glPushMatrix(); // Hour hand

                Gl.glColor4f(0.5f, 0.25f, 0f, 1.0f);
                // Hour runs 0–23 and turns 30° per hour about −Z, clockwise on screen; 15 gives
                // 450°, the same place as 3 o'clock, and minutes do not move this hand.
                Gl.glRotatef(hour * 30, 0, 0, -1);
                Gl.glEnable(Gl.GL_TEXTURE_RECTANGLE_ARB);
                // Rectangle textures take texel coordinates rather than 0–1, which is why the
                // quads use armTextSize in pixels.
                Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, texPencil);
                Gl.glColor4f(0.8f, 0.3f, 0.3f, 1.0f);
                Gl.glBegin(Gl.GL_QUADS);
                    Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3f(1.5f, -5, 0);
                    Gl.glTexCoord2f(armTextSize.Width, 0.0f); Gl.glVertex3f(-1.5f, -5, 0);
                    Gl.glTexCoord2f(armTextSize.Width, armTextSize.Height); Gl.glVertex3f(-1.5f, 35, 0);
                    Gl.glTexCoord2f(0.0f, armTextSize.Height); Gl.glVertex3f(1.5f, 35, 0);
                Gl.glEnd();
            Gl.glPopMatrix();

            Gl.glPushMatrix(); // Minute hand

                Gl.glColor4f(1f, 1f, 1f, 1.0f);
                // Minutes turn 6° each, so 45 gives 270°, the nine o'clock position.
                Gl.glRotatef(minute * 6, 0, 0, -1);
                Gl.glBegin(Gl.GL_QUADS);
                    Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3f(1.5f, -4, 0);
                    Gl.glTexCoord2f(armTextSize.Width, 0.0f); Gl.glVertex3f(-1.5f, -4, 0);
                    Gl.glTexCoord2f(armTextSize.Width, armTextSize.Height); Gl.glVertex3f(-1.5f, 40, 0);
                    Gl.glTexCoord2f(0.0f, armTextSize.Height); Gl.glVertex3f(1.5f, 40, 0);
                Gl.glEnd();

            Gl.glPopMatrix();

            Gl.glPushMatrix(); // second hand

                // The second hand is a plain translucent triangle, so texturing is switched off
                // before it.
                Gl.glDisable(Gl.GL_TEXTURE_RECTANGLE_ARB);
                Gl.glColor4f(0.3f, 0.9f, 0.3f, 0.6f);
                Gl.glRotatef(second * 6, 0, 0, -1);
                Gl.glBegin(Gl.GL_TRIANGLES);
                    Gl.glVertex3f(2, -4, 0);
                    Gl.glVertex3f(-2, -4, 0);
                    Gl.glVertex3f(-2, 45, 0);
                Gl.glEnd();
                Gl.glDisable(Gl.GL_TEXTURE_RECTANGLE_ARB);

            Gl.glPopMatrix();
        }

        /// <summary>
        /// Counts frames since the last wrap and takes the values 1 to 800 before wrapping to 0.
        /// </summary>
        private int weatherScroll;
        private void Weather_Background(long frame)
        {
            Gl.glCallList(100);

            Gl.glEnable(Gl.GL_TEXTURE_RECTANGLE_ARB);
            
            // The strip moves 0.25 units left per frame; when weatherScroll reaches 800 the first
            // panel sits at x = −160, then the modulo below returns it to about 40.
            Gl.glTranslatef(40f - ((++weatherScroll) / 4f), -10f, -30f);
            // Ids 0x200001–0x200004 must match the ids that texID assigns in dalsanixLVB_AfterInitRC.
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0x200001);
            Gl.glCallList(103);
            // Translations accumulate, so panels are 40 units apart and each is 30 wide, as built
            // in list 103.
            Gl.glTranslatef(40f, 0f, 0f);
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0x200002);
            Gl.glCallList(103);
            Gl.glTranslatef(40f, 0f, 0f);
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0x200003);
            Gl.glCallList(103);
            Gl.glTranslatef(40f, 0f, 0f);
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, 0x200004);
            Gl.glCallList(103);

            weatherScroll %= 800;
        }

        #endregion

        /// <summary>
        /// Every display list and texture the background methods use is built here, so they depend
        /// on AfterInitRC having fired first.
        /// </summary>
        private void dalsanixLVB_AfterInitRC()
        {
            // Never shown on screen; it is filled in and painted into bitmaps, and its size also
            // sets the texcoords of list 103.
            WeatherCheat wc = new WeatherCheat();

            // Must precede the GLUT teapot and sphere calls compiled below.
            Glut.glutInit(); // wireteapot needs this

            ProjectionSetup();

            Gl.glNewList(101, Gl.GL_COMPILE); // wire teapot
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
            Gl.glHint(Gl.GL_LINE_SMOOTH_HINT, Gl.GL_NICEST);
            // Line widths are taken from the form size once; the compiled list stores the values,
            // so later resizes do not change them.
            Gl.glLineWidth(this.Height / 100f);
            Gl.glColor4f(1.0f, 1.0f, 0.0f, 0.1f);
            Gl.glEnable(Gl.GL_BLEND);
            // Additive blending makes overlapping strokes of the two translucent teapots brighten.
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE);
            Glut.glutWireTeapot(40.0);
            Gl.glLineWidth(this.Width / 100f);
            Gl.glColor4f(1.0f, 0.0f, 1.0f, 0.2f);
            Glut.glutWireTeapot(40.0);
            Gl.glPopMatrix();
            Gl.glEndList();

            // After the lit sphere, this list leaves the pencil texture bound and rectangle
            // texturing on for the hour hand drawn right after it in Clock_Background.
            Gl.glNewList(102, Gl.GL_COMPILE); // clock and sun

            Gl.glShadeModel(Gl.GL_SMOOTH);
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glEnable(Gl.GL_LIGHT0);
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, new float[] { 0.3f, 0.5f, 0.9f, 1.0f });
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, new float[] { 0.2f, 0.6f, 1.0f, 0.4f });
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, new float[] { 20, 20, -200 });
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glTranslatef(15, -15, -80);
            Gl.glColor4f(0.2f, 0.6f, 0.9f, 0.5f);
            Glut.glutSolidSphere(40, 40, 40);
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glPopMatrix();
            Gl.glBindTexture(Gl.GL_TEXTURE_RECTANGLE_ARB, texPencil);
            Gl.glEnable(Gl.GL_TEXTURE_RECTANGLE_ARB);

            Gl.glEndList();

            try
            {
                // The relative path is resolved against the working directory; if loading fails
                // the exception is ignored and the clock hands draw with untextured coordinates.
                Image pencil = Image.FromFile("../../textures/pencil.png");
                MeltatorView.ImageToTexture(texPencil, pencil);
                armTextSize = pencil.Size;
                pencil.Dispose();
            }
            catch (Exception) { }

            try // initialize weather textures
            {
                // Starts at the first id Weather_Background binds; each forecast node consumes the
                // next id, and only the first four are drawn.
                int texID = 0x200001;

                XmlDocument x = new XmlDocument();
                // With no resolver the parser fetches no external DTDs or entities.
                x.XmlResolver = null;
                using (WebResponse response = WebRequest.Create("http://www.google.com/ig/api?weather=milwaukee").GetResponse())
                    x.Load(response.GetResponseStream());
                foreach (XmlNode n in x.GetElementsByTagName("forecast_conditions"))
                {
                    foreach (XmlElement e in n)
                        switch (e.Name)
                        {
                            case "day_of_week":
                                wc.labCondition.Text = e.GetAttribute("data");
                                break;
                            case "condition":
                                wc.labConditions.Text = e.GetAttribute("data");
                                break;
                            case "high":
                                wc.labTemp.Text = "High " + e.GetAttribute("data") + " °F";
                                break;
                            case "icon":
                                // The old image is kept so it can be disposed after the downloaded
                                // one replaces it.
                                Image icon = wc.picConditions.Image;
                                using (WebResponse response = WebRequest.Create("http://google.com" + e.GetAttribute("data")).GetResponse())
                                    wc.picConditions.Image = Image.FromStream(response.GetResponseStream());
                                if (icon != null)
                                    icon.Dispose();
                                break;
                        }
                    // Same size as the control, so texcoords 0..wc.Width and 0..wc.Height in list
                    // 103 cover the whole bitmap.
                    Bitmap bm = new Bitmap(wc.Width, wc.Height);
                    // Matches the list's background so the panel blends with it.
                    wc.BackColor = dalsanixLVB.BackColor;
                    wc.DrawToBitmap(bm, wc.Bounds);
                    // Mono's DrawToBitmap paints the control alone, so the labels and the icon
                    // are painted onto the same bitmap after it.
                    foreach (Control c in wc.Controls)
                        c.DrawToBitmap(bm, c.Bounds);
                    MeltatorView.ImageToTexture(texID++, bm);
                    bm.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The program goes on without the panels that were not loaded.
                Console.Error.WriteLine("Weather forecast not loaded: " + ex.Message);
                // Stops in the debugger only when one is attached; otherwise the error message is
                // all that remains.
                if (Debugger.IsAttached)
                    Debugger.Break();
            }

            // Compiled whether or not the weather fetch succeeded; the quad spans 30×10 units and
            // maps the full bitmap size in texels.
            Gl.glNewList(103, Gl.GL_COMPILE); // weather panel
            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3f(-15, 5, 0);
            Gl.glTexCoord2f(wc.Width, 0.0f); Gl.glVertex3f(15, 5, 0);
            Gl.glTexCoord2f(wc.Width, wc.Height); Gl.glVertex3f(15, -5, 0);
            Gl.glTexCoord2f(0.0f, wc.Height); Gl.glVertex3f(-15, -5, 0);
            Gl.glEnd();
            Gl.glEndList();
        }

        /// <summary>
        /// All three handlers are removed first so at most one stays subscribed; removing one that
        /// is not attached has no effect, and a SelectedIndex of −1 leaves no background.
        /// </summary>
        private void comboBG_SelectedIndexChanged(object sender, EventArgs e)
        {
            dalsanixLVB.RenderBackground -= new MeltatorView.DrawBackground(Teapot_Background);
            dalsanixLVB.RenderBackground -= new MeltatorView.DrawBackground(Clock_Background);
            dalsanixLVB.RenderBackground -= new MeltatorView.DrawBackground(Weather_Background);

            switch (comboBG.SelectedIndex)
            {
                case 0:
                    dalsanixLVB.RenderBackground += new MeltatorView.DrawBackground(Teapot_Background);
                    break;
                case 1:
                    dalsanixLVB.RenderBackground += new MeltatorView.DrawBackground(Clock_Background);
                    break;
                case 2:
                    dalsanixLVB.RenderBackground += new MeltatorView.DrawBackground(Weather_Background);
                    break;
            }
        }

        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SLVBForm());
        }


        public SLVBForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Frame value seen at the previous tick.
        /// </summary>
        long frames = 0;

        private void fps_Tick(object sender, EventArgs e)
        {
            // With a 1000 ms interval the difference is frames per second: Frame going from 1200
            // to 1250 shows "FPS: 50".
            this.Text = String.Format("FPS: {0}", dalsanixLVB.Frame - frames);
            frames = dalsanixLVB.Frame;
        }

        private void dalsanixLVB_Resize(object sender, EventArgs e)
        {
            // Recompiling list 100 makes the aspect ratio follow the view's size on the next
            // frame.
            ProjectionSetup();
        }

        private void ProjectionSetup()
        {
            // This compiled list is where projection-corrective statements go. You should
            // call your "background animation" lists after this.
            Gl.glNewList(100, Gl.GL_COMPILE);
            // For the designer size 228×321 this is about 0.71.
            double ratio = (double)dalsanixLVB.Width / dalsanixLVB.Height;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // 60° vertical field of view, and a near and far range of 1 to 400 that holds the
            // backgrounds placed at z −30 to −80.
            Glu.gluPerspective(60, ratio, 1, 400);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glEndList();
        }

        private void combo_LVChange(object sender, EventArgs e)
        {
            // Index 0 selects the standard list; any other value, including −1, selects dalsanixLVB.
            propertyGrid.SelectedObject = comboPropertySelector.SelectedIndex == 0 ? standardLV : dalsanixLVB;
        }

        private void activate_LVChange(object sender, EventArgs e)
        {
            // Setting SelectedIndex raises SelectedIndexChanged when it changes, so focusing
            // either list also retargets the property grid through combo_LVChange.
            comboPropertySelector.SelectedIndex = sender == dalsanixLVB ? 1 : 0;
        }

    }
}
