/*
 * Renders layered noise into a caller's WriteableBitmap. Each drawing overload draws one noise
 * layer per octave into its own off-screen bitmap, using a PerlinNoise2D, ImprovedNoise2D,
 * Simplex2D or ImprovedNoise generator. It then attaches an effect whose inputs are those layers
 * to the generator's currentUIElement and renders that element into the target. Plain blends
 * combine the layers with NoiseBlenderEffect, using per-octave amplitudes, an absolute flag and
 * two colors; cosine blends use NoiseBlenderCosineEffect or its 3D form with an overall amplitude,
 * a multiplier and a shift. Turbulence overloads only build per-octave frequency, amplitude, tile
 * or multiplier arrays and hand them to the matching blend, and overloads without a seed draw one
 * from a new Random. The layer bitmaps, brushes, effects, plain octave count and seed live in
 * fields shared by every overload, so they are reused while the octave count and output size stay
 * the same and rebuilt otherwise.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.NoiseBlender
{
    /// <summary>
    /// Every drawing method writes only into the WriteableBitmap it is given and returns nothing.
    /// When its octave count or array lengths are rejected, it returns without drawing and without
    /// reporting anything. Its buffers are shared with all other overloads, so a call of one family
    /// after another may reuse or replace the arrays the previous call built.
    /// </summary>
    public class NoiseBlenderClass
    {
        /// <summary>
        /// One off-screen bitmap per octave, sized to the output's pixel width and height when
        /// allocated. Each noise layer is drawn here before an effect combines them. The plain and
        /// cosine paths both allocate into this same field.
        /// </summary>
        WriteableBitmap[] aWriteableBitmap;
        /// <summary>
        /// Brushes wrapping aWriteableBitmap entry for entry. The effects receive this array, not
        /// the bitmaps, as their aInput, so both arrays are replaced together every time buffers
        /// are rebuilt.
        /// </summary>
        ImageBrush[] aImageBrush;
        /// <summary>
        /// Perlin generator for noises and turbulence. It is created on the first call of those
        /// overloads with that call's seed, custom element and transform, and is kept for later
        /// calls.
        /// </summary>
        PerlinNoise2D.PerlinNoise2DClass oPerlinNoise2DClass;
        /// <summary>
        /// Generator for noises2D and turbulence2D, created lazily the same way as the Perlin one.
        /// </summary>
        ImprovedNoise2D.Noise2D oNoise2D;
        /// <summary>
        /// Generator for simplexNoises and simplexTurbulence, created lazily on their first call.
        /// </summary>
        Simplex2D.Simplex2DClass oSimplex2DClass;
        /// <summary>
        /// Generator for every improvedNoises and improvedTurbulence overload, whether they pass z
        /// offsets, per-octave tiles or three plane brushes.
        /// </summary>
        ImprovedNoise.ImprovedNoiseClass oImprovedNoiseClass;
        /// <summary>
        /// Effect for the plain blends. It is null after a one-octave setup; the one-octave
        /// branches return before it is read.
        /// </summary>
        NoiseBlenderEffect oNoiseBlenderEffect;
        /// <summary>
        /// Effect for the 2D cosine blends. A cosine call builds a new one whenever its rebuild
        /// condition holds, and it is never set back to null.
        /// </summary>
        NoiseBlenderCosineEffect oNoiseBlenderCosineEffect;
        /// <summary>
        /// Effect for the plane-based cosine blend. Besides the layers it receives the three plane
        /// brushes and octave 0's offset and multiplier.
        /// </summary>
        NoiseBlenderCosineEffect3D oNoiseBlenderCosineEffect3D;
        /// <summary>
        /// Custom element handed to each generator when it is created and again whenever
        /// customUIElement is set.
        /// </summary>
        UIElement iUIElement;
        /// <summary>
        /// Transform forwarded to the generators and also passed to every final Render call, so it
        /// shapes both the layers' host and the composite.
        /// </summary>
        Transform oTransform;
        /// <summary>
        /// Octave count the plain-blend buffers were last built for. It starts at -1, and every
        /// cosine path writes -1 back because those paths replace the shared buffers.
        /// </summary>
        int octaves = -1;
        /// <summary>
        /// Octave count the cosine paths compare against; it keeps its -1 start value.
        /// </summary>
        int octavesCos = -1;
        /// <summary>
        /// Last seed handed to whichever generator was created or reinitialized. This one value is
        /// shared by all four generators, and it stays -1 until the first draw.
        /// </summary>
        int seed = -1;

        /// <summary>
        /// After a seedless overload this holds the seed that was actually drawn with. Passing it
        /// to the matching seeded overload reuses the same seed.
        /// </summary>
        public int currentSeed
        {
            get { return seed; }
        }
        /// <summary>
        /// Setting pushes the element into every generator created so far, and a generator created
        /// later copies it in its creation step. It may therefore be set before or after the first
        /// draw. The getter returns this class's own field, not a generator's.
        /// </summary>
        public UIElement customUIElement
        {
            get
            {
                return iUIElement;
            }
            set
            {
                iUIElement = value;
                // Each generator is checked separately because only the families that have been
                // drawn with exist yet.
                if (oPerlinNoise2DClass != null)
                {
                    oPerlinNoise2DClass.customUIElement = iUIElement;
                }
                if (oSimplex2DClass != null)
                {
                    oSimplex2DClass.customUIElement = iUIElement;
                }
                if (oImprovedNoiseClass != null)
                {
                    oImprovedNoiseClass.customUIElement = iUIElement;
                }
                if (oNoise2D != null)
                {
                    oNoise2D.customUIElement = iUIElement;
                }
            }
        }
        /// <summary>
        /// Same forwarding as customUIElement. The transform is also the second argument of each
        /// blend's closing Render call, so changing it affects the composite even for generators
        /// made earlier.
        /// </summary>
        public Transform oCustomTransform
        {
            get
            {
                return oTransform;
            }
            set
            {
                oTransform = value;
                if (oPerlinNoise2DClass != null)
                {
                    oPerlinNoise2DClass.oCustomTransform = oTransform;
                }
                if (oNoise2D != null)
                {
                    oNoise2D.oCustomTransform = oTransform;
                }
                if (oSimplex2DClass != null)
                {
                    oSimplex2DClass.oCustomTransform = oTransform;
                }
                if (oImprovedNoiseClass != null)
                {
                    oImprovedNoiseClass.oCustomTransform = oTransform;
                }
            }
        }
        #region Perlin2D Blends
        /// <summary>
        /// Seedless overloads call new Random().Next(), which never returns a negative number, and
        /// pass the result on as the seed. Repeated calls usually differ from the stored seed, so
        /// the generator is reseeded and a new pattern appears.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, bool absolute, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, absolute, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the Perlin blend with separate horizontal and vertical tiling
        /// flags.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, bool absolute, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, absolute, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the Perlin cosine blend with one tiling flag.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, amplitude, xyMult, shift, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the Perlin cosine blend with separate tiling flags.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, amplitude, xyMult, shift, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plain Perlin blend. freqXY, aOffset and aAmplitude must each hold exactly octaves
        /// entries, and octaves must lie between 1 and 16. Other values return without drawing, and
        /// a null array throws at its Length check.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, bool absolute, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            // Every overload here checks the same bounds; for example, octaves 0 or 17 leaves the
            // target bitmap untouched.
            if ((octaves <= 0)|| (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }


            // True when no Perlin generator exists yet, or when the target's pixel size differs
            // from the generator's thisSize, for example a 256x256 generator and a 512x256 target.
            // Either case forces new buffers even if the octave count is unchanged.
            bool loadup =
                oPerlinNoise2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oPerlinNoise2DClass.thisSize);

            int i;

            // Rebuilds when the count differs from the one the plain buffers were made for, or
            // when loadup is set. After any cosine call the stored count is -1, which never equals
            // a valid count, so buffers are always rebuilt then.
            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                // One octave needs no blending, so no layer buffers are allocated and the effect
                // is cleared. The stored count still becomes 1, so a later two-octave call
                // rebuilds.
                if (octaves > 1)
                {
                    // The effect gets octaves - 1 as its first constructor argument, for example 4
                    // for 5 octaves, plus the absolute flag it keeps from then on.
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        // Layers match the target's pixel width and height so each layer lines up
                        // pixel for pixel with the final image.
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    // A fresh effect has no inputs until the new brushes are attached here.
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }
            // Creates the generator on first use with this seed and hands it the current element
            // and transform. Otherwise it reseeds only when the requested seed differs from the
            // shared seed field.
            if (oPerlinNoise2DClass == null)
            {
                this.seed = seed;
                oPerlinNoise2DClass = new PerlinNoise2D.PerlinNoise2DClass(seed);
                oPerlinNoise2DClass.customUIElement = iUIElement;
                oPerlinNoise2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oPerlinNoise2DClass.reInitialize(seed);
            }
            // The single-octave generator call takes the amplitude, absolute flag and both colors
            // itself and writes straight into the target. The method returns before the null
            // effect could be read.
            if (octaves == 1)
            {
                // With tiling, the tileable generator call is used; otherwise the plain one is.
                if (tileable)
                {
                    oPerlinNoise2DClass.singleTileableNoise(freqXY[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                }
                else
                {
                    oPerlinNoise2DClass.singleNoise(freqXY[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                }
                return;
            }
            // The absolute flag is fixed when the effect is constructed. A change while buffers
            // are being reused therefore needs a new effect, re-linked to the same brushes.
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            // Colors and amplitudes are written on every call because they can change while
            // buffers and effect are reused.
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            // Each octave i draws freqXY[i] at aOffset[i] into layer i with no amplitude argument.
            // Amplitudes reach the image only through the effect's aAmplitude.
            for (i = 0; i < octaves; i++)
            {
                if (tileable)
                {
                    oPerlinNoise2DClass.tileableNoise(freqXY[i], aOffset[i], absolute, aWriteableBitmap[i]);
                }
                else
                {
                    oPerlinNoise2DClass.noise(freqXY[i], aOffset[i], absolute, aWriteableBitmap[i]);
                }
            }
            // Attaching the effect to the generator's currentUIElement and rendering that element
            // is what combines the layers. Invalidate then makes the newly written pixels show.
            oPerlinNoise2DClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oPerlinNoise2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Same flow as the single-flag Perlin blend, with horizontal and vertical tiling chosen
        /// separately.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, bool absolute, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }

            bool loadup =
                oPerlinNoise2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oPerlinNoise2DClass.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oPerlinNoise2DClass == null)
            {
                this.seed = seed;
                oPerlinNoise2DClass = new PerlinNoise2D.PerlinNoise2DClass(seed);
                oPerlinNoise2DClass.customUIElement = iUIElement;
                oPerlinNoise2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oPerlinNoise2DClass.reInitialize(seed);
            }

            if (octaves == 1)
            {
                // Tiled noise is used when either flag is set, and both flags go to the generator.
                // For example, tileableX true and tileableY false still takes this branch, and the
                // generator receives false for Y.
                if (tileableX || tileableY)
                {
                    oPerlinNoise2DClass.singleTileableNoise(freqXY[0], aOffset[0], aAmplitude[0], absolute, tileableX, tileableY, c1, c2, oWriteableBitmap);
                }
                else
                {
                    oPerlinNoise2DClass.singleNoise(freqXY[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                }
                return;
            }
            // As in the single-flag version, only a changed absolute flag forces a new effect when
            // the buffers are kept.
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                // The same either-flag rule chooses the tiled call for each layer.
                if (tileableX || tileableY)
                {
                    oPerlinNoise2DClass.tileableNoise(freqXY[i], aOffset[i], absolute, tileableX, tileableY, aWriteableBitmap[i]);
                }
                else
                {
                    oPerlinNoise2DClass.noise(freqXY[i], aOffset[i], absolute, aWriteableBitmap[i]);
                }
            }
            oPerlinNoise2DClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oPerlinNoise2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }

        /// <summary>
        /// Perlin cosine blend. The layers are combined by NoiseBlenderCosineEffect, which also
        /// receives a halved overall amplitude, a multiplier scaled to the target's pixel size and
        /// a shift. There is no one-octave shortcut: one octave still goes through the effect,
        /// constructed with 0.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }

            bool loadup =
                oPerlinNoise2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oPerlinNoise2DClass.thisSize);

            int i;

            // The cosine path keeps its own effect in oNoiseBlenderCosineEffect. It shares
            // aWriteableBitmap and aImageBrush with the plain blend, so whichever path ran last
            // owns those buffers; clearing the plain count makes the plain blend rebuild its own.
            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                // Built with octaves - 1 like the plain effect, but with no absolute argument,
                // since every cosine layer is drawn with absolute set.
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    // Layers take the target's pixel size, as on the plain path.
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            // Same lazy creation and seed rule as the plain Perlin blend.
            if (oPerlinNoise2DClass == null)
            {
                this.seed = seed;
                oPerlinNoise2DClass = new PerlinNoise2D.PerlinNoise2DClass(seed);
                oPerlinNoise2DClass.customUIElement = iUIElement;
                oPerlinNoise2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oPerlinNoise2DClass.reInitialize(seed);
            }
            // Colors and per-octave amplitudes are set on each call, since the effect may be fresh
            // or reused.
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            // Half the caller's amplitude is passed on; for example, 3 becomes 1.5.
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            // xyMult is scaled by the target's size: X by the pixel width and Y by the pixel
            // height. For example, (0.02, 0.01) on a 400x300 bitmap becomes (8, 3).
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;
            // absolute is true for every layer here, since the cosine overloads take no absolute
            // flag.
            for (i = 0; i < octaves; i++)
            {
                if (tileable)
                {
                    oPerlinNoise2DClass.tileableNoise(freqXY[i], aOffset[i], true, aWriteableBitmap[i]);
                }
                else
                {
                    oPerlinNoise2DClass.noise(freqXY[i], aOffset[i], true, aWriteableBitmap[i]);
                }
            }
            // The cosine effect, not the plain one, is attached before rendering. A later plain
            // call swaps the element's effect back when it attaches its own.
            oPerlinNoise2DClass.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oPerlinNoise2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Perlin cosine blend with separate tiling flags; otherwise the same steps as the
        /// single-flag cosine blend.
        /// </summary>
        public void noises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }

            bool loadup =
                oPerlinNoise2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oPerlinNoise2DClass.thisSize);

            int i;

            // Same rebuild test as the single-flag cosine path, but here the brushes are linked to
            // the effect after the generator step rather than inside this block.
            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
            }
            if (oPerlinNoise2DClass == null)
            {
                this.seed = seed;
                oPerlinNoise2DClass = new PerlinNoise2D.PerlinNoise2DClass(seed);
                oPerlinNoise2DClass.customUIElement = iUIElement;
                oPerlinNoise2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oPerlinNoise2DClass.reInitialize(seed);
            }
            // Linking the brushes here runs on every call, so the effect always points at the
            // current aImageBrush array.
            oNoiseBlenderCosineEffect.aInput = aImageBrush;
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;
            for (i = 0; i < octaves; i++)
            {
                // Either tiling flag selects the tiled call, and the two flags go through
                // unchanged.
                if (tileableX || tileableY)
                {
                    oPerlinNoise2DClass.tileableNoise(freqXY[i], aOffset[i], true, tileableX, tileableY, aWriteableBitmap[i]);
                }
                else
                {
                    oPerlinNoise2DClass.noise(freqXY[i], aOffset[i], true, aWriteableBitmap[i]);
                }
            }
            oPerlinNoise2DClass.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oPerlinNoise2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region Perlin2D Turbulences
        /// <summary>
        /// Seedless forwarder for Perlin turbulence with one tiling flag.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, bool absolute, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Perlin turbulence turns one base frequency and amplitude into per-octave arrays and
        /// passes them to the plain Perlin blend, whose checks and buffers then apply. A null
        /// aOffset becomes octaves zero offsets. A non-null one must already hold exactly octaves
        /// entries, or the blend draws nothing.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, bool absolute, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            // Frequency doubles and amplitude is multiplied by persistence at each octave. For
            // example, base (4, 4), amplitude 1, persistence 0.5 and 3 octaves give (4, 4), (8,
            // 8), (16, 16) with weights 1, 0.5, 0.25.
            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2* fx;
                fy = 2* fy;
                aAmplitude[i] = amplitude;
                // The amplitude parameter itself serves as the running weight. The caller's
                // variable is unaffected because a float is passed by value.
                amplitude = amplitude * persistence;
            }

            noises(aFreqXY, octaves, seed, aOffset, aAmplitude, absolute, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for Perlin turbulence with separate tiling flags.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, bool absolute, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same octave construction as the single-flag turbulence, forwarding both tiling flags to
        /// the matching blend.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, bool absolute, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }

            noises(aFreqXY, octaves, seed, aOffset, aAmplitude, absolute, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for Perlin cosine turbulence.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, xyMult, shift, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// amplitude and persistence set only the per-octave weights. amplitudeCos is passed on
        /// separately as the cosine blend's overall amplitude, which that blend halves.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, bool tileable, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            // Same doubling and persistence steps as the plain turbulence; for example,
            // persistence 2 grows the weights 1, 2, 4 instead of shrinking them.
            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            noises(aFreqXY, octaves, seed, aOffset, aAmplitude, amplitudeCos, xyMult, shift, tileable, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for Perlin cosine turbulence with separate tiling flags.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, xyMult, shift, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same as the single-flag cosine turbulence, but forwards tileableX and tileableY.
        /// </summary>
        public void turbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, bool tileableX, bool tileableY, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            noises(aFreqXY, octaves, seed, aOffset, aAmplitude, amplitudeCos, xyMult, shift, tileableX, tileableY, c1, c2, oWriteableBitmap);
        }
        #endregion
        #region Perlin2D Blends
        /// <summary>
        /// Seedless forwarder for the plain noises2D blend without tiles.
        /// </summary>
        public void noises2D(Size[] freq, int octaves, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises2D(freq, octaves, new Random().Next(), aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the plain noises2D blend with one iSize tile per octave.
        /// </summary>
        public void noises2D(Size[] freq, ImprovedNoise2D.iSize[] tile, int octaves, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises2D(freq, tile, octaves, new Random().Next(), aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the noises2D cosine blend without tiles.
        /// </summary>
        public void noises2D(Size[] freq, int octaves, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises2D(freq, octaves, new Random().Next(), aOffset, aAmplitude, amplitude, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the noises2D cosine blend with tiles.
        /// </summary>
        public void noises2D(Size[] freq, ImprovedNoise2D.iSize[] tile, int octaves, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.noises2D(freq, tile, octaves, new Random().Next(), aOffset, aAmplitude, amplitude, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plain blend using the ImprovedNoise2D generator. It has no tiling flag, and its bounds
        /// and length checks match the Perlin blends.
        /// </summary>
        public void noises2D(Size[] freq, int octaves, int seed, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freq.Length != octaves) { return; }

            // Size comparison against oNoise2D rather than the Perlin generator, so each family
            // decides its own rebuild.
            bool loadup =
                oNoise2D == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oNoise2D.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            // Created and seeded like the Perlin generator, from the same shared seed field.
            if (oNoise2D == null)
            {
                this.seed = seed;
                oNoise2D = new ImprovedNoise2D.Noise2D(seed);
                oNoise2D.customUIElement = iUIElement;
                oNoise2D.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oNoise2D.reInitialize(seed);
            }

            // Single-octave case draws straight into the target and returns before the null effect
            // is read.
            if (octaves == 1)
            {
                oNoise2D.singleNoise(freq[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            // Each layer gets its own frequency and offset; the per-octave weights are applied by
            // the effect.
            for (i = 0; i < octaves; i++)
            {
                oNoise2D.noise(freq[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oNoise2D.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oNoise2D.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Tiled variant of the plain noises2D blend. tile must hold at least octaves entries,
        /// because tile[i] is read for each octave and only the other three arrays' lengths are
        /// compared.
        /// </summary>
        public void noises2D(Size[] freq, ImprovedNoise2D.iSize[] tile, int octaves, int seed, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freq.Length != octaves) { return; }

            bool loadup =
                oNoise2D == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oNoise2D.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oNoise2D == null)
            {
                this.seed = seed;
                oNoise2D = new ImprovedNoise2D.Noise2D(seed);
                oNoise2D.customUIElement = iUIElement;
                oNoise2D.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oNoise2D.reInitialize(seed);
            }
            if (octaves == 1)
            {
                // The single-octave tiled draw takes tile[0] together with frequency, offset and
                // amplitude.
                oNoise2D.singleNoise(freq[0], tile[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                // Each layer is drawn with its own tile; turbulence2D supplies tiles that double
                // per octave.
                oNoise2D.noise(freq[i], tile[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oNoise2D.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oNoise2D.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }

        /// <summary>
        /// noises2D cosine blend: layers are drawn with absolute set and combined by
        /// NoiseBlenderCosineEffect, with amplitude halved and xyMult scaled to pixel size as on
        /// the Perlin cosine path.
        /// </summary>
        public void noises2D(Size[] freq, int octaves, int seed, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freq.Length != octaves) { return; }

            bool loadup =
                oNoise2D == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oNoise2D.thisSize);

            int i;

            // Same rebuild rule as the other cosine paths; the stored plain count is cleared
            // because the shared buffers are replaced.
            if (octaves != octavesCos || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            if (oNoise2D == null)
            {
                this.seed = seed;
                oNoise2D = new ImprovedNoise2D.Noise2D(seed);
                oNoise2D.customUIElement = iUIElement;
                oNoise2D.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oNoise2D.reInitialize(seed);
            }
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            // Halves the overall amplitude, as every cosine blend does.
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            // Scaled by pixel size; for example, (0.5, 0.5) on 64x32 gives (32, 16).
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                oNoise2D.noise(freq[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oNoise2D.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oNoise2D.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Tiled noises2D cosine blend; as in the plain tiled version, tile must hold at least
        /// octaves entries.
        /// </summary>
        public void noises2D(Size[] freq, ImprovedNoise2D.iSize[] tile, int octaves, int seed, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freq.Length != octaves) { return; }

            bool loadup =
                oNoise2D == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oNoise2D.thisSize);

            int i;

            if (octaves != octavesCos || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            if (oNoise2D == null)
            {
                this.seed = seed;
                oNoise2D = new ImprovedNoise2D.Noise2D(seed);
                oNoise2D.customUIElement = iUIElement;
                oNoise2D.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oNoise2D.reInitialize(seed);
            }
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                // The layer is drawn with absolute set and tile[i] for octave i.
                oNoise2D.noise(freq[i], tile[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oNoise2D.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oNoise2D.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region Perlin2D Turbulences
        /// <summary>
        /// Seedless forwarder for turbulence2D without tiles.
        /// </summary>
        public void turbulence2D(Size freq, int octaves, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence2D(freq, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Builds doubling frequencies and persistence-scaled weights, then calls the plain untiled
        /// noises2D blend. A null aOffset becomes zero offsets.
        /// </summary>
        public void turbulence2D(Size freq, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freq.Width;
            fy = freq.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            this.noises2D(aFreqXY, octaves, seed, aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for turbulence2D with a base tile.
        /// </summary>
        public void turbulence2D(Size freq, ImprovedNoise2D.iSize tile, int octaves, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence2D(freq, tile, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Tiled turbulence2D doubles the tile with the frequency at each octave and passes the
        /// tiles to the tiled noises2D blend.
        /// </summary>
        public void turbulence2D(Size freq, ImprovedNoise2D.iSize tile, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freq.Width;
            fy = freq.Height;

            ImprovedNoise2D.iSize[] aTile = new ImprovedNoise2D.iSize[octaves];
            // A null tile starts at 256x256. A given tile is copied into a new iSize first, so the
            // doubling below never changes the caller's object.
            ImprovedNoise2D.iSize tileNext = (tile != null) ? new ImprovedNoise2D.iSize(tile.Width, tile.Height) : new ImprovedNoise2D.iSize(256, 256);

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                // Each octave gets its own iSize copy of the running tile; for example, a 256x256
                // start over three octaves gives 256, 512 and 1024 per side.
                aTile[i] = new ImprovedNoise2D.iSize(tileNext.Width, tileNext.Height);
                tileNext.Width *= 2; tileNext.Height *= 2;
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }

            this.noises2D(aFreqXY, aTile, octaves, seed, aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the untiled turbulence2D cosine version.
        /// </summary>
        public void turbulence2D(Size freq, int octaves, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence2D(freq, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same octave arrays as the plain turbulence2D, sent to the noises2D cosine blend with
        /// amplitudeCos, xyMult and shift.
        /// </summary>
        public void turbulence2D(Size freq, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freq.Width;
            fy = freq.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            noises2D(aFreqXY, octaves, seed, aOffset, aAmplitude, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the tiled turbulence2D cosine version.
        /// </summary>
        public void turbulence2D(Size freq, ImprovedNoise2D.iSize tile, int octaves, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.turbulence2D(freq, tile, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Tiled turbulence2D cosine version: frequency and tile both double per octave, with the
        /// same 256x256 default as the plain tiled turbulence.
        /// </summary>
        public void turbulence2D(Size freq, ImprovedNoise2D.iSize tile, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freq.Width;
            fy = freq.Height;


            ImprovedNoise2D.iSize[] aTile = new ImprovedNoise2D.iSize[octaves];
            // The caller's tile is copied before doubling, so it stays unchanged.
            ImprovedNoise2D.iSize tileNext = (tile != null) ? new ImprovedNoise2D.iSize(tile.Width, tile.Height) : new ImprovedNoise2D.iSize(256, 256);

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aTile[i] = new ImprovedNoise2D.iSize(tileNext.Width, tileNext.Height);
                tileNext.Width *= 2; tileNext.Height *= 2;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            noises2D(aFreqXY, aTile, octaves, seed, aOffset, aAmplitude, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        #endregion
        #region Simplex2D Blends
        /// <summary>
        /// Seedless forwarder for the plain simplex blend.
        /// </summary>
        public void simplexNoises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.simplexNoises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the simplex cosine blend.
        /// </summary>
        public void simplexNoises(Size[] freqXY, int octaves, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.simplexNoises(freqXY, octaves, new Random().Next(), aOffset, aAmplitude, amplitude, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plain blend using the Simplex2D generator. It has no tiling, and its checks, rebuild
        /// rule and one-octave shortcut are the same as the Perlin blend's.
        /// </summary>
        public void simplexNoises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }

            // Rebuild test against the simplex generator's own thisSize.
            bool loadup =
                oSimplex2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oSimplex2DClass.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oSimplex2DClass == null)
            {
                this.seed = seed;
                oSimplex2DClass = new Simplex2D.Simplex2DClass(seed);
                oSimplex2DClass.customUIElement = iUIElement;
                oSimplex2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oSimplex2DClass.reInitialize(seed);
            }
            // Single-octave simplex noise draws straight into the target with amplitude and colors
            // applied by the generator.
            if (octaves == 1)
            {
                oSimplex2DClass.singleNoise(freqXY[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            // A changed absolute flag with reused buffers rebuilds only the effect.
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                oSimplex2DClass.noise(freqXY[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oSimplex2DClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oSimplex2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Simplex cosine blend, with the same amplitude halving and pixel-size scaling of xyMult
        /// as the other cosine paths.
        /// </summary>
        public void simplexNoises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }

            bool loadup =
                oSimplex2DClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oSimplex2DClass.thisSize);

            int i;

            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            if (oSimplex2DClass == null)
            {
                this.seed = seed;
                oSimplex2DClass = new Simplex2D.Simplex2DClass(seed);
                oSimplex2DClass.customUIElement = iUIElement;
                oSimplex2DClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oSimplex2DClass.reInitialize(seed);
            }
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                // Cosine layers are drawn with absolute set.
                oSimplex2DClass.noise(freqXY[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oSimplex2DClass.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oSimplex2DClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region Simplex2D Turbulences
        /// <summary>
        /// Seedless forwarder for plain simplex turbulence.
        /// </summary>
        public void simplexTurbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.simplexTurbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Builds doubling frequencies and persistence-scaled weights, then calls the plain simplex
        /// blend. A null aOffset becomes zero offsets.
        /// </summary>
        public void simplexTurbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            simplexNoises(aFreqXY, octaves, seed, aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for simplex cosine turbulence.
        /// </summary>
        public void simplexTurbulence(Size freqXY, int octaves, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.simplexTurbulence(freqXY, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same octave arrays as the plain simplex turbulence, sent to the simplex cosine blend
        /// with amplitudeCos as its overall amplitude.
        /// </summary>
        public void simplexTurbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            simplexNoises(aFreqXY, octaves, seed, aOffset, aAmplitude, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        #endregion
        #region improvedNoise Blends
        /// <summary>
        /// Seedless forwarder for the plain improvedNoises blend with per-octave z offsets.
        /// </summary>
        public void improvedNoises(Size[] freqXY, int octaves, Size[] aOffset, float[] aZOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(freqXY, octaves, new Random().Next(), aOffset, aZOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the improvedNoises cosine blend with per-octave z offsets.
        /// </summary>
        public void improvedNoises(Size[] freqXY, int octaves, Size[] aOffset, float[] aZOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(freqXY, octaves, new Random().Next(), aOffset, aZOffset, aAmplitude, amplitude, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plain blend using the ImprovedNoise generator with a z offset per octave. aZOffset must
        /// hold exactly octaves entries like the other three arrays.
        /// </summary>
        public void improvedNoises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aZOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }
            if (aZOffset.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            if (octaves == 1)
            {
                // The single-octave call takes the z offset first, then frequency, offset,
                // amplitude, absolute flag and colors.
                oImprovedNoiseClass.singleNoise(aZOffset[0], freqXY[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                // Each layer uses aZOffset[i] alongside its own frequency and offset.
                oImprovedNoiseClass.noise(aZOffset[i], freqXY[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// improvedNoises cosine blend with z offsets. Layers are drawn with absolute set, the
        /// amplitude is halved and xyMult is scaled to the target's pixel size.
        /// </summary>
        public void improvedNoises(Size[] freqXY, int octaves, int seed, Size[] aOffset, float[] aZOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }
            if (aZOffset.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            // Same rebuild rule and buffer hand-over as the other 2D cosine paths.
            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                // Layer i uses aZOffset[i]; only the plain and cosine effects differ between this
                // and the plain blend.
                oImprovedNoiseClass.noise(aZOffset[i], freqXY[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region improvedNoise Turbulences
        /// <summary>
        /// Seedless forwarder for plain improvedTurbulence with z offsets.
        /// </summary>
        public void improvedTurbulence(Size freqXY, int octaves, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(freqXY, octaves, new Random().Next(), aOffset, aZOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Builds doubling frequencies and persistence-scaled weights, then calls the plain
        /// improvedNoises blend. Null aOffset or aZOffset become arrays of zeros. Z offsets are not
        /// scaled per octave; each octave uses its own entry as given.
        /// </summary>
        public void improvedTurbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }
            if (aZOffset == null)
            {
                aZOffset = new float[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }

            this.improvedNoises(aFreqXY, octaves, seed, aOffset, aZOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for improvedTurbulence cosine with z offsets.
        /// </summary>
        public void improvedTurbulence(Size freqXY, int octaves, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(freqXY, octaves, new Random().Next(), aOffset, aZOffset, amplitude, persistence, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same octave and null handling as the plain improvedTurbulence, sent to the
        /// improvedNoises cosine blend with amplitudeCos, xyMult and shift.
        /// </summary>
        public void improvedTurbulence(Size freqXY, int octaves, int seed, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }
            if (aZOffset == null)
            {
                aZOffset = new float[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            improvedNoises(aFreqXY, octaves, seed, aOffset, aZOffset, aAmplitude, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        #endregion
        #region improvedNoise3D Blends
        /// <summary>
        /// Seedless forwarder for the plain improvedNoises blend with per-octave tiles.
        /// </summary>
        public void improvedNoises(Size[] freqXY, ImprovedNoise2D.iSize[] aTile, int octaves, Size[] aOffset, float[] aZOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(freqXY, aTile, octaves, new Random().Next(), aOffset, aZOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the improvedNoises cosine blend with per-octave tiles.
        /// </summary>
        public void improvedNoises(Size[] freqXY, ImprovedNoise2D.iSize[] aTile, int octaves, Size[] aOffset, float[] aZOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(freqXY, aTile, octaves, new Random().Next(), aOffset, aZOffset, aAmplitude, amplitude, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Tiled improvedNoises blend; aTile joins the length checks, so all five arrays must hold
        /// exactly octaves entries.
        /// </summary>
        public void improvedNoises(Size[] freqXY, ImprovedNoise2D.iSize[] aTile, int octaves, int seed, Size[] aOffset, float[] aZOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }
            if (aZOffset.Length != octaves) { return; }
            if (aTile.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            if (octaves == 1)
            {
                // The single-octave tiled draw takes aTile[0] after frequency and before offset.
                oImprovedNoiseClass.singleNoise(aZOffset[0], freqXY[0], aTile[0], aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                // Each layer gets its z offset, frequency, tile and offset for octave i.
                oImprovedNoiseClass.noise(aZOffset[i], freqXY[i], aTile[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Tiled improvedNoises cosine blend with all five array lengths checked. It follows the
        /// same rebuild and parameter rules as the other 2D cosine paths.
        /// </summary>
        public void improvedNoises(Size[] freqXY, ImprovedNoise2D.iSize[] aTile, int octaves, int seed, Size[] aOffset, float[] aZOffset, float[] aAmplitude, float amplitude, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (freqXY.Length != octaves) { return; }
            if (aZOffset.Length != octaves) { return; }
            if (aTile.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                oNoiseBlenderCosineEffect = new NoiseBlenderCosineEffect(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                oNoiseBlenderCosineEffect.aInput = aImageBrush;
            }
            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            oNoiseBlenderCosineEffect.c1 = c1;
            oNoiseBlenderCosineEffect.c2 = c2;
            oNoiseBlenderCosineEffect.aAmplitude = aAmplitude;
            oNoiseBlenderCosineEffect.amplitude = 0.5f * amplitude;
            oNoiseBlenderCosineEffect.xyMult = new Point(xyMult.X * oWriteableBitmap.PixelWidth, xyMult.Y * oWriteableBitmap.PixelHeight);
            oNoiseBlenderCosineEffect.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                // Layers are drawn with absolute set and aTile[i] for each octave.
                oImprovedNoiseClass.noise(aZOffset[i], freqXY[i], aTile[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderCosineEffect;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region improvedNoise3D Turbulences
        /// <summary>
        /// Seedless forwarder for tiled improvedTurbulence.
        /// </summary>
        public void improvedTurbulence(Size freqXY, ImprovedNoise2D.iSize tile, int octaves, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(freqXY, tile, octaves, new Random().Next(), aOffset, aZOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Frequency and tile double per octave from a 256x256 default or a copy of the given tile.
        /// Null offset arrays become zeros, and the result goes to the tiled improvedNoises blend.
        /// </summary>
        public void improvedTurbulence(Size freqXY, ImprovedNoise2D.iSize tile, int octaves, int seed, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }
            if (aZOffset == null)
            {
                aZOffset = new float[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            ImprovedNoise2D.iSize[] aTile = new ImprovedNoise2D.iSize[octaves];
            // Copied before doubling, so the caller's tile keeps its size.
            ImprovedNoise2D.iSize tileNext = (tile != null) ? new ImprovedNoise2D.iSize(tile.Width, tile.Height) : new ImprovedNoise2D.iSize(256, 256);

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aTile[i] = new ImprovedNoise2D.iSize(tileNext.Width, tileNext.Height);
                tileNext.Width *= 2; tileNext.Height *= 2;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }

            this.improvedNoises(aFreqXY, aTile, octaves, seed, aOffset, aZOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for tiled improvedTurbulence cosine.
        /// </summary>
        public void improvedTurbulence(Size freqXY, ImprovedNoise2D.iSize tile, int octaves, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(freqXY, tile, octaves, new Random().Next(), aOffset, aZOffset, amplitude, persistence, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same tile, frequency and weight construction as the plain tiled improvedTurbulence, sent
        /// to the tiled cosine blend.
        /// </summary>
        public void improvedTurbulence(Size freqXY, ImprovedNoise2D.iSize tile, int octaves, int seed, Size[] aOffset, float[] aZOffset, float amplitude, float persistence, float amplitudeCos, System.Windows.Point xyMult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Size[octaves];
            }
            if (aZOffset == null)
            {
                aZOffset = new float[octaves];
            }

            Size[] aFreqXY = new Size[octaves];
            float[] aAmplitude = new float[octaves];

            double fx, fy;
            int i;

            fx = freqXY.Width;
            fy = freqXY.Height;

            ImprovedNoise2D.iSize[] aTile = new ImprovedNoise2D.iSize[octaves];
            ImprovedNoise2D.iSize tileNext = (tile != null) ? new ImprovedNoise2D.iSize(tile.Width, tile.Height) : new ImprovedNoise2D.iSize(256, 256);

            for (i = 0; i < octaves; i++)
            {
                aFreqXY[i] = new Size(fx, fy);
                fx = 2 * fx;
                fy = 2 * fy;
                aTile[i] = new ImprovedNoise2D.iSize(tileNext.Width, tileNext.Height);
                tileNext.Width *= 2; tileNext.Height *= 2;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            improvedNoises(aFreqXY, aTile, octaves, seed, aOffset, aZOffset, aAmplitude, amplitudeCos, xyMult, shift, c1, c2, oWriteableBitmap);
        }
        #endregion
        #region improvedNoise4D Blends
        /// <summary>
        /// Seedless forwarder for the plain plane-based blend.
        /// </summary>
        public void improvedNoises(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, Vector3d[] aMult, Vector3d[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(xPlane, yPlane, zPlane, octaves, new Random().Next(), aMult, aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for the plane-based cosine blend.
        /// </summary>
        public void improvedNoises(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, Vector3d[] aMult, Vector3d[] aOffset, float[] aAmplitude, float amplitude, Vector3d mult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedNoises(xPlane, yPlane, zPlane, octaves, new Random().Next(), aMult, aOffset, aAmplitude, amplitude, mult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plane-based blend: xPlane, yPlane and zPlane go to the ImprovedNoise generator for every
        /// octave, with a Vector3d multiplier and offset per octave. aMult is length-checked only
        /// for more than one octave, because the one-octave branch does not read it.
        /// </summary>
        public void improvedNoises(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, int seed, Vector3d[] aMult, Vector3d[] aOffset, float[] aAmplitude, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            if (octaves > 1 && aMult.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            if ((octaves != this.octaves) || loadup)
            {
                this.octaves = octaves;
                if (octaves > 1)
                {
                    oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                    aWriteableBitmap = new WriteableBitmap[octaves];
                    aImageBrush = new ImageBrush[octaves];
                    for (i = 0; i < octaves; i++)
                    {
                        aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                        aImageBrush[i] = new ImageBrush();
                        aImageBrush[i].ImageSource = aWriteableBitmap[i];
                    }
                    oNoiseBlenderEffect.aInput = aImageBrush;
                }
                else
                {
                    oNoiseBlenderEffect = null;
                }
            }

            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            if (octaves == 1)
            {
                // The single-octave plane draw uses aOffset[0] and aAmplitude[0] but no
                // multiplier.
                oImprovedNoiseClass.singleNoise(xPlane, yPlane, zPlane, aOffset[0], aAmplitude[0], absolute, c1, c2, oWriteableBitmap);
                return;
            }
            if (oNoiseBlenderEffect.absolute != absolute)
            {
                oNoiseBlenderEffect = new NoiseBlenderEffect(octaves - 1, absolute);
                oNoiseBlenderEffect.aInput = aImageBrush;
            }
            oNoiseBlenderEffect.c1 = c1;
            oNoiseBlenderEffect.c2 = c2;
            oNoiseBlenderEffect.aAmplitude = aAmplitude;
            for (i = 0; i < octaves; i++)
            {
                // Layer i gets aMult[i] and aOffset[i] along with the three planes.
                oImprovedNoiseClass.noise(xPlane, yPlane, zPlane, aMult[i], aOffset[i], absolute, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderEffect;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Plane-based cosine blend using NoiseBlenderCosineEffect3D. The effect gets the three
        /// planes, octave 0's offset and multiplier split into XY and Z parts, and a mult vector
        /// that, unlike xyMult on the 2D cosine paths, is not scaled by pixel size.
        /// </summary>
        public void improvedNoises(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, int seed, Vector3d[] aMult, Vector3d[] aOffset, float[] aAmplitude, float amplitude, Vector3d mult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }
            if (aOffset.Length != octaves) { return; }
            if (aAmplitude.Length != octaves) { return; }
            // With one octave this check is skipped, yet aMult[0] is read further down. aMult
            // therefore needs at least one element.
            if (octaves > 1 && aMult.Length != octaves) { return; }

            bool loadup =
                oImprovedNoiseClass == null ||
                !(new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight)).Equals(oImprovedNoiseClass.thisSize);

            int i;

            // Like the 2D cosine paths this checks octavesCos, which stays -1, so it rebuilds its
            // effect and the shared buffers on every call and clears the plain count so the plain
            // blends rebuild theirs.
            if ((octaves != octavesCos) || loadup)
            {
                this.octaves = -1;
                // Built with octaves - 1, like the 2D cosine effect.
                oNoiseBlenderCosineEffect3D = new NoiseBlenderCosineEffect3D(octaves - 1);
                aWriteableBitmap = new WriteableBitmap[octaves];
                aImageBrush = new ImageBrush[octaves];
                for (i = 0; i < octaves; i++)
                {
                    aWriteableBitmap[i] = new WriteableBitmap(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
                    aImageBrush[i] = new ImageBrush();
                    aImageBrush[i].ImageSource = aWriteableBitmap[i];
                }
                // The planes are handed to the effect each time it is rebuilt.
                oNoiseBlenderCosineEffect3D.xPlane = xPlane;
                oNoiseBlenderCosineEffect3D.yPlane = yPlane;
                oNoiseBlenderCosineEffect3D.zPlane = zPlane;
            }
            if (oImprovedNoiseClass == null)
            {
                this.seed = seed;
                oImprovedNoiseClass = new ImprovedNoise.ImprovedNoiseClass(seed);
                oImprovedNoiseClass.customUIElement = iUIElement;
                oImprovedNoiseClass.oCustomTransform = oTransform;
            }
            else if (this.seed != seed)
            {
                this.seed = seed;
                oImprovedNoiseClass.reInitialize(seed);
            }
            // Only octave 0's offset and multiplier reach the effect. For example, aOffset[0] =
            // (5000, 5000, 5000) gives offsetXY (5000, 5000) and offsetZ 5000.
            oNoiseBlenderCosineEffect3D.offsetXY = new Point(aOffset[0].x, aOffset[0].y);
            oNoiseBlenderCosineEffect3D.offsetZ = (float)aOffset[0].z;
            oNoiseBlenderCosineEffect3D.multXY = new Point(aMult[0].x, aMult[0].y);
            oNoiseBlenderCosineEffect3D.multZ = (float)aMult[0].z;
            // The brushes are linked on every call, not only when the buffers are rebuilt.
            oNoiseBlenderCosineEffect3D.aInput = aImageBrush;
            oNoiseBlenderCosineEffect3D.c1 = c1;
            oNoiseBlenderCosineEffect3D.c2 = c2;
            oNoiseBlenderCosineEffect3D.aAmplitude = aAmplitude;
            // Halves the overall amplitude, as on every cosine path.
            oNoiseBlenderCosineEffect3D.amplitude = 0.5f * amplitude;
            // mult goes in as given: x and y form xyMult, and z becomes zMult.
            oNoiseBlenderCosineEffect3D.xyMult = new Point(mult.x, mult.y);
            oNoiseBlenderCosineEffect3D.zMult = (float)mult.z;
            oNoiseBlenderCosineEffect3D.shift = shift;

            for (i = 0; i < octaves; i++)
            {
                // Layers are drawn with absolute set, each with its own multiplier and offset.
                oImprovedNoiseClass.noise(xPlane, yPlane, zPlane, aMult[i], aOffset[i], true, aWriteableBitmap[i]);
            }
            oImprovedNoiseClass.currentUIElement.Effect = oNoiseBlenderCosineEffect3D;
            oWriteableBitmap.Render(oImprovedNoiseClass.currentUIElement, oTransform);

            oWriteableBitmap.Invalidate();
        }
        #endregion
        #region improvedNoise4D Turbulences
        /// <summary>
        /// Seedless forwarder for plain plane-based turbulence.
        /// </summary>
        public void improvedTurbulence(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, Vector3d[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(xPlane, yPlane, zPlane, octaves, new Random().Next(), aOffset, amplitude, persistence, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Plane-based turbulence builds per-octave multipliers instead of frequencies and calls
        /// the plain plane-based blend. aOffset must hold at least octaves entries because it is
        /// indexed below, and the blend then requires exactly octaves.
        /// </summary>
        public void improvedTurbulence(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, int seed, Vector3d[] aOffset, float amplitude, float persistence, bool absolute, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Vector3d[octaves];
            }

            float[] aAmplitude = new float[octaves];

            float f = 1;
            int i;

            Vector3d[] aMult = new Vector3d[octaves];
            for (i = 0; i < octaves; i++)
            {
                // A missing offset, because aOffset was null or one of its entries was null,
                // becomes (5000, 5000, 5000). When the caller passed an array, that entry is
                // written into it.
                if (aOffset[i] == null)
                {
                    aOffset[i] = new Vector3d(5000, 5000, 5000);
                }
                // Multipliers start at (1, 1, 1) and double per octave, so four octaves give 1, 2,
                // 4 and 8 on all three axes.
                aMult[i] = new Vector3d(f, f, f);
                f = 2f * f;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }

            this.improvedNoises(xPlane, yPlane, zPlane, octaves, seed, aMult, aOffset, aAmplitude, absolute, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Seedless forwarder for plane-based cosine turbulence.
        /// </summary>
        public void improvedTurbulence(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, Vector3d[] aOffset, float amplitude, float persistence, float amplitudeCos, Vector3d mult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            this.improvedTurbulence(xPlane, yPlane, zPlane, octaves, new Random().Next(), aOffset, amplitude, persistence, amplitudeCos, mult, shift, c1, c2, oWriteableBitmap);
        }
        /// <summary>
        /// Same multiplier, offset and weight construction as the plain plane-based turbulence,
        /// sent to the plane-based cosine blend with amplitudeCos, mult and shift.
        /// </summary>
        public void improvedTurbulence(System.Windows.Media.ImageBrush xPlane, System.Windows.Media.ImageBrush yPlane, System.Windows.Media.ImageBrush zPlane, int octaves, int seed, Vector3d[] aOffset, float amplitude, float persistence, float amplitudeCos, Vector3d mult, float shift, System.Windows.Media.Color c1, System.Windows.Media.Color c2, WriteableBitmap oWriteableBitmap)
        {
            if ((octaves <= 0) || (octaves > 16)) { return; }

            if (aOffset == null)
            {
                aOffset = new Vector3d[octaves];
            }

            float[] aAmplitude = new float[octaves];

            float f = 1;
            int i;

            Vector3d[] aMult = new Vector3d[octaves];
            for (i = 0; i < octaves; i++)
            {
                // Null entries get the same (5000, 5000, 5000) default and are written into the
                // caller's array when one was passed.
                if (aOffset[i] == null)
                {
                    aOffset[i] = new Vector3d(5000, 5000, 5000);
                }
                aMult[i] = new Vector3d(f, f, f);
                f = 2f * f;
                aAmplitude[i] = amplitude;
                amplitude = amplitude * persistence;
            }
            improvedNoises(xPlane, yPlane, zPlane, octaves, seed, aMult, aOffset, aAmplitude, amplitudeCos, mult, shift, c1, c2, oWriteableBitmap);
        }
        #endregion

    }
}
