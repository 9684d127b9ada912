/*
 * Drives the VoxelSpacing plugin through its host with text commands ("frames n", "key X", "show
 * name") and reads its private bitmaps and fields through Inside. Precompute writes known grey
 * values into the maps at the frames where they appear, so the shadow map and landscape follow
 * from chosen heights. The tests check the order of the progress labels, the values in the shadow
 * map, and how keys change the image and the camera.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Host;
using Xunit;

namespace Tests
{
    public class VoxelSpacingTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test starts with a fresh plugin
        /// at frame zero.
        /// </summary>
        Plugin host = new Plugin("VoxelSpacing");

        WriteableBitmap Map(string name)
        {
            return Inside.Field<WriteableBitmap>(host.RootVisual, name);
        }

        // The height and illumination maps come from the shaders, which are not rebuilt: the
        // test puts grey values in their place between the frames that make them.
        void Precompute(Func<int, int, int> height)
        {
            // Two frames bring geoMap into being, one more brings illumMap, and two more draw the
            // shadow map and landscape, which matches the label sequence in the first test.
            host.Run("frames 2");
            int[] geo = Map("geoMap").Pixels;
            for (int i = 0; i < geo.Length; i++)
            {
                // With a map 1024 wide, i & 1023 is x and i >> 10 is y; multiplying by 0x010101
                // copies the grey into all three colour bytes, so 30 becomes 0x1E1E1E.
                geo[i] = height(i & 1023, i >> 10) * 0x010101;
            }
            host.Run("frames 1");
            int[] illum = Map("illumMap").Pixels;
            for (int i = 0; i < illum.Length; i++)
            {
                illum[i] = 200 * 0x010101;
            }
            host.Run("frames 2");
        }

        string Label()
        {
            return host.Run("show label1");
        }

        [Fact]
        public void StartComputesTheMapsFrameByFrameThenDrawsTheLandscape()
        {
            host.Run("frames 1");
            Assert.Equal("label1: Label Content=Calculating landscape... Visibility=Visible", Label());
            host.Run("frames 1");
            Assert.Equal(1024, Map("geoMap").PixelWidth);
            Assert.Equal("label1: Label Content=Calculating illumination... Visibility=Visible", Label());
            host.Run("frames 1");
            Assert.Equal("label1: Label Content=Calculating shadow map... Visibility=Visible", Label());
            host.Run("frames 2");
            Assert.Equal("label1: Label Content= Visibility=Collapsed", Label());
            Assert.Equal("myImage: Image image 600x400 Visibility=Visible", host.Run("show myImage"));
        }

        [Fact]
        public void ShadowMapDarkensWhatAHigherColumnHides()
        {
            // Flat ground of height 30 with a wall of 255 along x = 100.
            Precompute((x, y) => x == 100 ? 255 : 30);
            int[] shadow = Map("shadowMap").Pixels;
            // This is row 7 of the 1024-wide maps.
            int row = 7 * 1024;
            // Behind the wall: 120 * 30 / 255 / 3 = 4; far from it the illumination shows.
            Assert.Equal((30 << 24) | (4 << 16) | (4 << 8) | 4, shadow[row + 101]);
            Assert.Equal((30 << 24) | (200 << 16) | (200 << 8) | 200, shadow[row + 600]);
            // The wall column keeps full light and its height of 255 in the top byte; unchecked is
            // needed because 255 << 24 overflows int.
            Assert.Equal(unchecked((255 << 24) | (200 << 16) | (200 << 8) | 200), shadow[row + 100]);
            // The ray climbs past 255 after 113 columns, so what lies further is lit.
            Assert.Equal((30 << 24) | (200 << 16) | (200 << 8) | 200, shadow[row + 100 + 120]);

            // The landscape starts with the height map in the blue channel; the nearest ground
            // fills the bottom row.
            WriteableBitmap landscape = Inside.Bitmap(host, "myImage");
            // 0x1E is the ground height of 30 in blue, under an opaque alpha.
            Assert.Equal(unchecked((int)0xFF00001E), landscape.Pixels[399 * 600 + 300]);
        }

        [Fact]
        public void KeysMoveTheCameraAndChangeTheColourAndTheMap()
        {
            Precompute((x, y) => (x * 3 + y * 5) & 0xFF);
            int[] pixels = Inside.Bitmap(host, "myImage").Pixels;
            // The snapshot stays fixed while pixels is the live buffer that each key redraws.
            int[] before = (int[])pixels.Clone();
            int p = 399 * 600 + 300;

            host.Run("key R");
            // R moves the blue value into red and leaves green and blue at zero.
            Assert.Equal(before[p] & 0xFF, (pixels[p] >> 16) & 0xFF);
            Assert.Equal(0, pixels[p] & 0xFFFF);

            host.Run("key Space");
            // 0xC8 is 200, the illumination grey set by Precompute.
            Assert.Equal(unchecked((int)0xFFC80000), pixels[p]);

            host.Run("key B");
            host.Run("key Space");
            host.Run("key Space");
            // After B and two Space presses, the image matches the starting one again.
            Assert.Equal(before, pixels);

            host.Run("key Up");
            Assert.NotEqual(before, pixels);
            int[] moved = (int[])pixels.Clone();
            host.Run("key Q");
            Assert.NotEqual(moved, pixels);
        }

        [Fact]
        public void KeysWhileTheMapsAreComputedMoveTheCameraTheLandscapeIsDrawnFrom()
        {
            host.Run("frames 1");
            // A key pressed before the maps are finished is only echoed back.
            Assert.Equal("key Q", host.Run("key Q"));
            host.Run("frames 4");
            // The Q press before the maps were finished leaves hp at 12, and the landscape is
            // still drawn.
            Assert.Equal(12, Inside.Field<int>(host.RootVisual, "hp"));
            Assert.Equal("myImage: Image image 600x400 Visibility=Visible", host.Run("show myImage"));
        }
    }
}
