using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using PerlinProject.SphereMapping;
using System.Windows.Media.Imaging;
using PerlinNoiseShader.NoiseBlender;
using System.Windows.Controls.Primitives;
using PerlinProject.Themes;
using PerlinNoiseShader;
using PerlinNoiseShader.ImprovedNoise;

namespace PerlinProject
{
    public partial class MainPage : UserControl
    {   
        /// <summary>
        /// Set to the selected tab index on button down and back to -1 on button up or when the
        /// pointer leaves; MouseMove rotates only while it is not -1.
        /// </summary>
        private int mouseClicked = -1;  // Which one of the five sphere we have clicked -1 means no one
        private int currentSelected = 0; // Which is the currently select sphere through the tabs

        private Point[] oldPoint = new Point[5];   // Past location of the mouse (we need this for the rotation mapping)
        private Point[] newPoint = new Point[5];   // Current location of the mouse

        private WriteableBitmap xPlane;     // Sphere mapping plane containing the x noise information
        private WriteableBitmap yPlane;     //                    "		        "     the y noise plane
        private WriteableBitmap zPlane;     // 	                  "		        "     the z noise plane

        private Ellipse[] aEllipse = new Ellipse[5];    // abstract let me avoid repating the init procedure for the spheres cause we have 5

        private WriteableBitmap[] aWriteableBitmap = new WriteableBitmap[5]; // The shaded sphere content
        private WriteableBitmap[] aWriteableBitmap2 = new WriteableBitmap[5];// The flattend sphere map noise content

        private WriteableBitmap oClearBitmap;   // Useful for cleaning the sphere once a rotation occurred. we should be helping the GC here!

        private ImageBrush xBrush;  // The image brushed created by using the xPlane as source
        private ImageBrush yBrush;  // All the min brushes are created by using the x,y,z plane as sources
        private ImageBrush zBrush;

        private WriteableBitmap oLightMap;  // The light map used to lit the shaded sphere
        private ImageBrush oLightMapBrush = new ImageBrush();   // Here there is the source brush for this lightMap

        private int diameter;   // The diameter of how big is the sphere mapping planes are
        private int diameter2 = 220;    // The diameter of how big the spheres are
        private double radius;  // Radius of the planes
        private double radius2; // Radius of the spheres

        private Matrix3d[] aSavedMatrix = new Matrix3d[5];  // Is where all the rotation information are saved
        private Matrix3d oMatrix3d = new Matrix3d();        // Used to compute trackball mapping

        // Here we store each effect for the 5 spheres
        private SphereMappingEffect[] aSphereMappingEffect = new SphereMappingEffect[5];
        private SphereMappingLightEffect[] aSphereMappingLightEffect = new SphereMappingLightEffect[5];

        // Pointer to the rendered WritableBitmap
        private Image[] aImage = new Image[5];

        public MainPage()
        {
            // Initialization
            for (int i = 0; i < 5; i++)
            {
                oldPoint[i] = new Point();
                newPoint[i] = new Point();
                aSavedMatrix[i] = new Matrix3d();
                aEllipse[i] = new Ellipse();
            }

            InitializeComponent();
        }

        // This method basically transform a double into a Byte[4] accordingly to the convention
        int convertDoubleToInt(double number)
        {
            // Packs a non-negative value below 256 into four bytes, one base-256 digit each:
            // integer part to blue, then green, red and alpha take successive fractional digits.
            // Example: 1.5 gives blue 1, green 128, red 0, alpha 0, so 0x00018000.
            int iBlue = (int)number;
            number -= iBlue;
            number *= 256;
            int iGreen = (int)number;
            number -= iGreen;
            number *= 256;
            int iRed = (int)number;
            number -= iRed;
            number *= 256;
            int iAlpha = (int)number;

            // Alpha sits in the top byte, so a value whose third fractional digit is 128 or more
            // sets the sign bit of the int.
            return ((iAlpha << 24) | (iBlue << 16) | (iGreen << 8) | (iRed));
        }

        // This method computes the rotation when we move with the pointer over the sphere
        Vector3d trackBallMapping(Point p)
        {
            // The centre is taken as (320, 240), the middle of the 640x480 control, because
            // positions come from GetPosition(null) and not from the sphere image.
            double x = 320 - p.X;
            double y = 240 - p.Y;

            // 3.072e+08 is the squared trackball radius; z2 = r^2 - x^2 - y^2 lifts the point onto
            // that ball. Points outside it clamp z to 0 instead of giving NaN from Sqrt.
            double z2 = 3.072e+08 - x * x - y * y;

            double z = z2 > 0 ? Math.Sqrt(z2) : 0;

            return new Vector3d(x, y, z);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Mapping planes are twice the sphere size: diameter 440, radius 220, radius2 110, so
            // each plane is 880 x 440 pixels.
            diameter = 2 * diameter2;
            radius = diameter / 2;
            radius2 = diameter2 / 2;

            aWriteableBitmap2[0] = new WriteableBitmap(2 * diameter, diameter);

            xPlane = new WriteableBitmap(2 * diameter, diameter);
            yPlane = new WriteableBitmap(2 * diameter, diameter);
            zPlane = new WriteableBitmap(2 * diameter, diameter);

            int offset = 0;

            // 0.0265 * 220 / 440 = 0.01325; times radius 220 gives about 2.9, so every coordinate
            // plus that offset lies in 0..5.8. That keeps the input to convertDoubleToInt
            // non-negative and below 256.
            double radius3 = 0.0265 * diameter2 / diameter; // With this factor i make the sphere approach the shape of a real sphere.

            int c = 0;
            int p1 = 0;
            double latitude, longitude;
            double x, y, z;

            // For every pixel we build a vector that goes from the center of the sphere to the external
            // shape (we basically create the so called sphere mapping) and we store it into the plane
            for (p1 = 0; p1 < diameter; p1++)
            {
                for (c = 0; c < 2 * diameter; c++)
                {

                    // Columns sweep 0..2*PI around the equator; rows sweep -PI/2..+PI/2 from pole
                    // to pole, which is why the plane is twice as wide as it is tall.
                    latitude = 2 * Math.PI * c / (diameter * 2.0);
                    longitude = Math.PI * (p1 - radius) / (diameter);

                    x = radius3 * radius * Math.Cos(longitude) * Math.Cos(latitude);
                    y = radius3 * radius * Math.Cos(longitude) * Math.Sin(latitude);
                    z = radius3 * radius * Math.Sin(longitude);

                    // The offset shifts -R..R to 0..2R, so the packing only ever sees non-negative
                    // numbers.
                    xPlane.Pixels[offset] = convertDoubleToInt(x + radius3 * radius);
                    yPlane.Pixels[offset] = convertDoubleToInt(y + radius3 * radius);
                    zPlane.Pixels[offset] = convertDoubleToInt(z + radius3 * radius);

                    offset++;
                }
            }


            oClearBitmap = new WriteableBitmap(diameter2, diameter2);

            // Invalidate is needed after writing Pixels directly, or the brushes would sample
            // stale content.
            xPlane.Invalidate();
            yPlane.Invalidate();
            zPlane.Invalidate();

            xBrush = new ImageBrush();
            yBrush = new ImageBrush();
            zBrush = new ImageBrush();

            xBrush.ImageSource = xPlane;
            yBrush.ImageSource = yPlane;
            zBrush.ImageSource = zPlane;


            for (int i = 0; i < 5; i++)
            {
                EllipseGeometry oEllipseGeometry = new EllipseGeometry();
                oEllipseGeometry.Center = new Point(radius2, radius2);
                oEllipseGeometry.RadiusX = radius2;
                oEllipseGeometry.RadiusY = radius2;

                aEllipse[i].Clip = oEllipseGeometry;
                aEllipse[i].Width = diameter2;
                aEllipse[i].Height = diameter2;
                aEllipse[i].Fill = new SolidColorBrush(Colors.Red);
                aEllipse[i].StrokeThickness = 0;
            }

            ImprovedNoiseClass oImprovedNoiseClass = new ImprovedNoiseClass();

            // We build the standard Perlin Noise
            oImprovedNoiseClass.singleNoise(xBrush, yBrush, zBrush, new Vector3d(5000, 5000, 5000), 1, false, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[0]);
            aWriteableBitmap[0] = new WriteableBitmap(diameter2, diameter2);

            // This matrix is used to talk with the effect (we create a transformation matrix with this matrix)
            oMatrix3d.fromAngleAxis(0, new Vector3d(1, 0, 0));
            // Angle 0 produces the identity rotation, so every saved matrix begins as the identity
            // before any drag.
            for (int i = 0; i < 5; i++)
                aSavedMatrix[i] = oMatrix3d.mult(aSavedMatrix[i]);

            // Now build the lightmap for this new shaded sphere 
            oLightMap = new WriteableBitmap(diameter2, diameter2);
            // The light map is rendered once from sphere 0's ellipse and shared through
            // oLightMapBrush by all five light effects.
            SphereLightEffect oSphereLightEffect = new SphereLightEffect();
            oSphereLightEffect.difLight = Color.FromArgb(255, 76, 76, 76);
            oSphereLightEffect.specLight = Color.FromArgb(255, 35, 35, 35);
            oSphereLightEffect.specular = 8;
            oSphereLightEffect.lightDirection = new Vector3d(1, -1, 1).normalize();

            aEllipse[0].Effect = oSphereLightEffect;
            // Render uses the ellipse with SphereLightEffect still attached; the effect is swapped
            // only after the light map has been captured.
            oLightMap.Render(aEllipse[0], null);  // Render the lit ellipse into the lightMap
            oLightMap.Invalidate(); // This is se we can update the graphics


            oLightMapBrush.ImageSource = oLightMap;    // We take the imageSource of the  lightMap
            ImageBrush oImageBrush = new ImageBrush();
            oImageBrush.ImageSource = aWriteableBitmap2[0];

            // Now we build the lightPixel Shader effect 
            aSphereMappingLightEffect[0] = new SphereMappingLightEffect();
            aSphereMappingLightEffect[0].rotMatrix = aSavedMatrix[0];
            aSphereMappingLightEffect[0].sourceBrush = oImageBrush;
            aSphereMappingLightEffect[0].lightBrush = oLightMapBrush;

            // This is for the standard no light shader
            aSphereMappingEffect[0] = new SphereMappingEffect();
            aSphereMappingEffect[0].rotMatrix = aSavedMatrix[0];
            aSphereMappingEffect[0].sourceBrush = oImageBrush;

            // Sphere 0 begins lit, matching the check box that starts checked in XAML.
            aEllipse[0].Effect = aSphereMappingLightEffect[0]; // zero cause we do want to render light effect

            // Now we are done 
            // We render the ellipse with the effect into our shaded sphere Bitmap1
            aWriteableBitmap[0].Render(aEllipse[0], null);
            aWriteableBitmap[0].Invalidate();
            myImage1.Source = aWriteableBitmap[0];   // We finally set the resulting bitmap into an image control to see it :)

            // aImage is filled last, so the selection handler needs Loaded to have run before it
            // indexes into it.
            aImage[0] = myImage1;
            aImage[1] = myImage2;
            aImage[2] = myImage3;
            aImage[3] = myImage4;
            aImage[4] = myImage5;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseClicked != -1)
            {
                // Positions are relative to the root, in the same frame trackBallMapping centres
                // on.
                newPoint[currentSelected] = e.GetPosition(null);

                Vector3d oldV = trackBallMapping(oldPoint[currentSelected]);
                Vector3d newV = trackBallMapping(newPoint[currentSelected]);


                // The rotation axis is perpendicular to both trackball vectors; if they are equal
                // the axis is zero.
                Vector3d n = oldV.cross(newV);


                // The angle is the pointer travel in pixels, taken as degrees: a 10 pixel drag
                // turns about 10 degrees.
                double len = Math.Sqrt((newPoint[currentSelected].X - oldPoint[currentSelected].X) * (newPoint[currentSelected].X - oldPoint[currentSelected].X) + (newPoint[currentSelected].Y - oldPoint[currentSelected].Y) * (newPoint[currentSelected].Y - oldPoint[currentSelected].Y));


                oMatrix3d.fromAngleAxis(len * Math.PI / 180, n);
                // The step rotation is folded into the saved matrix on each move, so both shaders
                // stay in step with it.
                aSavedMatrix[currentSelected] = aSavedMatrix[currentSelected].mult(oMatrix3d);
                aSphereMappingEffect[currentSelected].rotMatrix = aSavedMatrix[currentSelected];
                aSphereMappingLightEffect[currentSelected].rotMatrix = aSavedMatrix[currentSelected];

                //clean first and then rerender
                oClearBitmap.Pixels.CopyTo(aWriteableBitmap[currentSelected].Pixels, 0);

                aWriteableBitmap[currentSelected].Render(aEllipse[currentSelected], null);
                aWriteableBitmap[currentSelected].Invalidate();


                // The next move is measured from this point, so each step covers only the latest
                // movement.
                oldPoint[currentSelected].X = newPoint[currentSelected].X;
                oldPoint[currentSelected].Y = newPoint[currentSelected].Y;
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click anywhere on the page starts a drag on whichever tab is selected.
            mouseClicked = currentSelected;
            oldPoint[currentSelected] = e.GetPosition(null);
            newPoint[currentSelected] = e.GetPosition(null);
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each move has already folded its step into the saved matrix, so the drag just ends.
            mouseClicked = -1;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseClicked = -1;
        }

        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Before an empty tab is shown, its Perlin noise has to be built in memory and rendered
            currentSelected = ((TabControl)sender).SelectedIndex;
            // Tab 0 is built in Loaded; the others are built the first time they are shown and
            // then kept, so this runs once for each.
            if (aWriteableBitmap[currentSelected] == null && currentSelected > 0)
            {
                Cursor = Cursors.Wait;
                aWriteableBitmap[currentSelected] = new WriteableBitmap(diameter2, diameter2);
                aWriteableBitmap2[currentSelected] = new WriteableBitmap(2 * diameter, diameter);

                switch (currentSelected)
                {
                    case 1:
                        ImprovedNoiseClass oImprovedNoiseClass = new ImprovedNoiseClass();
                        oImprovedNoiseClass.singleNoise(xBrush, yBrush, zBrush, new Vector3d(5000, 5000, 5000), 1, true, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[currentSelected]);
                        break;
                    case 2:
                        NoiseBlenderClass oNoiseBlenderClass = new NoiseBlenderClass();
                        int octaves = 6;
                        Vector3d[] orig = new Vector3d[octaves];
                        float[] weight = new float[octaves];
                        Vector3d[] freq = new Vector3d[octaves];
                        float weight2 = 1;
                        float freq2 = 1;
                        // Octave m uses frequency 2^m and weight 1/2^m, that is 1, 2, 4 ... 32
                        // against 1, 0.5 ... 0.03125.
                        for (int m = 0; m < octaves; m++)
                        {
                            orig[m] = new Vector3d(5000, 5000, 5000);
                            weight[m] = weight2;
                            freq[m] = new Vector3d(freq2, freq2, freq2);
                            freq2 *= 2;
                            weight2 /= 2;
                        }

                        oNoiseBlenderClass.improvedNoises(xBrush, yBrush, zBrush, octaves, freq, orig, weight, false, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[currentSelected]);
                        break;
                    case 3:
                        oNoiseBlenderClass = new NoiseBlenderClass();
                        octaves = 6;
                        orig = new Vector3d[octaves];
                        weight = new float[octaves];
                        freq = new Vector3d[octaves];
                        weight2 = 1;
                        freq2 = 1;
                        for (int m = 0; m < octaves; m++)
                        {
                            orig[m] = new Vector3d(5000, 5000, 5000);
                            weight[m] = weight2;
                            freq[m] = new Vector3d(freq2, freq2, freq2);
                            freq2 *= 2;
                            weight2 /= 2;
                        }

                        oNoiseBlenderClass.improvedNoises(xBrush, yBrush, zBrush, octaves, freq, orig, weight, true, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[currentSelected]);
                        break;
                    case 4:
                        oNoiseBlenderClass = new NoiseBlenderClass();
                        octaves = 6;
                        orig = new Vector3d[octaves];
                        weight = new float[octaves];
                        freq = new Vector3d[octaves];
                        // Here the weights start at 10 and are divided by 1.5 each octave, ending
                        // near 1.32 at octave 6.
                        weight2 = 10f;
                        freq2 = 1;
                        for (int m = 0; m < octaves; m++)
                        {
                            orig[m] = new Vector3d(5000, 5000, 5000);
                            weight[m] = weight2;
                            freq[m] = new Vector3d(freq2, freq2, freq2);
                            freq2 *= 2;
                            weight2 /= 1.5f;
                        }

                        oNoiseBlenderClass.improvedNoises(xBrush, yBrush, zBrush, octaves, freq, orig, weight, 0.8f, new Vector3d(5, 0, 0), 0.0f, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[currentSelected]);
                        break;
                    default:
                        oImprovedNoiseClass = new ImprovedNoiseClass();
                        oImprovedNoiseClass.singleNoise(xBrush, yBrush, zBrush, new Vector3d(5000, 5000, 5000), 1, false, Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 200, 200, 255), aWriteableBitmap2[currentSelected]);
                        break;

                }


                ImageBrush oImageBrush = new ImageBrush();
                oImageBrush.ImageSource = aWriteableBitmap2[currentSelected];


                // These effects use the current saved matrix, so the rotation stays in step with
                // it.
                aSphereMappingLightEffect[currentSelected] = new SphereMappingLightEffect();
                aSphereMappingLightEffect[currentSelected].rotMatrix = aSavedMatrix[currentSelected];
                aSphereMappingLightEffect[currentSelected].sourceBrush = oImageBrush;
                aSphereMappingLightEffect[currentSelected].lightBrush = oLightMapBrush;

                aSphereMappingEffect[currentSelected] = new SphereMappingEffect();
                aSphereMappingEffect[currentSelected].rotMatrix = aSavedMatrix[currentSelected];
                aSphereMappingEffect[currentSelected].sourceBrush = oImageBrush;


                aEllipse[currentSelected].Effect = aSphereMappingLightEffect[currentSelected];
                aWriteableBitmap[currentSelected].Render(aEllipse[currentSelected], null);
                aWriteableBitmap[currentSelected].Invalidate();

                aImage[currentSelected].Source = aWriteableBitmap[currentSelected];
                Cursor = Cursors.Arrow;

            }

        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so null counts as unchecked and the unlit effect is
            // used.
            if (((CheckBox)sender).IsChecked == true)
                aEllipse[currentSelected].Effect = aSphereMappingLightEffect[currentSelected];
            else
                aEllipse[currentSelected].Effect = aSphereMappingEffect[currentSelected];
            // Clearing before Render is needed here as in MouseMove, so the old shading does not
            // show through.
            oClearBitmap.Pixels.CopyTo(aWriteableBitmap[currentSelected].Pixels, 0);

            aWriteableBitmap[currentSelected].Render(aEllipse[currentSelected], null);
            aWriteableBitmap[currentSelected].Invalidate();
        }

    }
}
