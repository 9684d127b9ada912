/*
 * Drives the PerlinProject sphere-mapping demo through a Plugin host and reads the page's private
 * fields by name, with a new host for each test. Start-up fills the x, y and z plane bitmaps with
 * per-pixel sphere coordinates and builds the lit first sphere. The other spheres are built when
 * their tab is first selected and then kept. Mouse drags on LayoutRoot turn only the selected
 * sphere's rotation matrix, which the plain and lit effects both use. The light check box swaps
 * between these two effects.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Host;
using PerlinNoiseShader;
using PerlinProject.SphereMapping;
using Xunit;

namespace Tests
{
    public class PerlinProjectTests
    {
        Plugin host = new Plugin("PerlinProject");

        T Field<T>(string name)
        {
            return Inside.Field<T>(host.RootVisual, name);
        }

        Ellipse Sphere(int i)
        {
            // aEllipse holds one Ellipse per sphere; its Effect is the sphere's current shader.
            return Field<Ellipse[]>("aEllipse")[i];
        }

        [Fact]
        public void StartMapsTheSpherePlanesAndBuildsTheLitFirstSphere()
        {
            // Row 220 is the equator and column 0 longitude 0: x = 2 * 0.01325 * 220 = 5.83 and
            // y = z = 2.915, packed as blue.green red alpha base-256 digits.
            WriteableBitmap x = Field<WriteableBitmap>("xPlane");
            Assert.Equal(880, x.PixelWidth);
            Assert.Equal(440, x.PixelHeight);
            // Integer 5 sits in bits 16-23. Then 0.83 × 256 = 212.5, 0.48 × 256 = 122.9 and 0.88 ×
            // 256 = 225.3 give 212, 122 and 225 in bits 8, 0 and 24.
            Assert.Equal((225 << 24) | (5 << 16) | (212 << 8) | 122, x.Pixels[220 * 880]);
            // For 2.915: 2, then 0.915 × 256 = 234.2, 0.24 × 256 = 61.4 and 0.44 × 256 = 112.6,
            // giving 2, 234, 61 and 112 in the same places.
            Assert.Equal((112 << 24) | (2 << 16) | (234 << 8) | 61, Field<WriteableBitmap>("yPlane").Pixels[220 * 880]);

            Assert.Equal(220, Inside.Bitmap(host, "myImage1").PixelWidth);
            SphereMappingLightEffect lit = Assert.IsType<SphereMappingLightEffect>(Sphere(0).Effect);
            Assert.Same(Field<WriteableBitmap>("oLightMap"), ((ImageBrush)lit.lightBrush).ImageSource);
            // Before any drag, the matrix is the identity.
            Assert.Equal(1, lit.rotMatrix.m00);
            Assert.Equal(0, lit.rotMatrix.m01);
            Assert.Equal(1, lit.rotMatrix.m22);
        }

        [Fact]
        public void OtherSpheresAreBuiltOnFirstViewAndKept()
        {
            // The bitmap does not exist until its tab has been viewed.
            Assert.Null(Inside.Bitmap(host, "myImage4"));
            host.Run("select TabControl1 3");
            WriteableBitmap sphere = Inside.Bitmap(host, "myImage4");
            Assert.Equal(220, sphere.PixelWidth);
            SphereMappingLightEffect lit = Assert.IsType<SphereMappingLightEffect>(Sphere(3).Effect);
            Assert.Same(Field<ImageBrush>("oLightMapBrush"), lit.lightBrush);
            Assert.Equal(880, ((WriteableBitmap)((ImageBrush)lit.sourceBrush).ImageSource).PixelWidth);

            host.Run("select TabControl1 0");
            host.Run("select TabControl1 3");
            // Selecting the tab again keeps the same bitmap instead of drawing a new one.
            Assert.Same(sphere, Inside.Bitmap(host, "myImage4"));
        }

        [Fact]
        public void DragTurnsTheSelectedSphereUntilThePointerLeaves()
        {
            host.Run("select TabControl1 2");
            host.Run("down LayoutRoot 320 240");
            host.Run("move LayoutRoot 330 240");
            // 10 pixels to the right turn 10 degrees about -Y.
            Matrix3d m = Field<SphereMappingEffect[]>("aSphereMappingEffect")[2].rotMatrix;
            double a = 10 * Math.PI / 180;
            // A turn of a about -Y gives cos a at m00, −sin a at m02 and sin a at m20, and leaves
            // m11 at 1.
            Assert.Equal(Math.Cos(a), m.m00, 9);
            Assert.Equal(-Math.Sin(a), m.m02, 9);
            Assert.Equal(Math.Sin(a), m.m20, 9);
            Assert.Equal(1, m.m11, 9);
            // The lit effect of the same sphere gets the same turn, while sphere 0 stays at the
            // identity.
            Assert.Equal(m.m02, Field<SphereMappingLightEffect[]>("aSphereMappingLightEffect")[2].rotMatrix.m02);
            Assert.Equal(1, Field<SphereMappingEffect[]>("aSphereMappingEffect")[0].rotMatrix.m00);

            host.Run("leave LayoutRoot");
            host.Run("move LayoutRoot 400 300");
            // Once the pointer has left, moves no longer turn the sphere.
            Assert.Equal(m.m02, Field<SphereMappingEffect[]>("aSphereMappingEffect")[2].rotMatrix.m02);
        }

        [Fact]
        public void ReleasingTheButtonKeepsTheTurnTheDragShowed()
        {
            host.Run("select TabControl1 2");
            host.Run("down LayoutRoot 320 240");
            host.Run("move LayoutRoot 330 240");
            host.Run("up LayoutRoot 330 240");
            // A click without a move turns nothing.
            host.Run("down LayoutRoot 320 240");
            host.Run("up LayoutRoot 320 240");
            host.Run("down LayoutRoot 320 240");
            host.Run("move LayoutRoot 330 240");
            // Two drags of 10 pixels turn 20 degrees.
            Matrix3d m = Field<SphereMappingEffect[]>("aSphereMappingEffect")[2].rotMatrix;
            // The second drag builds on the matrix saved at release, so two 10-degree drags give
            // 20 degrees.
            Assert.Equal(Math.Cos(20 * Math.PI / 180), m.m00, 9);
            Assert.Equal(m.m00, Field<Matrix3d[]>("aSavedMatrix")[2].m00, 9);
        }

        [Fact]
        public void LightCheckBoxSwitchesTheSphereEffect()
        {
            // Unchecking the light box puts the plain effect on sphere 0; checking it again puts
            // back the lit one.
            Assert.EndsWith("IsChecked=False Visibility=Visible", host.Run("click checkBox1"));
            Assert.Same(Field<SphereMappingEffect[]>("aSphereMappingEffect")[0], Sphere(0).Effect);
            host.Run("click checkBox1");
            Assert.Same(Field<SphereMappingLightEffect[]>("aSphereMappingLightEffect")[0], Sphere(0).Effect);
        }
    }
}
