/*
 * Renders 2D noise into WriteableBitmaps supplied by the caller, using pixel shaders. The
 * constructor builds an 8×1 gradient bitmap. reInitialize then renders three 256×256 lookup
 * textures through PrepNoise2DEffect shaders from getP's brush and that gradient brush, and these
 * become the ImageSource of the grad, grad1 and grad2 brushes. Each noise or singleNoise call
 * picks one of eight cached Noise2DEffect instances, sets its parameters and renders iUIElement
 * into the target bitmap. Because instances are reused, properties set by one call persist into
 * later calls of the same kind.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using PerlinNoiseShader.ImprovedNoise;

namespace PerlinNoiseShader.ImprovedNoise2D
{
    public class Noise2D : NoiseMask
    {
        /// <summary>
        /// These brushes keep their identity across reInitialize; only their ImageSource is
        /// replaced. grad1 and grad2 feed the non-tileable effects, and grad feeds the tileable
        /// ones.
        /// </summary>
        private ImageBrush oGrad1Brush;
        private ImageBrush oGrad2Brush;
        private ImageBrush oGradBrush;
        private ImageBrush oGBrush;

        public Noise2D() : this(new Random().Next()) { }
        /// <summary>
        /// Indexed by the integer value of Noise2DEffect.KindOf: slot i holds the effect built with
        /// (KindOf)i, which is how the lookups below find each variant.
        /// </summary>
        private Noise2DEffect[] aNoise2DEffect = new Noise2DEffect[8];
        public Noise2D(int random)
            : base()
        {
            oDrawRectangle = new Rectangle();
            iUIElement = oDrawRectangle;

            for (int i = 0; i < 8; i++)
            {
                aNoise2DEffect[i] = new Noise2DEffect((Noise2DEffect.KindOf)i);
            }
            oGBrush = new ImageBrush();
            // getG must run before reInitialize, which reads oGBrush. The three gradient brushes
            // must also exist before reInitialize assigns their ImageSource.
            getG();
            oGradBrush = new ImageBrush();
            oGrad1Brush = new ImageBrush();
            oGrad2Brush = new ImageBrush();

            reInitialize(random);
        }
        /// <summary>
        /// Encodes eight 2D gradient vectors as pixels. Indices 0–3 give (±1, ±2) and indices 4–7
        /// give (±2, ±1), with the signs chosen by bits 0 and 1 of the index.
        /// </summary>
        private void getG()
        {
            WriteableBitmap oTempWriteableBitmap = new WriteableBitmap(8, 1);
            for (int i = 0; i < 8; i++)
            {
                int h = i & 7;
                int u, v;
                if (h < 4)
                {
                    u = ((h & 1) == 1) ? -1 : 1;
                    v = ((h & 2) == 2) ? -2 : 2;
                }
                else
                {
                    v = ((h & 1) == 1) ? -1 : 1;
                    u = ((h & 2) == 2) ? -2 : 2;
                }
                // Adding 2 turns components from -2..2 into 0..4, which fit in unsigned channels.
                // For example, i = 5 gives u = 2, v = -1, stored as red 4 and green 1.
                u += 2;
                v += 2;
                // Alpha is 255, red holds u, green holds v and blue stays 0.
                oTempWriteableBitmap.Pixels[i] = 0xff << 24 | u << 16 | v << 8;
            }
            oTempWriteableBitmap.Invalidate();
            oGBrush.ImageSource = oTempWriteableBitmap;
        }
        public void reInitialize() { reInitialize(new Random().Next()); }
        public void reInitialize(int random)
        {
            // The seed is stored in oRandom and thisSeed before getP builds the permutation brush.
            oRandom = new Random(random);
            thisSeed = random;
            // first we need to initialize the permutation table
            oPBrush = getP();
            Rectangle rect = new Rectangle() { Width = 256, Height = 256 };
            rect.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            PrepNoise2DEffect oPrepNoise2DEffect = new PrepNoise2DEffect(PrepNoise2DEffect.Prep.GRAD1);
            oPrepNoise2DEffect.perm = oPBrush;
            oPrepNoise2DEffect.grad = oGBrush;
            rect.Effect = oPrepNoise2DEffect;

            // Each of the three passes renders the same rectangle through a different prep shader
            // and captures the result in its own 256×256 bitmap, with Invalidate called after each
            // Render.
            WriteableBitmap oTempWriteableBitmap1 = new WriteableBitmap(256, 256);

            oTempWriteableBitmap1.Render(rect, null);
            oTempWriteableBitmap1.Invalidate();

            oPrepNoise2DEffect = new PrepNoise2DEffect(PrepNoise2DEffect.Prep.GRAD2);
            oPrepNoise2DEffect.perm = oPBrush;
            oPrepNoise2DEffect.grad = oGBrush;
            rect.Effect = oPrepNoise2DEffect;
            WriteableBitmap oTempWriteableBitmap2 = new WriteableBitmap(256, 256);

            oTempWriteableBitmap2.Render(rect, null);
            oTempWriteableBitmap2.Invalidate();

            oPrepNoise2DEffect = new PrepNoise2DEffect(PrepNoise2DEffect.Prep.GRAD);
            oPrepNoise2DEffect.perm = oPBrush;
            oPrepNoise2DEffect.grad = oGBrush;
            rect.Effect = oPrepNoise2DEffect;
            WriteableBitmap oTempWriteableBitmap = new WriteableBitmap(256, 256);

            oTempWriteableBitmap.Render(rect, null);
            oTempWriteableBitmap.Invalidate();

            // The brushes are assigned only after all three renders finish, so they keep their
            // previous textures until then.
            oGradBrush.ImageSource = oTempWriteableBitmap;
            oGrad1Brush.ImageSource = oTempWriteableBitmap1;
            oGrad2Brush.ImageSource = oTempWriteableBitmap2;
        }

        public void singleNoise(Size freq, Size offset, float amplitude, bool absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap)
        {
            #region common code
            // Recomputes the drawing area only when the target bitmap's pixel size differs from
            // the last call. Repeated calls with bitmaps of the same size skip createRectangle.
            Size thisNewSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(thisNewSize))
            {
                thisSize = thisNewSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            #endregion
            Noise2DEffect oNoise2DEffect = absolute ? aNoise2DEffect[(int)Noise2DEffect.KindOf.singleAbs] : aNoise2DEffect[(int)Noise2DEffect.KindOf.single];

            iUIElement.Effect = oNoise2DEffect;
            // Non-absolute noise gets half the amplitude, e.g. 1.0 becomes 0.5.
            oNoise2DEffect.amplitude = absolute ? amplitude : 0.5f * amplitude;
            oNoise2DEffect.c1 = c1;
            oNoise2DEffect.c2 = c2;
            // Multiplies frequency by the pixel dimensions: freq (0.01, 0.02) on a 256×128 bitmap
            // gives (2.56, 2.56).
            oNoise2DEffect.size = new Size(freq.Width * thisSize.Width, freq.Height * thisSize.Height);
            // Offset is multiplied by frequency, so offset (100, 50) at freq (0.01, 0.01) becomes
            // (1, 0.5).
            oNoise2DEffect.offset = new Size(offset.Width * freq.Width, offset.Height * freq.Height);
            oNoise2DEffect.grad1 = oGrad1Brush;
            oNoise2DEffect.grad2 = oGrad2Brush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        public void singleNoise(Size freq, iSize tile, Size offset, float amplitude, Boolean absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap)
        {
 
            #region common code
            Size thisNewSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(thisNewSize))
            {
                thisSize = thisNewSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            #endregion
            // Tileable variants read the single combined grad brush plus the tile value instead of
            // grad1 and grad2.
            Noise2DEffect oNoise2DEffect = absolute ? aNoise2DEffect[(int)Noise2DEffect.KindOf.singleAbsTileable] : aNoise2DEffect[(int)Noise2DEffect.KindOf.singleTileable];

            iUIElement.Effect = oNoise2DEffect;
            oNoise2DEffect.amplitude = absolute ? amplitude : 0.5f * amplitude;
            oNoise2DEffect.c1 = c1;
            oNoise2DEffect.c2 = c2;
            oNoise2DEffect.size = new Size(freq.Width * thisSize.Width, freq.Height * thisSize.Height);
            oNoise2DEffect.tile = tile;
            oNoise2DEffect.offset = new Size(offset.Width * freq.Width, offset.Height * freq.Height);
            oNoise2DEffect.grad = oGradBrush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        public void noise(Size freq, Size offset, bool absolute, WriteableBitmap oWriteableBitmap)
        {
            #region common code
            Size thisNewSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(thisNewSize))
            {
                thisSize = thisNewSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            #endregion
            // The standard variants never have amplitude, c1 or c2 set here, so those keep
            // whatever values the effect instance already holds.
            Noise2DEffect oNoise2DEffect = absolute ? aNoise2DEffect[(int)Noise2DEffect.KindOf.standardAbs] : aNoise2DEffect[(int)Noise2DEffect.KindOf.standard];
            iUIElement.Effect = oNoise2DEffect;

            oNoise2DEffect.size = new Size(freq.Width * thisSize.Width, freq.Height * thisSize.Height);
            oNoise2DEffect.offset = new Size(offset.Width * freq.Width, offset.Height * freq.Height);
            oNoise2DEffect.grad1 = oGrad1Brush;
            oNoise2DEffect.grad2 = oGrad2Brush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        public void noise(Size freq, iSize tile, Size offset, bool absolute, WriteableBitmap oWriteableBitmap)
        {
            #region common code
            Size thisNewSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(thisNewSize))
            {
                thisSize = thisNewSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            #endregion
            Noise2DEffect oNoise2DEffect = absolute ? aNoise2DEffect[(int)Noise2DEffect.KindOf.standardAbsTileable] : aNoise2DEffect[(int)Noise2DEffect.KindOf.standardTileable];
            iUIElement.Effect = oNoise2DEffect;

            oNoise2DEffect.size = new Size(freq.Width * thisSize.Width, freq.Height * thisSize.Height);
            oNoise2DEffect.tile = tile;
            oNoise2DEffect.offset = new Size(offset.Width * freq.Width, offset.Height * freq.Height);
            oNoise2DEffect.grad = oGradBrush;

            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
    }
}
