/*
 * Drives five animated tabs, each drawing into its own 300-by-300 WriteableBitmap: a cloud, a
 * corona ring around a noise globe, two fires with smoke, and a plasma with a moving lens. Each
 * animation builds noise bitmaps with NoiseBlenderClass or ImprovedNoiseClass, then runs them
 * through pixel-shader effects (displacement, color map, radial mapper) placed on shapes. Those
 * shapes are rendered into the tab's output bitmap. Page_Loaded sets up the cloud, and the other
 * animations set themselves up the first time their tab is shown. On every frame,
 * CompositionTarget_Rendering advances only the selected tab, moving its noise offsets and z
 * values and re-rendering the shapes, unless pause is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;

using PerlinNoiseShader.DisplacementMapFilter;
using PerlinNoiseShader.ColorMap;
using PerlinNoiseShader.RadialMapper;

using PerlinNoiseShader.ImprovedNoise;
using PerlinNoiseShader.ImprovedNoise2D;

using PerlinNoiseShader.NoiseBlender;

namespace PerlinNoiseShader
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Output bitmap for each tab, indexed by TabControl.SelectedIndex. A null entry for tabs 1
        /// to 4 makes the frame handler run that tab's init method.
        /// </summary>
        WriteableBitmap[] aWriteableBitmap = new WriteableBitmap[5];

        #region Fire
        /// <summary>
        /// Octave count for the cloud and corona noise. It also sizes aZ1, aZ2, aCoronaOffset and
        /// aCloudsOffset. The fire loops use octaves1 - 1, which matches their three-element offset
        /// arrays.
        /// </summary>
        const int octaves1 = 4;
        const int octaves2 = 4;

        WriteableBitmap oDisplacementBitmap1, oDisplacementBitmap2;
        WriteableBitmap coronaBitmap;
        WriteableBitmap drawBitmap;

        PerlinNoiseShader.ImprovedNoise.ImprovedNoiseClass oImprovedNoiseClass;

        WriteableBitmap initBitmap = new WriteableBitmap(228, 30);
        WriteableBitmap paletteBitmap = new WriteableBitmap(228, 30);
        WriteableBitmap stretchedBitmap = new WriteableBitmap(456, 60);
        NoiseBlender.NoiseBlenderClass oNoiseBlenderClass = new NoiseBlenderClass();

        Ellipse oEllipse = new Ellipse();
        Rectangle oDisplacementRectangle1;

        /// <summary>
        /// Per-octave z coordinates for the cloud (aZ1) and corona (aZ2) noise. Each frame advances
        /// them and wraps them back once they pass 256.
        /// </summary>
        float[] aZ1 = new float[octaves1];
        float[] aZ2 = new float[octaves1];

        /// <summary>
        /// Per-octave noise offsets in pixels. Width and Height are used as the x and y shifts, and
        /// each is wrapped so it does not grow without bound.
        /// </summary>
        Size[] aCoronaOffset = new Size[octaves1];
        Size[] aCloudsOffset = new Size[octaves1];

        Rectangle drawRectangle;

        ImageBrush xBrush, yBrush, zBrush;

        /// <summary>
        /// Extra x and z offsets for the globe noise in tab 1, each wrapped at 256.
        /// </summary>
        float coreZ;
        float coreX;

        /// <summary>
        /// Base per-frame z step for cloud (z1) and corona (z2). Octave i advances by this value
        /// times 2^i.
        /// </summary>
        float z1 = 0.04f;
        float z2 = 0.02f;

        Size freqXY1 = new Size(0.0195, 0.0195);
        Size freqXY2 = new Size(0.156, 0.156);

        bool pause = false;

        /// <summary>
        /// Selected tab index, set by the TabControl handler; -1 would match no case in the frame
        /// switch.
        /// </summary>
        int currentSelected;

        /// <summary>
        /// Tab index seen on the previous frame. Tab 4 compares it with currentSelected to rebuild
        /// the plasma whenever the user switches to that tab.
        /// </summary>
        int b4selected;
        #endregion

        #region Mid
        Ellipse oMidEllipse = new Ellipse();

        System.Collections.Generic.List<int> colorList = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<Ellipse> oEllipseList = new System.Collections.Generic.List<Ellipse>();

        Random oRandom = new Random();
        #endregion

        #region Fire1
        /// <summary>
        /// Noise offsets for the three fire octaves, reset to (50, 50) by initFire1 and initFire2.
        /// </summary>
        Size[] aFireOffset1 = new Size[3];

        Rectangle drawRectangle1 = new Rectangle();
        Rectangle smokeRectangle1 = new Rectangle();
        Rectangle coronaRectangle = new Rectangle();

        /// <summary>
        /// Noise is generated at 300-by-300, but only the first 300*200 pixels are copied into the
        /// 300-by-200 smoke bitmaps.
        /// </summary>
        WriteableBitmap noiseBitmap1 = new WriteableBitmap(300, 300);
        WriteableBitmap smokeBitmap1 = new WriteableBitmap(300, 200);
        #endregion

        #region Fire2
        Size[] aFireOffset2 = new Size[3];

        Rectangle drawRectangle2 = new Rectangle();
        Rectangle smokeRectangle2 = new Rectangle();

        Rectangle displacementRectangle = new Rectangle();
        Rectangle noiseRectangle = new Rectangle();

        WriteableBitmap noiseBitmap2 = new WriteableBitmap(300, 300);
        WriteableBitmap smokeBitmap2 = new WriteableBitmap(300, 200);
        #endregion

        #region Plasma
        /// <summary>
        /// Plasma state: backgroundMap is the color-mapped noise, colorMap is the 1024-entry
        /// palette strip, currentMap is the 256-entry window into it, and areaMap is the
        /// diameter-square patch under the lens.
        /// </summary>
        WriteableBitmap areaMap;
        WriteableBitmap backgroundMap;
        WriteableBitmap colorMap;
        WriteableBitmap currentMap;

        /// <summary>
        /// Lens top-left corner (posX, posY), lens size, and the palette window start, which runs
        /// 0..1023.
        /// </summary>
        int posX, posY, diameter, paletteIndex;

        ImprovedNoise2D.Noise2D oNoise2D = new Noise2D(100);

        TranslateTransform oTranslateTransform = new TranslateTransform();

        /// <summary>
        /// Lens motion per frame. deltaX alternates between magnitude 3 and 4, deltaY stays at
        /// magnitude 2, and each sign flips at the bitmap edges.
        /// </summary>
        int deltaX = 3, deltaY = 2;

        /// <summary>
        /// Set on mouse down over the plasma image and consumed on mouse up, so a new plasma is
        /// made only when both happen over it.
        /// </summary>
        bool isPlasmaClicked = false;

        TranslateTransform lensTranslate = new TranslateTransform();

        Ellipse drawEllipse = new Ellipse();

        Rectangle paletteRectangle = new Rectangle();
        #endregion

        /// <summary>
        /// Caps the frame rate at 20, shows the frame counter, and hooks the per-frame handler.
        /// That handler does all the animation work from here on.
        /// </summary>
        public Page()
        {
            InitializeComponent();

            Application.Current.Host.Settings.MaxFrameRate = 20;
            Application.Current.Host.Settings.EnableFrameRateCounter = true;

            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        /// <summary>
        /// Builds the cloud tab: a 150-by-150 turbulence bitmap acts as the displacement map for a
        /// one-row blue-to-white gradient. The effect sits on oDisplacementRectangle1, which each
        /// frame re-renders after regenerating oDisplacementBitmap1 in place.
        /// </summary>
        private void initCloud()
        {
            int width = 150;
            int height = 150;

            aWriteableBitmap[0] = new WriteableBitmap(width, height);

            oImprovedNoiseClass = new ImprovedNoiseClass(100);

            oDisplacementBitmap1 = new WriteableBitmap(width, height);
            oNoiseBlenderClass = new NoiseBlenderClass();

            // Starts all cloud octaves at z = 0. Later frames leave aZ1[0] unchanged and advance
            // only octaves 1 to 3.
            for (int i = 0; i < octaves1; i++)
            {
                aZ1[i] = 0;
            }

            // The null offsets argument gives the first cloud frame no shift. Later frames pass
            // aCloudsOffset instead.
            oNoiseBlenderClass.improvedTurbulence(freqXY1, octaves1, 100, null, aZ1, 1, 0.5f, true, Color.FromArgb(255, 0, 255, 255), Color.FromArgb(255, 255, 255, 255), oDisplacementBitmap1);

            Rectangle oRectangle = new Rectangle();

            oRectangle.Width = width;
            oRectangle.Height = 1;

            // The gradient starts at 0.2 of the width, so the leftmost fifth of the strip keeps
            // the first stop's color.
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new Point(0.2, 0.0);
            lgb.EndPoint = new Point(1.0, 0);

            GradientStopCollection grsc = new GradientStopCollection();
            GradientStop gs = new GradientStop();

            gs.Color = Color.FromArgb(255, 30, 30, 255);

            gs.Offset = 0.0;
            grsc.Add(gs);

            gs = new GradientStop();

            gs.Color = Color.FromArgb(255, 240, 240, 255);

            gs.Offset = 1.0;
            grsc.Add(gs);
            lgb.GradientStops = grsc;
            oRectangle.Fill = lgb;

            // The gradient rectangle is rendered into a width-by-1 bitmap, so the effect can
            // sample it as a one-row palette image.
            WriteableBitmap oWriteableBitmap1 = new WriteableBitmap(width, 1);

            oWriteableBitmap1.Render(oRectangle, null);
            oWriteableBitmap1.Invalidate();

            // The effect reads oDisplacementBitmap1 by reference. Regenerating that bitmap and
            // rendering the rectangle again is enough to animate the cloud.
            DisplacementMapFilter.YDisplacementMapEffect oEffect = new DisplacementMapFilter.YDisplacementMapEffect(true);
            oEffect.scale = 0.18f;

            oEffect.sourceImage = oWriteableBitmap1;
            oEffect.displacementImage = oDisplacementBitmap1;

            oDisplacementRectangle1 = new Rectangle();
            oDisplacementRectangle1.Effect = oEffect;
            oDisplacementRectangle1.Width = width;
            oDisplacementRectangle1.Height = height;
            oDisplacementRectangle1.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            // The rectangle's own white fill is replaced by the effect output when it is rendered
            // into the tab bitmap.
            aWriteableBitmap[0].Render(oDisplacementRectangle1, null);
            aWriteableBitmap[0].Invalidate();
            myImage1.Source = aWriteableBitmap[0];
        }

        /// <summary>
        /// Packs a non-negative double into an ARGB int. The integer part goes in the red byte, and
        /// the next two base-256 fraction digits go in green and blue. A third fraction digit goes
        /// in the alpha byte.
        /// </summary>
        private int convertDoubleToInt(double number)
        {
            // The integer part must stay within 0..255, or it spills into the alpha byte's bits.
            int alpha = (int)number;

            // Each step multiplies the leftover fraction by 256 to pull out the next byte. For
            // 80.5 the bytes are alpha-part 80, red-part 128, green-part 0 and blue-part 0.
            number = (number - alpha) * 256;

            int red = (int)number;
            number = (number - red) * 256;

            int green = (int)number;
            number = (number - green) * 256;

            int blue = (int)number;

            // Worked example: 80.5 returns (0<<24)|(80<<16)|(128<<8)|0 = 0x00508000. The call with
            // 0 returns 0, and the call with 255 returns 0x00FF0000.
            return (blue << 24) | (alpha << 16) | (red << 8) | green;
        }

        /// <summary>
        /// Builds the corona ring for tab 1. Turbulence into initBitmap displaces a 256-wide
        /// yellow-orange-white gradient into the 228-by-30 paletteBitmap. That is stretched to
        /// 456-by-60, bent into a ring by RadialMapperEffect on a clipped ellipse, then scaled from
        /// 150 to 300 pixels. The frame handler repeats the same render chain each frame.
        /// </summary>
        private void initCorona()
        {
            Rectangle gradientRectangle = new Rectangle();

            gradientRectangle.Width = 256;
            gradientRectangle.Height = 1;

            LinearGradientBrush lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.2, 0.0);
            lgb.EndPoint = new Point(1, 0);

            GradientStop gs;

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(255, 255, 255, 0);

            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.7;
            gs.Color = Color.FromArgb(255, 255, 128, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 1;

            gs.Color = Color.FromArgb(255, 255, 255, 255);

            lgb.GradientStops.Add(gs);

            gradientRectangle.Fill = lgb;

            // This WriteableBitmap constructor renders the element directly, so coronaMap is a
            // 256-by-1 strip.
            WriteableBitmap coronaMap = new WriteableBitmap(gradientRectangle, null);

            for (int i = 0; i < octaves1; i++)
            {
                aCoronaOffset[i] = new Size(0, 0);
            }

            // The same frequency, size and color arguments are passed again every frame in tab 1,
            // so changes here must be mirrored in the frame handler.
            oNoiseBlenderClass.improvedTurbulence(new Size(0.14035087719298245, 0.065), new iSize(32, 256), octaves1, 100, aCoronaOffset, aZ2, 1, 0.5f, false, Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 255, 0, 0), initBitmap);

            displacementRectangle.Width = 228;
            displacementRectangle.Height = 30;
            displacementRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            DisplacementMapFilter.YDisplacementMapEffect oEffect = new DisplacementMapFilter.YDisplacementMapEffect(true);

            oEffect.displacementImage = initBitmap;
            oEffect.sourceImage = coronaMap;
            oEffect.scale = 0.47f;

            displacementRectangle.Effect = oEffect;

            // The 228-by-30 displacementRectangle matches paletteBitmap, so the displaced gradient
            // fills it one to one.
            paletteBitmap.Render(displacementRectangle, null);
            paletteBitmap.Invalidate();

            // Doubles the palette to 456-by-60 through an ImageBrush with Stretch.Fill.
            // stretchedBitmap is the source image of the radial mapper.
            noiseRectangle.Width = 456;
            noiseRectangle.Height = 60;
            ImageBrush oTileBrush = new ImageBrush();
            oTileBrush.ImageSource = paletteBitmap;

            noiseRectangle.Fill = oTileBrush;
            noiseRectangle.Stretch = Stretch.Fill;

            // stretchedBitmap has no explicit clear before each render; the opaque fill covers it
            // fully.
            stretchedBitmap.Render(noiseRectangle, null);

            stretchedBitmap.Invalidate();

            oEllipse.Width = 150;
            oEllipse.Height = 150;

            oEllipse.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            // With EvenOdd fill, the area inside both circles (radius 42) is excluded. The clip is
            // the ring between radii 42 and 72 around (74, 74) in the 150-by-150 ellipse.
            GeometryGroup geoClip = new GeometryGroup();
            GeometryCollection colClip = new GeometryCollection();
            ImageBrush oImageBrush = new ImageBrush();

            geoClip.FillRule = FillRule.EvenOdd;

            EllipseGeometry ellipseClipping = new EllipseGeometry();
            ellipseClipping.Center = new Point(74, 74);
            ellipseClipping.RadiusX = 72;
            ellipseClipping.RadiusY = 72;
            colClip.Add(ellipseClipping);

            ellipseClipping = new EllipseGeometry();
            ellipseClipping.Center = new Point(74, 74);
            ellipseClipping.RadiusX = 42;
            ellipseClipping.RadiusY = 42;
            colClip.Add(ellipseClipping);

            geoClip.Children = colClip;

            oEllipse.Clip = geoClip;

            // The radial mapper reads stretchedBitmap, so the ring follows each frame's palette
            // once coronaBitmap is re-rendered.
            RadialMapperEffect oRadialMapperEffect = new RadialMapperEffect();

            float factor = 2.3015873f;
            oRadialMapperEffect.sourceImage = stretchedBitmap;
            // With factor 2.3015873, addLength is -0.28 * 2.3015873 * 2, about -1.289.
            oRadialMapperEffect.addLength = -0.28f * factor * 2;
            oRadialMapperEffect.scale = factor;
            oEllipse.Effect = oRadialMapperEffect;

            // Tab 1's output bitmap is created here, so initMid must run after initCorona, because
            // initMid renders into aWriteableBitmap[1].
            aWriteableBitmap[1] = new WriteableBitmap(300, 300);

            coronaBitmap = new WriteableBitmap(150, 150);

            myImage2.Source = aWriteableBitmap[1];

            coronaBitmap.Render(oEllipse, null);
            coronaBitmap.Invalidate();

            ImageBrush oTileBrush2 = new ImageBrush();
            oTileBrush2.ImageSource = coronaBitmap;

            // Scales the 150-pixel ring up to the 300-pixel output; the ring center 74 becomes
            // 148.
            coronaRectangle.Width = 300;
            coronaRectangle.Height = 300;
            coronaRectangle.Stretch = Stretch.Fill;
            coronaRectangle.Fill = oTileBrush2;

            aWriteableBitmap[1].Render(coronaRectangle, null);
            aWriteableBitmap[1].Invalidate();
        }

        /// <summary>
        /// Draws the noise globe in the corona's center. It fills three 178-by-178 coordinate maps
        /// with values packed by convertDoubleToInt, and hands them to singleNoise as x, y and z
        /// brushes with oMidEllipse as its element. The globe bitmap drawBitmap is rendered at (60,
        /// 60), so its center (149, 149) sits on the corona's center. Replaces oImprovedNoiseClass,
        /// which the frame handler then uses for the globe.
        /// </summary>
        private void initMid()
        {
            oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(100);

            // Radius 89 gives a 178-pixel diameter, matching the three coordinate maps and
            // drawBitmap.
            double radius = 89;

            oMidEllipse.Width = radius * 2;
            oMidEllipse.Height = radius * 2;

            oMidEllipse.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            EllipseGeometry geo = new EllipseGeometry();

            geo.Center = new Point(radius, radius);
            geo.RadiusX = radius;
            geo.RadiusY = radius;

            oMidEllipse.Clip = geo;

            int p = 0;

            WriteableBitmap globeMap1 = new WriteableBitmap(178, 178), globeMap2 = new WriteableBitmap(178, 178), globeMap3 = new WriteableBitmap(178, 178);

            // Walks rows (i) and columns (j) in row-major order; p is the flat pixel index into
            // all three maps.
            for (int i = 0; i < 178; i++)
            {
                double Y = i / 178.0;
                // Maps row fraction Y in [0, 1) to latitude teta = asin(1 - 2Y), from pi/2 at the
                // top row toward -pi/2 at the bottom.
                double myTeta = Math.Asin(1 - Y * 2);

                // Since i = Y * 178, this reduces to (0.5 - teta/pi) * 178. That is 0 at row 0 and
                // 89 at row 89 (teta 0), so value runs from 80 up to about 125.6.
                double latitudeRow = (0.5 - myTeta / Math.PI - Y) * 178 + i;

                double value = latitudeRow * 0.256 + 80;

                double costeta = Math.Cos(myTeta);

                for (int j = 0; j < 178; j++)
                {
                    double X = j / 178.0;

                    // Longitude from column fraction X, scaled by 1/cos(teta) so rows narrow
                    // toward the poles. Outside the sphere's silhouette the argument exceeds 1 in
                    // size, and Math.Acos returns NaN.
                    double myfi = Math.Acos((0.5 - X) / costeta * 2);

                    double z = 0;

                    // Off-sphere pixels get the extreme values: 255 right of center and 0 left of
                    // it.
                    if (Double.IsNaN(myfi))
                    {
                        z = X > 0.5 ? 255 : 0;
                    }
                    else
                    {
                        // Like the row case, this reduces to (myfi / pi) * 178. Inside the
                        // silhouette z runs from 80 to about 125.6.
                        double longitudeShift = (myfi / Math.PI - X);
                        z = (longitudeShift * 178 + j) * 0.256 + 80;
                    }

                    // globeMap1 carries x (longitude), globeMap2 carries y (latitude), and
                    // globeMap3 is all zero.
                    globeMap1.Pixels[p] = this.convertDoubleToInt(z);
                    globeMap2.Pixels[p] = this.convertDoubleToInt(value);
                    globeMap3.Pixels[p] = this.convertDoubleToInt(0);

                    p++;
                }
            }

            globeMap1.Invalidate();
            globeMap2.Invalidate();
            globeMap3.Invalidate();

            xBrush = new ImageBrush();
            xBrush.ImageSource = globeMap1;

            yBrush = new ImageBrush();
            yBrush.ImageSource = globeMap2;

            zBrush = new ImageBrush();
            zBrush.ImageSource = globeMap3;


            // The frame handler clears drawBitmap and refills it through singleNoise, then
            // re-renders drawRectangle on top of the corona.
            drawBitmap = new WriteableBitmap(178, 178);

            oImprovedNoiseClass.customUIElement = oMidEllipse;
            oImprovedNoiseClass.singleNoise(xBrush, yBrush, zBrush, new Vector3d(2500, 2500, 2500), 1, false, Color.FromArgb(255, 255, 171, 0), Color.FromArgb(255, 255, 255, 0), drawBitmap);

            drawRectangle = new Rectangle();
            drawRectangle.Width = 178;
            drawRectangle.Height = 178;

            ImageBrush oIMB = new ImageBrush();
            oIMB.ImageSource = drawBitmap;
            oIMB.Stretch = Stretch.None;
            drawRectangle.Fill = oIMB;

            // The 300-pixel output minus the 178-pixel globe leaves 122, so an offset of 60 on
            // each axis nearly centers it.
            oTranslateTransform.X = 60;
            oTranslateTransform.Y = 60;

            aWriteableBitmap[1].Render(drawRectangle, oTranslateTransform);
            aWriteableBitmap[1].Invalidate();
        }

        /// <summary>
        /// Builds the first fire. Stretched turbulence displaces a fiery gradient on
        /// drawRectangle1, and a color map turns the top 200 rows of the noise into smoke on
        /// smokeRectangle1. Each frame draws the smoke first and then the fire over it.
        /// </summary>
        private void initFire1()
        {
            aWriteableBitmap[2] = new WriteableBitmap(300, 300);

            // Replaces the array so every visit after a rebuild starts from the same (50, 50)
            // offsets.
            aFireOffset1 = new Size[3];
            aFireOffset1[0] = new Size(50, 50);
            aFireOffset1[1] = new Size(50, 50);
            aFireOffset1[2] = new Size(50, 50);

            // The x frequency 0.0865 is larger than the y frequency 0.0165, so the noise changes
            // faster across than down, giving upward streaks.
            oNoiseBlenderClass.turbulence2D(new Size(0.0865, 0.0165), 3, 100, aFireOffset1, 1, 0.5f, false, Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 255, 255, 255), noiseBitmap1);

            Rectangle gradientRectangle = new Rectangle();

            gradientRectangle.Width = 300;
            gradientRectangle.Height = 1;

            LinearGradientBrush lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.3, 0.0);
            lgb.EndPoint = new Point(1, 0);

            GradientStop gs;

            gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = Color.FromArgb(255, 255, 255, 255);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.5;
            gs.Color = Color.FromArgb(255, 255, 255, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.2;
            gs.Color = Color.FromArgb(255, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.1;
            gs.Color = Color.FromArgb(255, 255, 50, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.05;
            gs.Color = Color.FromArgb(255, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(0, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gradientRectangle.Fill = lgb;

            // The six stops run from transparent orange at 0, through red and orange, to yellow
            // and white. Starting the gradient at 0.3 keeps the left 30% of the strip at the first
            // stop's transparent color.
            WriteableBitmap gradientBitmap = new WriteableBitmap(300, 1);

            gradientBitmap.Render(gradientRectangle, null);
            gradientBitmap.Invalidate();

            // The effect keeps references to noiseBitmap1 and gradientBitmap. Later frames only
            // regenerate noiseBitmap1.
            DisplacementMapFilter.YDisplacementMapEffect oEffect = new DisplacementMapFilter.YDisplacementMapEffect(false);

            oEffect.displacementImage = noiseBitmap1;
            oEffect.sourceImage = gradientBitmap;
            oEffect.scale = 0.5f;

            drawRectangle1.Width = 300;
            drawRectangle1.Height = 300;
            drawRectangle1.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            drawRectangle1.Effect = oEffect;

            // 300 * 200 = 60000 pixels, the first 200 rows of the 300-wide bitmap; that is also
            // the full size of the smoke bitmap.
            Array.Copy(noiseBitmap1.Pixels, aWriteableBitmap[2].Pixels, 300 * 200);

            aWriteableBitmap[2].Render(drawRectangle1, null);
            aWriteableBitmap[2].Invalidate();
            myImage3.Source = aWriteableBitmap[2];

            smokeRectangle1.Width = 300;
            smokeRectangle1.Height = 200;

            // Seeds the smoke source from the same noise. The frame handler repeats this copy
            // after each regeneration.
            Array.Copy(noiseBitmap1.Pixels, smokeBitmap1.Pixels, 300 * 200);

            smokeRectangle1.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            // 256-entry smoke palette from fully transparent white to brown at alpha 100, used by
            // ColorMapEffect to color the noise.
            WriteableBitmap colorMap = new WriteableBitmap(256, 1);

            Rectangle colorRectangle = new Rectangle();

            colorRectangle.Width = 256;
            colorRectangle.Height = 1;

            lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.0, 0.0);
            lgb.EndPoint = new Point(1, 0);

            gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = Color.FromArgb(100, 100, 50, 20);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(0, 255, 255, 255);
            lgb.GradientStops.Add(gs);

            colorRectangle.Fill = lgb;

            colorMap.Render(colorRectangle, null);

            colorMap.Invalidate();

            // The color map reads smokeBitmap1 by reference, so copying new noise into it changes
            // the smoke on the next render.
            ColorMapEffect oEffect1 = new ColorMapEffect();

            oEffect1.sourceImage = smokeBitmap1;
            oEffect1.aColorBitmap = new[] { colorMap };

            smokeRectangle1.Effect = oEffect1;
        }

        /// <summary>
        /// Builds the second fire the same way as initFire1, but with equal x and y noise
        /// frequencies, the last flag set to true, and its own bitmaps and rectangles.
        /// </summary>
        private void initFire2()
        {
            aWriteableBitmap[3] = new WriteableBitmap(300, 300);

            aFireOffset2 = new Size[3];
            aFireOffset2[0] = new Size(50, 50);
            aFireOffset2[1] = new Size(50, 50);
            aFireOffset2[2] = new Size(50, 50);


            // The 0.0165 frequency on both axes gives rounder noise than initFire1's
            // 0.0865-by-0.0165.
            oNoiseBlenderClass.turbulence2D(new Size(0.0165, 0.0165), 3, 100, aFireOffset2, 1, 0.5f, true, Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 255, 255, 255), noiseBitmap2);

            Rectangle gradientRectangle = new Rectangle();

            gradientRectangle.Width = 300;
            gradientRectangle.Height = 1;

            LinearGradientBrush lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.2, 0.0);
            lgb.EndPoint = new Point(1, 0);

            GradientStop gs;

            gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = Color.FromArgb(255, 255, 255, 255);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.5;
            gs.Color = Color.FromArgb(255, 255, 255, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.2;
            gs.Color = Color.FromArgb(255, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.1;
            gs.Color = Color.FromArgb(255, 255, 50, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.05;
            gs.Color = Color.FromArgb(255, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(0, 255, 127, 0);
            lgb.GradientStops.Add(gs);

            gradientRectangle.Fill = lgb;

            WriteableBitmap gradientBitmap = new WriteableBitmap(300, 1);

            gradientBitmap.Render(gradientRectangle, null);
            gradientBitmap.Invalidate();

            DisplacementMapFilter.YDisplacementMapEffect oEffect = new DisplacementMapFilter.YDisplacementMapEffect(false);

            oEffect.displacementImage = noiseBitmap2;
            oEffect.sourceImage = gradientBitmap;
            oEffect.scale = 0.5f;

            drawRectangle2.Width = 300;
            drawRectangle2.Height = 300;
            drawRectangle2.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            drawRectangle2.Effect = oEffect;

            // Copies the first 200 rows (60000 pixels) of the noise into the output before
            // rendering.
            Array.Copy(noiseBitmap2.Pixels, aWriteableBitmap[3].Pixels, 300 * 200);

            aWriteableBitmap[3].Render(drawRectangle1, null);
            aWriteableBitmap[3].Invalidate();
            myImage4.Source = aWriteableBitmap[3];

            smokeRectangle2.Width = 300;
            smokeRectangle2.Height = 200;

            // Seeds smokeBitmap2, the source of the second smoke color map, with the top 300*200
            // noise pixels.
            Array.Copy(noiseBitmap2.Pixels, smokeBitmap2.Pixels, 300 * 200);

            smokeRectangle2.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            WriteableBitmap colorMap = new WriteableBitmap(256, 1);

            Rectangle colorRectangle = new Rectangle();

            colorRectangle.Width = 256;
            colorRectangle.Height = 1;

            lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.0, 0.0);
            lgb.EndPoint = new Point(1, 0);

            gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = Color.FromArgb(100, 100, 50, 20);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(0, 255, 255, 255);
            lgb.GradientStops.Add(gs);

            colorRectangle.Fill = lgb;

            colorMap.Render(colorRectangle, null);

            colorMap.Invalidate();

            ColorMapEffect oEffect1 = new ColorMapEffect();

            oEffect1.sourceImage = smokeBitmap2;
            oEffect1.aColorBitmap = new[] { colorMap };

            smokeRectangle2.Effect = oEffect1;
        }

        /// <summary>
        /// Copies a 256-entry (1024-byte) window of palette starting at index into block, wrapping
        /// past the end back to entry 0. An out-of-range index leaves block unchanged. Example with
        /// 1024 entries and index 900: 124 entries come from 900..1023, then 132 from 0..131.
        /// </summary>
        private void getCurrentPalette(WriteableBitmap palette, WriteableBitmap block, int index)
        {
            if (index < 0 || index >= palette.Pixels.Length)
                return;

            // index + 255 is the last entry the window needs, so this branch covers windows that
            // fit without wrapping.
            if (index + 255 < palette.Pixels.Length)
            {
                Buffer.BlockCopy(palette.Pixels, index * 4, block.Pixels, 0, 1024);
            }
            else
            {
                // len entries remain before the end; the other 256 - len come from the start of
                // the palette.
                int len = palette.Pixels.Length - index;

                Buffer.BlockCopy(palette.Pixels, index * 4, block.Pixels, 0, len * 4);
                Buffer.BlockCopy(palette.Pixels, 0, block.Pixels, len * 4, (256 - len) * 4);

            }
        }

        /// <summary>
        /// Builds the plasma tab. Random 7-octave turbulence is colored through a 256-entry window
        /// of a 1024-entry cyclic palette into backgroundMap. A 140-pixel lens displacement map
        /// then bends the patch of backgroundMap under (posX, posY). The output is the background
        /// with the lens ellipse drawn on top. Called on entering tab 4 and on a click-release over
        /// the image, so each call picks new random noise.
        /// </summary>
        private void initPlasma()
        {
            aWriteableBitmap[4] = new WriteableBitmap(300, 300);

            backgroundMap = new WriteableBitmap(300, 300);

            Rectangle gradientRectangle = new Rectangle();

            // A 1024-wide strip gives the palette 1024 entries to cycle through; the last stop's
            // color matches the first stop's, so the cycle has no seam.
            gradientRectangle.Width = 256 * 4;
            gradientRectangle.Height = 1;


            LinearGradientBrush lgb = new LinearGradientBrush();

            lgb.StartPoint = new Point(0.0, 0.0);
            lgb.EndPoint = new Point(1, 0);

            GradientStop gs;

            gs = new GradientStop();
            gs.Offset = 0;
            gs.Color = Color.FromArgb(255, 255, 0, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.25;
            gs.Color = Color.FromArgb(255, 255, 255, 255);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.5;
            gs.Color = Color.FromArgb(255, 0, 0, 255);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.625;
            gs.Color = Color.FromArgb(255, 0, 255, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.75;
            gs.Color = Color.FromArgb(255, 255, 255, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.8;
            gs.Color = Color.FromArgb(255, 255, 0, 0);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 0.9;
            gs.Color = Color.FromArgb(255, 255, 0, 255);
            lgb.GradientStops.Add(gs);

            gs = new GradientStop();
            gs.Offset = 1;
            gs.Color = Color.FromArgb(255, 255, 0, 0);
            lgb.GradientStops.Add(gs);

            gradientRectangle.Fill = lgb;


            // Rendering the rectangle directly makes colorMap 1024 by 1, which the 1024-based
            // wraparound below relies on.
            colorMap = new WriteableBitmap(gradientRectangle, null);

            currentMap = new WriteableBitmap(256, 1);

            // Windows starting past 768 would overrun entry 1023, so they are split. For
            // paletteIndex 800, entries 800..1023 (224) come first, then 0..31 (32). At exactly
            // 768, the 256 entries fit.
            if (paletteIndex > 768)
            {
                Buffer.BlockCopy(colorMap.Pixels, (paletteIndex) * 4, currentMap.Pixels, 0, (1024 - paletteIndex) * 4);
                Buffer.BlockCopy(colorMap.Pixels, 0, currentMap.Pixels, (1024 - paletteIndex) * 4, (256 - (1024 - paletteIndex)) * 4);
            }
            else
            {
                Buffer.BlockCopy(colorMap.Pixels, (paletteIndex) * 4, currentMap.Pixels, 0, 1024);
            }

            // A fresh Random is seeded here on each call, so each rebuild gives new offsets and
            // frequency.
            WriteableBitmap temp = new WriteableBitmap(300, 300);
            Random random = new Random();
            Size[] offset = new Size[7];

            for (int i = 0; i < 7; i++)
            {
                offset[i] = new Size(random.NextDouble(), random.NextDouble());
            }

            // factor is between 2 and 13.
            int factor = 2 + random.Next() % 12;

            // For factor 5 the frequency is 5/300, about 0.0167 per pixel on both axes, and the
            // same factor is passed as the iSize.
            oNoiseBlenderClass.turbulence2D(new Size(1.0 * factor / 300, 1.0 * factor / 300), new iSize(factor, factor), 7, offset, 1, 0.5f, false, Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 255, 255, 255), temp);

            paletteRectangle.Width = 300;
            paletteRectangle.Height = 300;

            paletteRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            // The color map reads currentMap by reference, so changing its pixels and re-rendering
            // paletteRectangle recolors the plasma without new noise.
            ColorMapEffect oEffect = new ColorMapEffect();

            oEffect.aColorBitmap = new[] { currentMap };
            oEffect.sourceImage = temp;

            paletteRectangle.Effect = oEffect;

            backgroundMap.Render(paletteRectangle, null);

            backgroundMap.Invalidate();

            // inverColor and b shape the lens bulge, and power 0.5 makes r equal to the squared
            // distance squared (distance to the fourth power).
            double radius = 70;
            diameter = (int)radius * 2;
            double inverColor = 2;
            double b = 0.7;
            double power = 0.5;

            int p = 0;

            WriteableBitmap lens = new WriteableBitmap(diameter, diameter);

            // Builds a displacement map with the x shift in the red byte and the y shift in the
            // green byte, both centered on 128.
            for (int y = 0; y < diameter; y++)
            {
                double dy = (y - radius) / radius;

                for (int x = 0; x < diameter; x++)
                {
                    double dx = (x - radius) / radius;

                    // dx and dy are normalized to -1..1. With power 0.5, r is (dx² + dy²)², which
                    // is 1 exactly on the lens circle.
                    double r = Math.Pow(dx * dx + dy * dy, 1.0 / power);

                    // Inside the circle the shift is radius * d * ((0.7r + 1)/2 - 1). At the
                    // center it gives 128. At the right edge (dx 1, r 1) it is round(70 * -0.15) +
                    // 128 = -10 + 128 = 118. At dx 0.5 (r 0.0625) it is round(-16.73) + 128 = 111.
                    if (r <= 1)
                    {
                        int xx = (int)Math.Round(radius * dx * ((b * r + 1) / inverColor - 1)) + 128;
                        int yy = (int)Math.Round(radius * dy * ((b * r + 1) / inverColor - 1)) + 128;

                        // Opaque alpha; xx lands in the red byte and yy in the green byte.
                        lens.Pixels[p] = unchecked((int)(0xff000000) | (xx << 16) | (yy << 8));
                    }
                    else
                    {
                        // Outside the circle red and green are both 128, the same value the center
                        // gets.
                        lens.Pixels[p] = unchecked((int)0xff808000);
                    }

                    p++;
                }
            }

            lens.Invalidate();

            // Copies the diameter-square patch under the lens row by row: source byte offset
            // 300*(posY+i)*4 + posX*4, and each row is diameter*4 bytes. posX + diameter and posY
            // + diameter must stay within 300.
            areaMap = new WriteableBitmap(diameter, diameter);

            for (int i = 0; i < diameter; i++)
            {
                Buffer.BlockCopy(backgroundMap.Pixels, 300 * (i + posY) * 4 + posX * 4, areaMap.Pixels, diameter * i * 4, diameter * 4);
            }

            // The lens effect bends areaMap by the lens map, and the circular clip keeps only the
            // lens disc.
            DisplacementMapFilter.DisplacementMapEffect oEffect1 = new DisplacementMapFilter.DisplacementMapEffect(false);

            oEffect1.displacementImage = lens;
            oEffect1.scaleXY = new Size(1, 1);
            oEffect1.sourceImage = areaMap;

            drawEllipse.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            drawEllipse.Width = diameter;
            drawEllipse.Height = diameter;
            drawEllipse.Effect = oEffect1;

            EllipseGeometry geoClip = new EllipseGeometry();

            geoClip.Center = new Point(radius, radius);
            geoClip.RadiusX = radius;
            geoClip.RadiusY = radius;
            drawEllipse.Clip = geoClip;


            // The lens is drawn at its patch's own position, so the bent patch sits over the part
            // of the background it was copied from.
            lensTranslate.X = posX;
            lensTranslate.Y = posY;

            // 360000 bytes = 300 * 300 * 4, the whole background copied into the output before the
            // lens is drawn over it.
            Buffer.BlockCopy(backgroundMap.Pixels, 0, aWriteableBitmap[4].Pixels, 0, 360000);

            aWriteableBitmap[4].Invalidate();

            aWriteableBitmap[4].Render(drawEllipse, lensTranslate);
            aWriteableBitmap[4].Invalidate();

            myImage5.Source = aWriteableBitmap[4];
        }

        /// <summary>
        /// Only the cloud is set up on load; case 0 of the frame handler has no null check of its
        /// own and relies on this.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.initCloud();
        }

        /// <summary>
        /// Runs on every rendered frame, up to the 20 fps cap, and updates only the selected tab.
        /// Tabs 1 to 4 build themselves the first time their bitmap is found null. Tabs 1, 2 and 4
        /// skip their update on that first frame, while tab 3 goes straight on to it.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (!pause)
            {
                switch (currentSelected)
                {
                    // The cloud update shifts octave offsets and z values, then regenerates
                    // oDisplacementBitmap1 and re-renders the rectangle whose effect reads it.
                    case 0:

                        // Per-frame drift: widths of octaves 0 to 2 grow by 2, 1.5 and 0.75.
                        // Heights of octaves 1 to 3 grow by 1, 0.5 and 0.25. Octave 0's height and
                        // octave 3's width stay put.
                        aCloudsOffset[0].Width += 2;
                        aCloudsOffset[1].Width += 2 * 0.75;
                        aCloudsOffset[2].Width += 0.75;

                        aCloudsOffset[1].Height += 4 / 4.0;
                        aCloudsOffset[2].Height += 4 / 8.0;
                        aCloudsOffset[3].Height += 4 / 16.0;

                        // Octave i uses scale 2^i, which sets both the z step and the wrap length
                        // below.
                        for (int i = 0; i < octaves1; i++)
                        {
                            double factor = Math.Pow(2, i);

                            // Octave 0 keeps z at 0. Octaves 1 to 3 move by 0.08, 0.16 and 0.32
                            // per frame and wrap by 256.
                            if (i != 0)
                            {
                                aZ1[i] = (float)(aZ1[i] + z1 * factor);

                                if (aZ1[i] > 256)
                                {
                                    aZ1[i] = aZ1[i] - 256;
                                }
                            }

                            // An offset wraps after 256 / (2^i * 0.0195) pixels: about 13128 for
                            // octave 0 and 6564 for octave 1.
                            if (aCloudsOffset[i].Width > 256 / (factor * freqXY1.Width))
                            {
                                aCloudsOffset[i].Width -= 256 / (factor * freqXY1.Width);
                            }

                            if (aCloudsOffset[i].Height > 256 / (factor * freqXY1.Height))
                            {
                                aCloudsOffset[i].Height -= 256 / (factor * freqXY1.Height);
                            }
                        }

                        // Cleared before the call, so this turbulence call runs with no custom
                        // element set.
                        oNoiseBlenderClass.customUIElement = null;

                        oNoiseBlenderClass.improvedTurbulence(freqXY1, octaves1, 100, aCloudsOffset, aZ1, 1, 0.5f, true, Color.FromArgb(255, 0, 255, 255), Color.FromArgb(255, 255, 255, 255), oDisplacementBitmap1);

                        aWriteableBitmap[0].Render(oDisplacementRectangle1, null);
                        aWriteableBitmap[0].Invalidate();

                        break;
                    case 1:

                        // First visit: initCorona must come before initMid because it creates
                        // aWriteableBitmap[1].
                        if (aWriteableBitmap[1] == null)
                        {
                            this.initCorona();
                            this.initMid();
                            break;
                        }

                        // Each corona octave moves its y offset down by 1 per frame and wraps back
                        // up by a fixed amount when it goes negative. Its z advances by 0.02 * 2^i
                        // (0.02, 0.04, 0.08, 0.16) and wraps at 256.
                        for (int i = 0; i < octaves1; i++)
                        {
                            double offset = aCoronaOffset[i].Height;
                            double factor = Math.Pow(2, i);

                            offset--;

                            if (offset < 0)
                            {
                                offset += 3938.461538461538;
                            }

                            aCoronaOffset[i].Height = offset;

                            aZ2[i] = (float)(aZ2[i] + z2 * factor);

                            if (aZ2[i] > 256)
                            {
                                aZ2[i] = aZ2[i] - 256;
                            }
                        }

                        // Rebuilds the corona in the same order as initCorona: noise, displaced
                        // palette, stretched palette, ring, then scaled ring in the output.
                        oNoiseBlenderClass.improvedTurbulence(new Size(0.14035087719298245, 0.065), new iSize(32, 256), octaves1, 100, aCoronaOffset, aZ2, 1, 0.5f, false, Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 255, 0, 0), initBitmap);

                        paletteBitmap.Render(displacementRectangle, null);
                        paletteBitmap.Invalidate();

                        stretchedBitmap.Render(noiseRectangle, null);
                        stretchedBitmap.Invalidate();

                        // Cleared first because the ring is clipped and leaves the rest of each
                        // bitmap untouched by the render.
                        Array.Clear(coronaBitmap.Pixels, 0, coronaBitmap.Pixels.Length);

                        coronaBitmap.Render(oEllipse, null);
                        coronaBitmap.Invalidate();

                        Array.Clear(aWriteableBitmap[1].Pixels, 0, aWriteableBitmap[1].Pixels.Length);

                        aWriteableBitmap[1].Render(coronaRectangle, null);
                        aWriteableBitmap[1].Invalidate();

                        // Globe noise drifts 0.06 per frame in x and 0.04 in z around the base
                        // point (2500, 2500, 2500), each offset wrapping at 256.
                        coreZ += 0.04f;
                        coreX += 0.06f;

                        if (coreZ > 256)
                        {
                            coreZ -= 256;
                        }

                        if (coreX > 256)
                        {
                            coreX -= 256;
                        }

                        // drawBitmap is cleared so singleNoise writes into an empty bitmap, then
                        // the globe is drawn over the ring at the (60, 60) translation.
                        Array.Clear(drawBitmap.Pixels, 0, drawBitmap.Pixels.Length);

                        oImprovedNoiseClass.singleNoise(xBrush, yBrush, zBrush, new Vector3d(2500 + coreX, 2500, 2500 + coreZ), 1, false, Color.FromArgb(255, 255, 171, 0), Color.FromArgb(255, 255, 255, 0), drawBitmap);

                        aWriteableBitmap[1].Render(drawRectangle, oTranslateTransform);

                        aWriteableBitmap[1].Invalidate();

                        break;
                    case 2:
                        // First visit builds fire 1 and shows its initial frame.
                        if (aWriteableBitmap[2] == null)
                        {
                            this.initFire1();
                            break;
                        }

                        // Fire octaves scroll downward in noise space by 8..10, 3..4 and 1.5..2
                        // units per frame, with random jitter; smaller steps go to the finer
                        // octaves.
                        aFireOffset1[0].Height += 8 + oRandom.NextDouble() * 2;
                        aFireOffset1[1].Height += 3 + oRandom.NextDouble() * 1;
                        aFireOffset1[2].Height += 1.5 + oRandom.NextDouble() * 0.5;

                        // Wrap lengths are divided by 2^i, so octave 1 wraps at half octave 0's
                        // length and octave 2 at a quarter.
                        for (int i = 0; i < octaves1 - 1; i++)
                        {
                            double factor = Math.Pow(2, i);

                            if (aFireOffset1[i].Width > 2959.5375722543354 / factor)
                            {
                                aFireOffset1[i].Width -= 2959.5375722543354 / factor;
                            }

                            if (aFireOffset1[i].Height > 15515.151515151514 / factor)
                            {
                                aFireOffset1[i].Height -= 15515.151515151514 / factor;
                            }
                        }

                        // Both bitmaps are cleared so the new noise and the renders start from
                        // empty pixels.
                        Array.Clear(noiseBitmap1.Pixels, 0, noiseBitmap1.Pixels.Length);
                        Array.Clear(aWriteableBitmap[2].Pixels, 0, aWriteableBitmap[2].Pixels.Length);

                        oNoiseBlenderClass.customUIElement = null;

                        // Alpha 130 on both end colors makes the per-frame noise partly
                        // see-through, unlike the opaque noise from initFire1.
                        oNoiseBlenderClass.turbulence2D(new Size(0.0865, 0.0165), 3, 100, aFireOffset1, 1, 0.5f, false, Color.FromArgb(130, 0, 0, 0), Color.FromArgb(130, 255, 255, 255), noiseBitmap1);

                        // Feeds the new noise to the smoke color map before it renders.
                        Array.Copy(noiseBitmap1.Pixels, smokeBitmap1.Pixels, 300 * 200);

                        // Smoke is drawn first so the fire rectangle lands on top of it.
                        aWriteableBitmap[2].Render(smokeRectangle1, null);
                        aWriteableBitmap[2].Render(drawRectangle1, null);

                        aWriteableBitmap[2].Invalidate();

                        break;
                    case 3:
                        // No break after initialization, so the first frame of tab 3 both builds
                        // and advances the fire.
                        if (aWriteableBitmap[3] == null)
                        {
                            this.initFire2();
                        }

                        // Each fire 2 octave's x offset wanders by a random step in [-1, 1),
                        // [-0.5, 0.5) or [-0.25, 0.25). Negative results wrap up by the octave's
                        // wrap length, which halves for each octave.
                        double newWidth = aFireOffset2[0].Width + oRandom.NextDouble() * 2 - 1;
                        aFireOffset2[0].Width = newWidth < 0 ? newWidth + 15515.151515151514 : newWidth;

                        newWidth = aFireOffset2[1].Width + oRandom.NextDouble() * 1 - 0.5;
                        aFireOffset2[1].Width = newWidth < 0 ? newWidth + 15515.151515151514 / 2 : newWidth;

                        newWidth = aFireOffset2[2].Width + oRandom.NextDouble() * 0.5 - 0.25;
                        aFireOffset2[2].Width = newWidth < 0 ? newWidth + 15515.151515151514 / 4 : newWidth;

                        aFireOffset2[0].Height += 8 + oRandom.NextDouble() * 2;
                        aFireOffset2[1].Height += 3 + oRandom.NextDouble() * 1;
                        aFireOffset2[2].Height += 1.5 + oRandom.NextDouble() * 0.5;

                        // Same wrap lengths on both axes, because fire 2 uses the same 0.0165
                        // frequency in x and y.
                        for (int i = 0; i < octaves1 - 1; i++)
                        {
                            double factor = Math.Pow(2, i);

                            if (aFireOffset2[i].Width > 15515.151515151514 / factor)
                            {
                                aFireOffset2[i].Width -= 15515.151515151514 / factor;
                            }

                            if (aFireOffset2[i].Height > 15515.151515151514 / factor)
                            {
                                aFireOffset2[i].Height -= 15515.151515151514 / factor;
                            }
                        }

                        Array.Clear(noiseBitmap2.Pixels, 0, noiseBitmap2.Pixels.Length);
                        Array.Clear(aWriteableBitmap[3].Pixels, 0, aWriteableBitmap[3].Pixels.Length);

                        oNoiseBlenderClass.customUIElement = null;

                        // Same call as in initFire2, apart from alpha 130 on both end colors.
                        oNoiseBlenderClass.turbulence2D(new Size(0.0165, 0.0165), 3, 100, aFireOffset2, 1, 0.5f, true, Color.FromArgb(130, 0, 0, 0), Color.FromArgb(130, 255, 255, 255), noiseBitmap2);

                        Array.Copy(noiseBitmap2.Pixels, smokeBitmap2.Pixels, 300 * 200);

                        aWriteableBitmap[3].Render(smokeRectangle2, null);
                        aWriteableBitmap[3].Render(drawRectangle2, null);

                        aWriteableBitmap[3].Invalidate();

                        break;
                    case 4:

                        // Rebuilt on every entry into tab 4, not just the first one, because
                        // b4selected still holds the old tab on that frame.
                        if (aWriteableBitmap[4] == null || b4selected != currentSelected)
                        {
                            this.initPlasma();
                            break;
                        }

                        // Rotates the palette by 2 entries per frame, wrapping at 1024, so a full
                        // cycle takes 512 frames.
                        paletteIndex += 2;

                        if (paletteIndex > 1023)
                            paletteIndex -= 1024;

                        // Same split as in initPlasma: a window starting past 768 takes its tail
                        // from the start of colorMap.
                        if (paletteIndex > 768)
                        {
                            Buffer.BlockCopy(colorMap.Pixels, paletteIndex * 4, currentMap.Pixels, 0, (1024 - paletteIndex) * 4);
                            Buffer.BlockCopy(colorMap.Pixels, 0, currentMap.Pixels, (1024 - paletteIndex) * 4, (256 - (1024 - paletteIndex)) * 4);
                        }
                        else
                        {
                            Buffer.BlockCopy(colorMap.Pixels, paletteIndex * 4, currentMap.Pixels, 0, 1024);
                        }

                        currentMap.Invalidate();

                        // Re-renders the color-mapped noise with the rotated window; the noise
                        // bitmap itself is unchanged.
                        backgroundMap.Render(paletteRectangle, null);
                        backgroundMap.Invalidate();

                        Buffer.BlockCopy(colorMap.Pixels, 1024, currentMap.Pixels, 0, 1024);

                        // Moves the lens and then toggles deltaX between 3 and 4 (or -3 and -4),
                        // giving an average x speed of 3.5.
                        posX += deltaX;
                        posY += deltaY;

                        if (deltaX == 3)
                        {
                            deltaX = 4;
                        }
                        else if (deltaX == 4)
                        {
                            deltaX = 3;
                        }
                        else if (deltaX == -3)
                        {
                            deltaX = -4;
                        }
                        else
                        {
                            deltaX = -3;
                        }

                        // Checks the next step's position, so the following frame's move keeps 0
                        // <= posX and posX + diameter < 300; a lens of 140 keeps posX at 159 or
                        // below. Sign flips here bounce the lens off the edges.
                        if (posX + deltaX < 0 || posX + diameter + deltaX >= 300)
                        {
                            deltaX = -deltaX;
                        }

                        if (posY + deltaY < 0 || posY + diameter + deltaY >= 300)
                        {
                            deltaY = -deltaY;
                        }

                        // Takes the new patch under the lens for the lens effect, using the same
                        // row copy as initPlasma.
                        for (int i = 0; i < diameter; i++)
                        {
                            Buffer.BlockCopy(backgroundMap.Pixels, 300 * (i + posY) * 4 + posX * 4, areaMap.Pixels, diameter * i * 4, diameter * 4);
                        }

                        lensTranslate.X = posX;
                        lensTranslate.Y = posY;

                        // Redraws the full background (360000 bytes) before the lens, so no trace
                        // of the lens's old position remains.
                        Buffer.BlockCopy(backgroundMap.Pixels, 0, aWriteableBitmap[4].Pixels, 0, 360000);

                        aWriteableBitmap[4].Invalidate();
                        aWriteableBitmap[4].Render(drawEllipse, lensTranslate);
                        aWriteableBitmap[4].Invalidate();

                        break;
                }
            }

            // Updated even while paused, so tab 4 rebuilds only on the frame the tab actually
            // changes.
            b4selected = currentSelected;
        }

        /// <summary>
        /// Sets only currentSelected; the frame handler's null checks and the tab 4 comparison take
        /// care of setup.
        /// </summary>
        private void myTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.currentSelected = ((TabControl)sender).SelectedIndex;
        }

        /// <summary>
        /// The button's caption holds the state: "Pause" means running, so a click stops updates
        /// and shows "Play", and a click on "Play" restarts them.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (playButton.Content.Equals("Pause"))
            {
                playButton.Content = "Play";
                pause = true;
            }
            else
            {
                playButton.Content = "Pause";
                pause = false;
            }
        }

        /// <summary>
        /// Marks a press that began on the plasma image.
        /// </summary>
        private void myImage5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isPlasmaClicked = true;
        }

        /// <summary>
        /// A release after a press on the image regenerates the plasma with new random noise and
        /// clears the mark.
        /// </summary>
        private void myImage5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isPlasmaClicked)
            {
                this.initPlasma();

                isPlasmaClicked = false;
            }
        }
    }
}
