/*
 * Drives the PerlinNoiseShader demo through a Plugin host with text commands (frames, select,
 * click, up, down). It reads the page's private state back by field name. xUnit creates a new test
 * class instance for each test, so every test starts with a newly constructed host. The tests
 * cover start-up, per-frame drift and wrapping of clouds, corona, fire and plasma, building each
 * tab on its first view, and pause.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Host;
using PerlinNoiseShader.DisplacementMapFilter;
using Xunit;

namespace Tests
{
    public class PerlinNoiseShaderTests
    {
        Plugin host = new Plugin("PerlinNoiseShader");

        T Field<T>(string name)
        {
            // Reads the named field from the page that the host shows as its root visual.
            return Inside.Field<T>(host.RootVisual, name);
        }

        [Fact]
        public void StartSetsTheFrameRateAndBuildsTheCloudsOnLoaded()
        {
            Assert.IsType<PerlinNoiseShader.Page>(host.RootVisual);
            Assert.Equal(20, Application.Current.Host.Settings.MaxFrameRate);
            Assert.True(Application.Current.Host.Settings.EnableFrameRateCounter);
            // The button starts as Pause because the animation runs from start-up.
            Assert.Equal("playButton: myButton Content=Pause Visibility=Visible", host.Run("show playButton"));
            Assert.Equal(150, Inside.Bitmap(host, "myImage1").PixelHeight);
            // The gradient row is displaced by the turbulence; the scale goes to the shader over
            // the row's width.
            YDisplacementMapEffect effect = (YDisplacementMapEffect)Field<Rectangle>("oDisplacementRectangle1").Effect;
            // 255 × 0.18 / 150 ≈ 0.306.
            Assert.Equal(255 * 0.18 / 150, effect.scale, 5);
            Assert.Equal(150, effect.sourceImage.PixelWidth);
            Assert.Same(Field<WriteableBitmap>("oDisplacementBitmap1"), effect.displacementImage);
        }

        [Fact]
        public void CloudsDriftEachFrame()
        {
            // Over three frames, cloud 0 moves 2 per frame in x, cloud 2 moves 0.5 per frame in y,
            // layer 0 stays at z 0, and layer 1 gains 0.08 per frame.
            Assert.Equal("3 frames", host.Run("frames 3"));
            Size[] offsets = Field<Size[]>("aCloudsOffset");
            float[] z = Field<float[]>("aZ1");
            Assert.Equal(6, offsets[0].Width, 9);
            Assert.Equal(1.5, offsets[2].Height, 9);
            Assert.Equal(0, z[0]);
            Assert.Equal(3 * 0.04 * 2, z[1], 4);
        }

        [Fact]
        public void CloudOffsetsWrapAfterOneNoisePeriod()
        {
            // Size is a struct, but an array element is a variable, so this assignment changes the
            // page's own array in place.
            Field<Size[]>("aCloudsOffset")[0].Width = 256 / 0.0195 - 1;
            Field<float[]>("aZ1")[3] = 255.9f;
            host.Run("frames 1");
            // 256 / 0.0195 − 1 plus one step of 2 passes 256 / 0.0195 and wraps to 1.
            Assert.Equal(1, Field<Size[]>("aCloudsOffset")[0].Width, 6);
            // Layer 3 gains 0.32 in z and wraps at 256: 255.9 + 0.32 − 256 = 0.22.
            Assert.Equal(255.9 + 0.32 - 256, Field<float[]>("aZ1")[3], 3);
        }

        [Fact]
        public void CoronaAndGlobeAreBuiltOnFirstViewThenAnimate()
        {
            host.Run("select myTabControl 1");
            host.Run("frames 1");
            Assert.Equal(300, Inside.Bitmap(host, "myImage2").PixelWidth);
            // The first frame on the tab only builds the scene, so coreX has not moved yet.
            Assert.Equal(0f, Field<float>("coreX"));
            // Globe maps: the middle row is latitude 0, packed as 89 * 0.256 + 80 = 102.784; outside
            // the outline the left half is 0 and the right half 255.
            WriteableBitmap y = (WriteableBitmap)Field<ImageBrush>("yBrush").ImageSource;
            WriteableBitmap x = (WriteableBitmap)Field<ImageBrush>("xBrush").ImageSource;
            // Pixel 89 × 178 + 89 is the centre of the 178-wide map. The fraction .784 continues
            // in base-256 digits: 0.784 × 256 = 200.7 gives green 200, and 0.704 × 256 = 180.2
            // gives blue 180.
            Assert.Equal((57 << 24) | (102 << 16) | (200 << 8) | 180, y.Pixels[89 * 178 + 89]);
            Assert.Equal(0, x.Pixels[0]);
            // Index 177 is the last column of the top row, so it lies right of the outline: red
            // 255.
            Assert.Equal(255 << 16, x.Pixels[177]);

            host.Run("frames 2");
            Assert.Equal(0.12f, Field<float>("coreX"), 5);
            Assert.Equal(3938.461538461538 - 2, Field<Size[]>("aCoronaOffset")[0].Height, 6);
        }

        [Fact]
        public void FireOneIsBuiltOnFirstViewThenRises()
        {
            host.Run("select myTabControl 2");
            host.Run("frames 1");
            Assert.Equal(300, Inside.Bitmap(host, "myImage3").PixelWidth);
            // The first frame places fire layer 0 at height 50.
            Assert.Equal(50, Field<Size[]>("aFireOffset1")[0].Height);
            YDisplacementMapEffect effect = (YDisplacementMapEffect)Field<Rectangle>("drawRectangle1").Effect;
            // 255 × 0.5 / 300 = 0.425.
            Assert.Equal(255 * 0.5 / 300, effect.scale, 5);

            host.Run("frames 1");
            // After one more frame, layer 0 has risen by about 8 to 10 and layer 2 by about 1.5 to
            // 2.
            Assert.InRange(Field<Size[]>("aFireOffset1")[0].Height, 58, 60);
            Assert.InRange(Field<Size[]>("aFireOffset1")[2].Height, 51.5, 52);
        }

        [Fact]
        public void FireTwoIsBuiltAndRisesInItsFirstFrame()
        {
            host.Run("select myTabControl 3");
            host.Run("frames 1");
            Assert.Equal(300, Inside.Bitmap(host, "myImage4").PixelWidth);
            // Unlike fire one, this tab's first frame already moves the layers.
            Assert.InRange(Field<Size[]>("aFireOffset2")[0].Height, 58, 60);
            Assert.InRange(Field<Size[]>("aFireOffset2")[0].Width, 49, 51);
        }

        [Fact]
        public void PlasmaBuildsItsLensThenTurnsThePaletteAndMovesTheLens()
        {
            host.Run("select myTabControl 4");
            host.Run("frames 1");
            Assert.Equal(300, Inside.Bitmap(host, "myImage5").PixelWidth);
            // Displacement around 128 in red (x) and green (y): none at the centre, 17 pixels at
            // half the radius to the left.
            WriteableBitmap lens = ((DisplacementMapEffect)Field<Ellipse>("drawEllipse").Effect).displacementImage;
            Assert.Equal(140, lens.PixelWidth);
            // 0xff808000 has red and green at 0x80 = 128, the zero point.
            Assert.Equal(unchecked((int)0xff808000), lens.Pixels[70 * 140 + 70]);
            Assert.Equal(unchecked((int)0xff918000), lens.Pixels[70 * 140 + 35]);

            host.Run("frames 2");
            // Two frames move the palette index to 4 and the lens to (7, 4); the translate follows
            // posX.
            Assert.Equal(4, Field<int>("paletteIndex"));
            Assert.Equal(7, Field<int>("posX"));
            Assert.Equal(4, Field<int>("posY"));
            Assert.Equal(7, Field<TranslateTransform>("lensTranslate").X);
        }

        [Fact]
        public void PlasmaIsRebuiltByAClickOnItsImageOnly()
        {
            host.Run("select myTabControl 4");
            host.Run("frames 1");
            WriteableBitmap area = Field<WriteableBitmap>("areaMap");
            // A release without a press on the image does not rebuild the plasma.
            host.Run("up myImage5 10 10");
            Assert.Same(area, Field<WriteableBitmap>("areaMap"));
            host.Run("down myImage5 10 10");
            host.Run("up myImage5 10 10");
            Assert.NotSame(area, Field<WriteableBitmap>("areaMap"));
        }

        [Fact]
        public void PlasmaLensStaysInsideThePicture()
        {
            host.Run("select myTabControl 4");
            // Across 7000 frames, posX and posY stay within 0..160, so the 140-pixel lens never
            // leaves the 300-pixel picture.
            for (int i = 0; i < 7000; i++)
            {
                Assert.Equal("1 frames", host.Run("frames 1"));
                Assert.InRange(Field<int>("posX"), 0, 300 - 140);
                Assert.InRange(Field<int>("posY"), 0, 300 - 140);
            }
        }

        [Fact]
        public void PauseStopsTheAnimationAndPlayRestartsIt()
        {
            // Clicking swaps the label to Play and stops the frames from moving the clouds.
            Assert.EndsWith("Content=Play Visibility=Visible", host.Run("click playButton"));
            host.Run("frames 2");
            Assert.Equal(0, Field<Size[]>("aCloudsOffset")[0].Width);
            Assert.EndsWith("Content=Pause Visibility=Visible", host.Run("click playButton"));
            host.Run("frames 1");
            // After resuming, one frame moves cloud 0 by its usual 2.
            Assert.Equal(2, Field<Size[]>("aCloudsOffset")[0].Width);
        }
    }
}
