/*
 * Renders a wrapping 1024 by 1024 height map as a voxel landscape in a 600 by 400 bitmap. The
 * per-frame Rendering handler first builds three maps over several frames: a noise height map, an
 * illumination map from IllumShader, and a shadow map that keeps height in its alpha byte and a
 * grey level in its colour bytes. It then draws once and unsubscribes. After that, each handled
 * key changes the camera, the selected map or the colour channel and calls drawLandscape again,
 * which reads height from the alpha byte of the selected map.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using PerlinNoiseShader;
using VoxelSpacing.Shader;
using NoiseBlender = PerlinNoiseShader.NoiseBlender;
using ImprovedNoise2D = PerlinNoiseShader.ImprovedNoise2D;

namespace VoxelSpacing
{
    public partial class MainPage : UserControl
    {
        private const int WIDTH = 600;
        private const int HEIGHT = 400;
        private const int DEPTH = 400;
        private WriteableBitmap oWriteableBitmap;
        private WriteableBitmap geoMap;
        private WriteableBitmap illumMap;
        private WriteableBitmap shadowMap;
        /// <summary>
        /// Heading in degrees, with rad holding the same value in radians. The arrow-key handlers
        /// recompute rad from angle, and only rad is read when drawing or moving.
        /// </summary>
        private double angle = 90, rad = (90.0 * Math.PI / 180.0);
		/// <summary>
		/// Camera position in map cells; map lookups wrap with &amp; 1023, so the map tiles
		/// endlessly.
		/// </summary>
		private double xp = 512, yp = 800;
		/// <summary>
		/// In drawLandscape's projection, hp raises the eye above the terrain and vp shifts every
		/// projected row, which moves the horizon.
		/// </summary>
		private int hp = 10, vp = -70;
		/// <summary>
		/// 0, 1 or 2 keeps the red, green or blue channel of the map colour.
		/// </summary>
		private int color = 2;
        /// <summary>
        /// Direction of each screen column's ray before rotation by the heading; initTables fills
        /// these.
        /// </summary>
        private double[] sinFov = new double[WIDTH], cosFov = new double[WIDTH];
        /// <summary>
        /// 0 draws from geoMap, 1 from illumMap and 2 from shadowMap.
        /// </summary>
        private int whichMap = 0;
        private EventHandler animation;
        /// <summary>
        /// Stage of the startup work; the Rendering handler runs one stage per frame and only ever
        /// advances it.
        /// </summary>
        private int step = 0;

        public MainPage()
        {
            InitializeComponent();
            this.KeyDown += new KeyEventHandler(MainPage_KeyDown);
            animation = new EventHandler(CompositionTarget_Rendering);
            CompositionTarget.Rendering += animation;
        }

        /// <summary>
        /// Each stage returns after setting the label, so a frame can show that text before the
        /// next, longer stage runs.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (step == 0)
            {
                label1.Content = "Calculating landscape...";
                ++step;
                return;
            }
            else if (step == 1) 
            {
                // The size 1024 matches the & 1023 wrapping and 1024-wide indexing used for every
                // map below.
                geoMap = new WriteableBitmap(1024,
                        1024);
                NoiseBlender.NoiseBlenderClass noiseBlender =
                    new NoiseBlender.NoiseBlenderClass();
                noiseBlender.turbulence2D(new 
                    System.Windows.Size(.0078125, .0078125), 
                    new ImprovedNoise2D.iSize(8,8),
                    7, null, 1.0f, .5f, false, Color.FromArgb(0,0,0,0),
                    Color.FromArgb(255,255,255,255), geoMap);
                label1.Content = "Calculating illumination...";
                ++step;
                return;
            }
            else if (step == 2)
            {
                illumMap = new WriteableBitmap(1024,
                    1024);
                // The rectangle only gives the effect a 1024 by 1024 surface. Rendering it with
                // IllumShader applied writes the shader's output for geoMap into illumMap, and
                // Invalidate commits that render so step 3 can read its Pixels.
                Rectangle oRect = new Rectangle();
                oRect.Width = 1024;
                oRect.Height = 1024;
                oRect.Fill = new SolidColorBrush(Colors.Red);

                IllumShader ishader
                    = new IllumShader();
                ishader.geoMap = geoMap;
                oRect.Effect = ishader;

                illumMap.Render(oRect, null);
                illumMap.Invalidate();

                label1.Content = "Calculating shadow map...";

                ++step;
                return;
            }
            else if (step == 3) 
            {
                shadowMap = new WriteableBitmap(1024,
                        1024);
                // i walks the pixels in row order, so it always equals 1024 * y + x.
                int i = 0;
                for(int y = 0; y < 1024; ++y) 
                {
                    for(int x = 0; x < 1024; ++x)
                    {
                        int geo = geoMap.Pixels[i] & 0xFF;
                        int col = illumMap.Pixels[i] & 0xFF;
                        double height = geo;
                        // Marches left along the row, wrapping at the edge, while a ray toward the
                        // light rises 2 height units per pixel; terrain at or above the ray means
                        // shadow. With geo 250 the ray reaches 252 and 254 at strides 1 and 2, and
                        // 256 ends the search. With geo 0 it checks 128 pixels.
                        int stride = 1;
                        while(height < 255)
                        {
                            height += 2;
                            int altitude = 
                                geoMap.Pixels[
                                    (1024*y) + ((x-(stride)+1024) & 1023)] & 0xFF;
                            if(height <= altitude)
                            {
                                // A shadowed pixel gets a dim grey scaled by its own height; for
                                // example, geo 255 gives 120 * 255 / 255 / 3 = 40.
                                col = 120 * geo / 255 / 3;
                                break;
                            }
                            ++stride;
                        }

                        // Height goes in the alpha byte, where drawLandscape reads it. The grey
                        // fills all three colour bytes, so every colour mask keeps a value.
                        shadowMap.Pixels[i] = (geo << 24) | (col << 16) 
                            | (col << 8) | col;

                        ++i;
                    }
                }
                shadowMap.Invalidate();

                // drawLandscape returns early until this bitmap exists.
                oWriteableBitmap = new WriteableBitmap(WIDTH, HEIGHT);
                label1.Content = "";
                label1.Visibility = Visibility.Collapsed;
                initTables();
                drawLandscape();
                myImage.Source = oWriteableBitmap;
                ++step;
                return;
            }
            else if (step == 4)
            {
                // From here on, only key presses redraw the landscape.
                CompositionTarget.Rendering -= animation;
            }
        }

        /// <summary>
        /// Spaces the rays evenly across a projection plane DEPTH units away, not evenly in angle.
        /// tan 45 degrees * 400 puts the edges at -400 and +400, stepped by 800 / 599, so column 0
        /// points at -45 degrees and column 599 at +45 degrees.
        /// </summary>
        private void initTables()
        {
            double hfov = 90.0;
            double hfov2 = hfov / 2.0;
            double sintheta = Math.Tan(hfov2 * Math.PI / 180.0) * DEPTH;
            double sintheta0 = -sintheta;
            double inc = (2.0 * sintheta) / (WIDTH - 1);
            for (int i = 0; i < WIDTH; ++i)
            {
                double angle = Math.Atan2(sintheta0, DEPTH);
                sinFov[i] = Math.Sin(angle);
                cosFov[i] = Math.Cos(angle);
                sintheta0 += inc;
            }
        }

        private void drawLandscape()
        {
            // Keys pressed while the maps are computed only change the camera; the landscape is
            // first drawn with it in step 3.
            if (oWriteableBitmap == null) return;
            // Clearing to zero leaves sky pixels fully transparent.
            Array.Clear(oWriteableBitmap.Pixels, 0, oWriteableBitmap.Pixels.Length);
            int scale = 150;
            int scale2 = scale << 8;
            WriteableBitmap wMap;
            if (whichMap == 0) wMap = geoMap;
            else if (whichMap == 1) wMap = illumMap;
            else wMap = shadowMap;
            int colorMask;
            if (color == 0) colorMask = 0xFF0000;
            else if (color == 1) colorMask = 0x00FF00;
            else colorMask = 0x0000FF;
            try
            {
                // Each ray starts this far from the camera; with hp 10 and vp -70 the distance is
                // 1500 / 329 = 4.
                int dist = (hp * scale) / (vp + DEPTH - 1);
                if (dist < 1) dist = 1;
                double sinrad = Math.Sin(-rad);
                double cosrad = Math.Cos(-rad);
                double cosrad2 = Math.Cos(rad);
                double sinrad2 = Math.Sin(rad);
                for (int col = 0; col < WIDTH; ++col)
                {
                    // Rotates the column direction by -rad, giving a ray at the column angle minus
                    // the heading.
                    double ctheta = cosFov[col] * cosrad - sinFov[col] * sinrad;
                    double stheta = sinFov[col] * cosrad + cosFov[col] * sinrad;
                    double xx = xp + ctheta * dist;
                    double yy = yp + stheta * dist;
                    int ydist = 0;
                    int topPixel = 0;

                    // Ray position and step are in 16.16 fixed point, and the integer parts are
                    // map cells.
                    int Px = (int)(65536 * xx);
                    int Py = (int)(65536 * yy);
                    int dPx = (int)(65536 * ctheta);
                    int dPy = (int)(65536 * stheta);

                    int Cx = (int)(65536 * xp);
                    int Cy = (int)(65536 * yp);

                    int a1 = 0,b1 = 0;

                    // ydist is the sample's depth along the view axis (cos rad, -sin rad) in
                    // 16.16. The >> 6 and the 1024 multipliers leave 20 fraction bits, and >> 4
                    // brings them back to 16. Clearing the fraction of Px and Py measures depth to
                    // the cell corner.
                    int cosmult = (int)(1024 * cosrad2);
                    int sinmult = (int)(1024 * sinrad2);

                    a1 = (Px & ~0xFFFF) - Cx;
                    b1 = (Py & ~0xFFFF) - Cy;
                    ydist = ((a1 >> 6) * cosmult - (b1 >> 6) * sinmult) >> 4;

					topPixel = ydist >> 16;
                    // Steps past samples closer than one unit of depth, because the projection below
                    // divides by ydist >> 8.
                    while (topPixel < 1)
                    {
                        Px += dPx;
                        Py += dPy;
                        a1 = (Px & ~0xFFFF) - Cx;
                        b1 = (Py & ~0xFFFF) - Cy;
                        ydist = ((a1 >> 6) * cosmult - (b1 >> 6) * sinmult) >> 4;
                        topPixel = ydist >> 16;
                    }
                    // topDisplay is the highest row filled so far in this column. Nearer samples
                    // are drawn first, so a farther sample only paints rows above them.
                    int topDisplay = HEIGHT;

                    // Samples stop at a depth of HEIGHT, 400 units.
                    while (topPixel < HEIGHT)
                    {
                        int pixelIndex = ((Py >> 16) & 1023) * 1024 + ((Px >> 16) & 1023);
                        int pixelColor = wMap.Pixels[pixelIndex];
                        int color2Use = (pixelColor >> 24) & 0xFF;
                        pixelColor &= colorMask;
                        pixelColor = unchecked((int)0xFF000000) | pixelColor;
                        // Beyond depth 145, alpha fades with distance: depth 146 gives 254 and
                        // depth 399 gives 1.
                        if (topPixel > 145) { pixelColor &= 0x00FFFFFF; pixelColor= ((HEIGHT - topPixel) << 24) | pixelColor; }

                        color2Use = 255 - color2Use + hp;

                        // The top row is 150 * (255 - height + hp) / depth - vp, because ydist >>
                        // 8 is depth * 256 and scale2 is 150 * 256. For example, height 255, hp
                        // 10, depth 100 and vp -70 give 15 + 70 = 85.
                        int ay = (scale2 * color2Use) / (ydist >> 8) - vp;

                        // Fills upward from just above the previous top to ay, stopping at row 0;
                        // a sample whose ay is not above topDisplay draws nothing.
                        int pp = ((topDisplay - 1) * WIDTH) + col;
                        for (int idx = topDisplay - 1; idx >= ay && idx >= 0; --idx)
                        {
                            oWriteableBitmap.Pixels[pp] = pixelColor;
                            pp -= WIDTH;
                        }
                        if (topDisplay > ay) topDisplay = ay;
                        // A negative top means the column is full, so no farther sample can show.
                        if (topDisplay < 0) break;

                        Px += dPx;
                        Py += dPy;
                        a1 = (Px & ~0xFFFF) - Cx;
                        b1 = (Py & ~0xFFFF) - Cy;
                        ydist = ((a1 >> 6) * cosmult - (b1 >> 6) * sinmult) >> 4;
                        topPixel = ydist >> 16;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions while drawing are shown in a message box and do not escape; the
                // bitmap is still invalidated afterwards.
                MessageBox.Show(e.StackTrace);
            }
            oWriteableBitmap.Invalidate();
        }

        void MainPage_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Q:
                    hp += 2;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.W:
                    vp += 2;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.S:
                    vp -= 2;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.R:
                    color = 0;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.G:
                    color = 1;
                    e.Handled = true;
                    drawLandscape();
                    break;
                // Turning recomputes rad from angle so the two stay in step.
                case Key.Left:
                    angle += 5;
                    rad = angle * Math.PI / 180.0;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.Right:
                    angle -= 5;
                    rad = angle * Math.PI / 180.0;
                    e.Handled = true;
                    drawLandscape();
                    break;
                // Moves 2 units along the same view axis that drawLandscape uses to measure depth.
                case Key.Up:
					xp += 2 * Math.Cos(rad);
					yp -= 2 * Math.Sin(rad);
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.Down:
					xp -= 2 * Math.Cos(rad);
					yp += 2 * Math.Sin(rad);
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.A:
                    hp -= 2;
                    e.Handled = true;
                    drawLandscape();
                    break;
                case Key.Space:
                    ++whichMap;
                    // After the shadow map, the cycle returns to geoMap.
                    if (whichMap > 2) whichMap = 0;
                    drawLandscape();
                    e.Handled = true;
                    break;
                case Key.B:
                    color = 2;
                    e.Handled = true;
                    drawLandscape();
                    break;
            }
        }
    }
}
