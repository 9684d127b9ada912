/*
 * Tests the noise library on its own classes, with no host. A generator is given a Rectangle as
 * customUIElement, and the test reads back the shader effect left on it to check the textures and
 * scaled parameters it was handed. Other tests cover argument rejection and octave handling in
 * NoiseBlenderClass, the CPU-side ClassicNoise, and the Matrix3d and Vector3d helpers. Pixel
 * checks unpack ARGB ints with shifts: bits 24-31 are alpha, 16-23 red, 8-15 green and 0-7 blue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PerlinNoiseShader;
using PerlinNoiseShader.DisplacementMapFilter;
using PerlinNoiseShader.ImprovedNoise;
using PerlinNoiseShader.ImprovedNoise2D;
using PerlinNoiseShader.NoiseBlender;
using PerlinNoiseShader.PerlinNoise2D;
using PerlinNoiseShader.Simplex2D;
using Xunit;

namespace Tests
{
    public class NoiseLibraryTests
    {
        /// <summary>
        /// Opaque end colours of the gradient that each drawing call takes.
        /// </summary>
        static readonly Color Black = Color.FromArgb(255, 0, 0, 0), White = Color.FromArgb(255, 255, 255, 255);

        static int[] Pixels(Brush brush)
        {
            // Throws InvalidCastException unless the brush is an ImageBrush over a
            // WriteableBitmap, so each call also checks how the texture is stored.
            return ((WriteableBitmap)((ImageBrush)brush).ImageSource).Pixels;
        }

        [Fact]
        public void PermutationTableIsSeededAndPairsEachEntryWithTheNext()
        {
            // Red holds p[i] and green holds p[i + 1], with the neighbour taken cyclically.
            int[] p = Pixels(new ImprovedNoiseClass(7).pImageBrush);
            // Both classes build the same table from the same seed.
            Assert.Equal(p, Pixels(new PerlinNoiseShader.ImprovedNoise2D.Noise2D(7).pImageBrush));
            Assert.NotEqual(p, Pixels(new ImprovedNoiseClass(8).pImageBrush));
            // Sorting the red bytes must give exactly 0..255, so every value appears once.
            Assert.Equal(Enumerable.Range(0, 256), p.Select(v => (v >> 16) & 0xFF).OrderBy(v => v));
            for (int i = 0; i < 256; i++)
            {
                // At i = 255, (i + 1) & 255 is 0, so the green of the last entry must equal the
                // red of the first.
                Assert.Equal((p[(i + 1) & 255] >> 16) & 0xFF, (p[i] >> 8) & 0xFF);
                // unchecked is needed because 0xFF0000FF is above int.MaxValue; the mask requires
                // alpha and blue to be zero.
                Assert.Equal(0, p[i] & unchecked((int)0xFF0000FF));
            }
        }

        [Fact]
        public void ImprovedNoiseHandsItsGradientTablesAndScaledParametersToTheShader()
        {
            ImprovedNoiseClass noise = new ImprovedNoiseClass(3);
            Rectangle element = new Rectangle();
            noise.customUIElement = element;
            // Frequency 0.01 by 0.02 over a 400 by 200 bitmap, offset 100 by 50 and z 2.5.
            noise.singleNoise(2.5f, new Size(0.01, 0.02), new Size(100, 50), 1, false, Black, White, new WriteableBitmap(400, 200));

            ImprovedNoiseShaderEffect effect = Assert.IsType<ImprovedNoiseShaderEffect>(element.Effect);
            // Size is bitmap size times frequency: 400 × 0.01 = 4 and 200 × 0.02 = 4.
            Assert.Equal(4, effect.size.Width, 9);
            Assert.Equal(4, effect.size.Height, 9);
            // The offset is scaled by frequency too: 100 × 0.01 = 1.
            Assert.Equal(1, effect.offsetXY.Width, 9);
            Assert.Equal(2.5f, effect.z);
            // G1 holds a cube-edge gradient for p[i], shifted into 0..2; G2 the one for p[i + 1].
            int[] g1 = Pixels(effect.g1Array), g2 = Pixels(effect.g2Array);
            for (int i = 0; i < 256; i++)
            {
                // G2 is G1 moved back by one entry; at i = 255 it wraps to g1[0].
                Assert.Equal(g1[(i + 1) & 255], g2[i]);
                int[] c = { (g1[i] >> 16) & 0xFF, (g1[i] >> 8) & 0xFF, g1[i] & 0xFF };
                Assert.Equal(0xFF, (g1[i] >> 24) & 0xFF);
                // Components -1, 0 and 1 shifted by one become 0, 1 and 2. Exactly one channel
                // equal to 1 means exactly one zero component, as in each cube-edge gradient.
                Assert.Equal(1, c.Count(v => v == 1));
                Assert.All(c, v => Assert.InRange(v, 0, 2));
            }
        }

        [Fact]
        public void PerlinNoiseWrapsItsOffsetByThePeriodAndHalvesSignedAmplitude()
        {
            PerlinNoise2DClass noise = new PerlinNoise2DClass(5);
            Rectangle element = new Rectangle();
            noise.customUIElement = element;
            // Frequency 0.5 by 0.5 over a 64 by 32 bitmap, with offset 600 by 10.
            noise.singleNoise(new Size(0.5, 0.5), new Size(600, 10), 1, false, Black, White, new WriteableBitmap(64, 32));

            PerlinNoiseShaderEffect effect = Assert.IsType<PerlinNoiseShaderEffect>(element.Effect);
            // 600 × 0.5 = 300, less one period of 256 gives 44; the expected value adds 4096,
            // giving 4140. The height, 10 × 0.5 = 5, is under a period and only gets the 4096.
            Assert.Equal(300 - 256 + 4096, effect.offset.Width, 9);
            Assert.Equal(5 + 4096, effect.offset.Height, 9);
            // 64 × 0.5 = 32.
            Assert.Equal(32, effect.size.Width, 9);
            // Amplitude 1 with the false flag reaches the shader as 0.5.
            Assert.Equal(0.5f, effect.amplitude);
        }

        [Fact]
        public void BlenderRejectsBadOctaveCountsAndArrayLengths()
        {
            NoiseBlenderClass blender = new NoiseBlenderClass();
            Rectangle element = new Rectangle();
            blender.customUIElement = element;
            WriteableBitmap target = new WriteableBitmap(8, 8);
            Size[] two = { new Size(0.1, 0.1), new Size(0.2, 0.2) };
            float[] amplitudes = { 1, 0.5f };

            // Each call below has one bad argument: here, one offset for two octaves.
            blender.noises(two, 2, 1, new Size[1], amplitudes, false, false, Black, White, target);
            // Three amplitudes for two octaves.
            blender.noises2D(two, 2, 1, new Size[2], new float[3], false, Black, White, target);
            // One amplitude for two octaves.
            blender.improvedNoises(two, 2, 1, new Size[2], new float[2], amplitudes.Take(1).ToArray(), false, Black, White, target);
            // Octave counts of 17 and, in the next call, 0 are both refused.
            blender.simplexTurbulence(new Size(0.1, 0.1), 17, 1, null, 1, 0.5f, false, Black, White, target);
            blender.turbulence(new Size(0.1, 0.1), 0, 1, null, 1, 0.5f, false, false, Black, White, target);
            // No call set an effect or a seed, so each was refused before drawing or reseeding.
            Assert.Null(element.Effect);
            Assert.Equal(-1, blender.currentSeed);
        }

        [Fact]
        public void BlenderTurbulenceHalvesAmplitudeEachOctaveAndReseedsOnANewSeed()
        {
            NoiseBlenderClass blender = new NoiseBlenderClass();
            Rectangle element = new Rectangle();
            blender.customUIElement = element;
            WriteableBitmap target = new WriteableBitmap(16, 16);

            // Three octaves, seed 5, starting amplitude 1 and factor 0.5.
            blender.turbulence2D(new Size(0.1, 0.1), 3, 5, null, 1, 0.5f, false, Black, White, target);
            NoiseBlenderEffect effect = Assert.IsType<NoiseBlenderEffect>(element.Effect);
            // Each octave multiplies the amplitude by 0.5: 1, 0.5, 0.25.
            Assert.Equal(new[] { 1f, 0.5f, 0.25f }, effect.aAmplitude);
            Assert.Equal(3, effect.aInput.Length);
            Assert.False(effect.absolute);
            // Using seed 5 changes the stored seed from its starting value.
            Assert.Equal(5, blender.currentSeed);

            blender.improvedTurbulence(new Size(0.1, 0.1), 2, 6, null, null, 1, 0.5f, true, Black, White, target);
            // The true flag turns on absolute blending, and two octaves give 1 and 0.5.
            Assert.True(((NoiseBlenderEffect)element.Effect).absolute);
            Assert.Equal(new[] { 1f, 0.5f }, ((NoiseBlenderEffect)element.Effect).aAmplitude);

            // One octave is drawn by the generator itself.
            blender.simplexTurbulence(new Size(0.1, 0.1), 1, 7, null, 1, 0.5f, false, Black, White, target);
            Assert.IsType<Simplex2DShaderEffect>(element.Effect);
        }

        [Fact]
        public void PlainAndCosineBlendsOfOneShapeEachBlendTheLayersJustDrawn()
        {
            NoiseBlenderClass blender = new NoiseBlenderClass();
            Rectangle element = new Rectangle();
            blender.customUIElement = element;
            WriteableBitmap target = new WriteableBitmap(16, 16);
            Size[] freq = { new Size(0.1, 0.1), new Size(0.2, 0.2) };
            Size[] offsets = new Size[2];
            float[] amplitudes = { 1, 0.5f };

            // Each cosine call, with the extra 1, Point and 0 arguments, is followed by a plain
            // call on the same arrays. The plain blend must then take its inputs from the layers
            // the blender just drew.
            blender.noises(freq, 2, 1, offsets, amplitudes, 1, new Point(1, 1), 0, false, Black, White, target);
            blender.noises(freq, 2, 1, offsets, amplitudes, false, false, Black, White, target);
            NoiseBlenderEffect plain = Assert.IsType<NoiseBlenderEffect>(element.Effect);
            Assert.Same(Inside.Field<ImageBrush[]>(blender, "aImageBrush")[1], plain.aInput[1]);
            // A second round checks that switching back and forth keeps the inputs current.
            blender.noises(freq, 2, 1, offsets, amplitudes, 1, new Point(1, 1), 0, false, Black, White, target);
            blender.noises(freq, 2, 1, offsets, amplitudes, false, false, Black, White, target);
            Assert.Same(Inside.Field<ImageBrush[]>(blender, "aImageBrush")[1], ((NoiseBlenderEffect)element.Effect).aInput[1]);

            ImageBrush x = new ImageBrush(), y = new ImageBrush(), z = new ImageBrush();
            Vector3d[] mult = { new Vector3d(1, 1, 1), new Vector3d(2, 2, 2) };
            Vector3d[] origins = { new Vector3d(0, 0, 0), new Vector3d(0, 0, 0) };
            // Plain 3D blend over the x, y and z plane brushes, then the cosine variant.
            blender.improvedNoises(x, y, z, 2, 1, mult, origins, amplitudes, false, Black, White, target);
            blender.improvedNoises(x, y, z, 2, 1, mult, origins, amplitudes, 1, new Vector3d(1, 1, 1), 0, Black, White, target);
            NoiseBlenderCosineEffect3D cosine = Assert.IsType<NoiseBlenderCosineEffect3D>(element.Effect);
            // The cosine effect keeps the very brush that was passed in, not a copy.
            Assert.Same(x, cosine.xPlane);
            Assert.Same(Inside.Field<ImageBrush[]>(blender, "aImageBrush")[1], cosine.aInput[1]);
        }

        [Fact]
        public void TileableNoiseDrawsItsBaseTileAndPicksTheEffectForTheTiledAxes()
        {
            PerlinNoise2DClass noise = new PerlinNoise2DClass(5);
            Rectangle element = new Rectangle();
            noise.customUIElement = element;
            TileableEffect[] effects = Inside.Field<TileableEffect[]>(noise, "aTileableEffect");

            // With flags false, true, false, the effect is the standardX entry of the generator's
            // own array. The test checks identity, so the generator does not create a new effect.
            noise.tileableNoise(new Size(0.5, 0.5), new Size(0, 0), false, true, false, new WriteableBitmap(64, 32));
            TileableEffect effect = Assert.IsType<TileableEffect>(element.Effect);
            Assert.Same(effects[(int)TileableEffect.state.standardX], effect);
            // The base tile is drawn at the full 64-pixel width.
            Assert.Equal(64, ((WriteableBitmap)((ImageBrush)effect.input1).ImageSource).PixelWidth);

            // The shifted layers lie one period (256 / 0.5) less the new width away: 412 pixels,
            // 206 noise units.
            noise.tileableNoise(new Size(0.5, 0.5), new Size(0, 0), true, new WriteableBitmap(100, 100));
            Assert.Same(effects[(int)TileableEffect.state.standardAbs], element.Effect);
            // The layer brush is drawn at the new 100-pixel width.
            Assert.Equal(100, ((WriteableBitmap)((ImageBrush)effects[7].input1).ImageSource).PixelWidth);
            Assert.Equal(206 + 4096, Inside.Field<PerlinNoiseShaderEffect[]>(noise, "aPerlinNoiseShaderEffect")[2].offset.Width, 9);
        }

        [Fact]
        public void TileableNoise2DHandsItsPeriodToTheShader()
        {
            PerlinNoiseShader.ImprovedNoise2D.Noise2D noise = new PerlinNoiseShader.ImprovedNoise2D.Noise2D(3);
            Rectangle element = new Rectangle();
            noise.customUIElement = element;
            // Tile 64 by 16 is passed as an iSize next to frequency 0.01.
            noise.singleNoise(new Size(0.01, 0.01), new iSize(64, 16), new Size(0, 0), 1, false, Black, White, new WriteableBitmap(32, 32));
            Noise2DEffect effect = Assert.IsType<Noise2DEffect>(element.Effect);
            Assert.Equal(new iSize(64, 16), effect.tile);
            // tileProperty is the tile divided by 256: 64 / 256 = 0.25.
            Assert.Equal(0.25, ((Size)effect.GetValue(Noise2DEffect.tileProperty)).Width);
            // tile2Property is the reciprocal of the tile: 1 / 16.
            Assert.Equal(1.0 / 16, ((Size)effect.GetValue(Noise2DEffect.tile2Property)).Height);
            // Before a tile is set the shader gets the whole lattice, period 256.
            Noise2DEffect unset = new Noise2DEffect(Noise2DEffect.KindOf.standardTileable);
            Assert.Equal(1, ((Size)unset.GetValue(Noise2DEffect.tileProperty)).Width);
            Assert.Equal(1.0 / 256, ((Size)unset.GetValue(Noise2DEffect.tile2Property)).Width);
        }

        [Fact]
        public void DisplacementScaleFollowsTheSourceWidthAndANullSourceClearsIt()
        {
            XDisplacementMapEffect effect = new XDisplacementMapEffect(false);
            // The scale given is rescaled when a source is set: 10 × 255 / 510 = 5.
            effect.scale = 10;
            effect.sourceImage = new WriteableBitmap(510, 10);
            Assert.Equal(5, effect.scale, 5);
            effect.sourceImage = null;
            // A null source leaves the brush in place and clears only its ImageSource.
            Assert.Null(((ImageBrush)effect.GetValue(XDisplacementMapEffect.sourceImageProperty)).ImageSource);
        }

        [Fact]
        public void ClassicNoiseIsZeroOnTheLatticeAndContinuousAcrossCells()
        {
            ClassicNoise noise = new ClassicNoise(11);
            // permBitmap is assigned from getPerm before noise is sampled.
            noise.permBitmap = noise.getPerm();
            // Noise is 0 at integer lattice points in both 2D and 3D.
            Assert.Equal(0, noise.noise(3, 5));
            Assert.Equal(0, noise.noise(3, 5, 7));
            // A second instance with the same seed and no permBitmap assigned gives the same
            // value; another seed gives a different one.
            Assert.Equal(noise.noise(2.3, 4.6), new ClassicNoise(11).noise(2.3, 4.6));
            Assert.NotEqual(noise.noise(2.3, 4.6), new ClassicNoise(12).noise(2.3, 4.6));
            double e = 1e-9;
            for (double t = 0.1; t < 1; t += 0.2)
            {
                // Points 1e-9 either side of a cell boundary on each axis agree to six decimals,
                // so the noise has no jump between cells. t takes 0.1, 0.3, 0.5, 0.7 and 0.9.
                Assert.Equal(noise.noise(3 - e, t + 4), noise.noise(3 + e, t + 4), 6);
                Assert.Equal(noise.noise(t + 2, 5 - e), noise.noise(t + 2, 5 + e), 6);
                Assert.Equal(noise.noise(2 - e, t + 1, 0.7), noise.noise(2 + e, t + 1, 0.7), 6);
                Assert.Equal(noise.noise(t + 1, 2 - e, 0.7), noise.noise(t + 1, 2 + e, 0.7), 6);
                Assert.Equal(noise.noise(0.3, t + 1, 9 - e), noise.noise(0.3, t + 1, 9 + e), 6);
                Assert.InRange(noise.noise(t * 7.3, t * 3.1, t * 5.7), -1.5, 1.5);
            }
            Assert.NotEqual(0, noise.noise(2.3, 4.6, 1.2));
        }

        [Fact]
        public void MatrixRotatesAboutANormalisedAxisAndComposesInOrder()
        {
            Matrix3d z = new Matrix3d();
            // The axis (0, 0, 2) is not unit length, yet a quarter turn still takes (1, 0, 0) to
            // (0, 1, 0), so the axis is normalised.
            z.fromAngleAxis(Math.PI / 2, new Vector3d(0, 0, 2));
            Vector3d v = z.mult(new Vector3d(1, 0, 0));
            Assert.Equal(0, v.x, 12);
            Assert.Equal(1, v.y, 12);

            Matrix3d x = new Matrix3d();
            x.fromAngleAxis(Math.PI / 2, new Vector3d(1, 0, 0));
            // z.mult(x) applies x first: (0,1,0) -> (0,0,1) -> (0,0,1).
            Assert.Equal(1, z.mult(x).mult(new Vector3d(0, 1, 0)).z, 12);
            // x.mult(z) applies z first: (0,1,0) goes to (-1,0,0), and the x rotation leaves that
            // unchanged.
            Assert.Equal(-1, x.mult(z).mult(new Vector3d(0, 1, 0)).x, 12);

            // A zero axis gives the identity rather than NaN.
            z.fromAngleAxis(1, new Vector3d(0, 0, 0));
            Assert.Equal(1, z.m00);
            Assert.Equal(0, z.m01);
            Matrix3d copy = new Matrix3d(x);
            // x's m11 is cos(π/2), near 0; after copy(null), m11 must be exactly 1.
            copy.copy(null);
            Assert.Equal(1, copy.m11);
            // getMatrix3D puts m12 at M23, because Matrix3D numbers its rows and columns from 1.
            Assert.Equal(x.m12, x.getMatrix3D().M23);
        }

        [Fact]
        public void VectorCrossIsRightHandedAndNormaliseGivesUnitLength()
        {
            Vector3d c = new Vector3d(1, 0, 0).cross(new Vector3d(0, 1, 0));
            // x cross y gives +z, so the cross product is right-handed.
            Assert.Equal(new[] { 0.0, 0, 1 }, new[] { c.x, c.y, c.z });
            Vector3d n = new Vector3d(3, 0, 4).normalize();
            // (3, 0, 4) has length 5, giving (0.6, 0, 0.8).
            Assert.Equal(new[] { 0.6, 0, 0.8 }, new[] { n.x, n.y, n.z });
        }
    }
}
