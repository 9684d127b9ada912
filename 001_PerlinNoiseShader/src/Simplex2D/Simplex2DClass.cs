/*
 * Renders two-dimensional simplex noise into WriteableBitmaps on the GPU. reInitialize seeds a
 * random source and builds three lookup textures in order: a permutation brush, a 256-entry
 * gradient brush derived from it, and a 256 by 256 gradient table that a shader renders from the
 * first two. singleNoise and noise each pick one of four prebuilt Simplex2DShaderEffect variants.
 * They feed it the lookup brushes and scaling values, then render the drawing element through it
 * into the target bitmap.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;

namespace PerlinNoiseShader.Simplex2D
{
    /* Simplex Noise in 2 Dimensions
     */
    public class Simplex2DClass : NoiseMask
    {
        /// <summary>
        /// Permutation texture from getP; it is an input to both later lookups and to every noise
        /// render.
        /// </summary>
        private ImageBrush oPImageBrush;
        private ImageBrush oGi1GradImageBrush;
        private ImageBrush oGi02GradImageBrush;
        /// <summary>
        /// Indexed by the Simplex2DShaderEffect.state values 0 to 3; the same instances are reused
        /// on every render.
        /// </summary>
        private Simplex2DShaderEffect[] aSimplex2DShaderEffect;
        public Simplex2DClass()
            : this(new System.Random().Next())
        {
        }
        public Simplex2DClass(int seed)
        {
            thisSeed = seed;
            oDrawRectangle = new System.Windows.Shapes.Rectangle();
            iUIElement = oDrawRectangle;
            
            // Must run before the effects are used, because every render reads the three brushes
            // it builds.
            reInitialize(seed);

            aSimplex2DShaderEffect = new Simplex2DShaderEffect[4];
            for (int k = 0; k < 4; k++)
                aSimplex2DShaderEffect[k] = new Simplex2DShaderEffect((Simplex2DShaderEffect.state)k);
        }
        private void createGi1GradBrush()
        {
            // The twelve cube-edge gradient vectors; only their x and y components are written to
            // the texture.
            int[][] g = new int[][]{
                new int[] { 1, 1, 0 }, new int[] {-1, 1, 0 }, new int[] { 1, -1, 0 }, new int[] {-1, -1, 0 },
                new int[] { 1, 0, 1 }, new int[] {-1, 0, 1 }, new int[] { 1, 0, -1 }, new int[] {-1, 0, -1 },
                new int[] { 0, 1, 1 }, new int[] { 0, -1, 1 }, new int[] { 0, 1, -1 }, new int[] { 0, -1, -1 }
            };

            WriteableBitmap oWriteableBitmap = new WriteableBitmap(256, 1);
            int gk;
            for (int k = 0; k < 256; k++)
            {
                // Entry k picks its gradient by p[k] modulo 12.
                gk = p[k] % 12;
                int[] iGi1Grad = g[gk];
                // Alpha is opaque, red holds x+1, green holds y+1, and blue stays zero; for
                // example, g[1] = (-1, 1, 0) becomes 0xFF000200.
                int color = unchecked((int)0xff000000) |
                    ((iGi1Grad[0] + 1) << 16) |                       //scale -1..1 to 0..2
                    ((iGi1Grad[1] + 1) << 8);
                oWriteableBitmap.Pixels[k] = color;
            }
            // Invalidate publishes the written Pixels so the brush below shows them.
            oWriteableBitmap.Invalidate();

            oGi1GradImageBrush = new System.Windows.Media.ImageBrush();
            oGi1GradImageBrush.ImageSource = oWriteableBitmap;
        }
        private void createGi02GradBrush()
        {
            WriteableBitmap oWriteableBitmap = new WriteableBitmap(256, 256);
            Image oImage = new Image();
            oImage.Arrange(new System.Windows.Rect(0, 0, 256, 256));
            oImage.Measure(new System.Windows.Size(256, 256));
            // A blank 256 by 256 source gives the effect a full-size surface to run over, so the
            // render fills every texel of the table.
            oImage.Source = new WriteableBitmap(256, 256);
            Gi02GradShaderEffect oGi02GradEffect = new Gi02GradShaderEffect();
            oGi02GradEffect.pArray = oPImageBrush;
            oGi02GradEffect.gi1GradArray = oGi1GradImageBrush;
            oImage.Effect = oGi02GradEffect;
            // Gi02GradShaderEffect computes the table from the permutation and gradient brushes,
            // which is why this step must follow theirs.
            oWriteableBitmap.Render(oImage, null);
            oWriteableBitmap.Invalidate();

            oGi02GradImageBrush = new ImageBrush();
            oGi02GradImageBrush.ImageSource = oWriteableBitmap;
        }
        public void reInitialize()
        {
            reInitialize(new System.Random().Next());
        }
        public void reInitialize(int seed)
        {
            thisSeed = seed;
            // A given seed yields a repeatable random source for the lookups built below.
            oRandom = new System.Random(seed);

            // Make permutation byte[512]    p    [i + 256] = p[i];
            // Grab with p[xi+256]
            oPImageBrush = getP();

            // Make gradient byte[512]    g    [i + 256] = g[i];
            // Grab with (p[xi + p[yi+256]]) % 12
            createGi1GradBrush();

            // Make gradient w/ length byte[512]   gk   [i + 256] = gk[i];
            // Grab with 2(p[xi + p[yi+256]]) % 12
            // This is shaded using Gi1Grad rather than a byte array.
            createGi02GradBrush();
        }
        public void singleNoise(System.Windows.Size freqXY, System.Windows.Size offset, float amplitude, bool absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap)
        {
            System.Windows.Size cSize = new System.Windows.Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            // Rebuilds the drawing rectangle only when the target bitmap's pixel size differs from
            // the last one used.
            if (!thisSize.Equals(cSize))
            {
                thisSize = cSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            Simplex2DShaderEffect oSimplex2DShaderEffect = absolute ? aSimplex2DShaderEffect[(int)Simplex2DShaderEffect.state.singleAbs] : aSimplex2DShaderEffect[(int)Simplex2DShaderEffect.state.single];
            iUIElement.Effect = oSimplex2DShaderEffect;
            // Signed variants get half the requested amplitude, so 1.0 becomes 0.5, while absolute
            // variants use it unchanged.
            oSimplex2DShaderEffect.amplitude = absolute ? amplitude : (amplitude * 0.5f);
            oSimplex2DShaderEffect.c1 = c1;
            oSimplex2DShaderEffect.c2 = c2;
            // Size is frequency times pixel size; 0.01 across a 512-pixel width gives 5.12. The
            // offset is scaled by the same frequency, so an offset of 100 at 0.01 becomes 1.
            oSimplex2DShaderEffect.size = new System.Windows.Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oSimplex2DShaderEffect.offset = new System.Windows.Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            // The brushes are reassigned on every call, so lookups rebuilt by reInitialize reach
            // the shared effect.
            oSimplex2DShaderEffect.pArray = oPImageBrush;
            oSimplex2DShaderEffect.gi1GradArray = oGi1GradImageBrush;
            oSimplex2DShaderEffect.gi02GradArray = oGi02GradImageBrush;
            // Invalidate after Render makes the rendered pixels visible to readers of the bitmap.
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Follows the same flow as singleNoise, but selects the standard or standardAbs variant
        /// and sets no colors or amplitude.
        /// </summary>
        public void noise(System.Windows.Size freqXY, System.Windows.Size offset, bool absolute, WriteableBitmap oWriteableBitmap)
        {
            System.Windows.Size cSize = new System.Windows.Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(cSize))
            {
                thisSize = cSize;
                if (oDrawRectangle != null)
                    createRectangle();
            }
            Simplex2DShaderEffect oSimplex2DShaderEffect = absolute ? aSimplex2DShaderEffect[(int)Simplex2DShaderEffect.state.standardAbs] : aSimplex2DShaderEffect[(int)Simplex2DShaderEffect.state.standard];
            iUIElement.Effect = oSimplex2DShaderEffect;
            oSimplex2DShaderEffect.size = new System.Windows.Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oSimplex2DShaderEffect.offset = new System.Windows.Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            oSimplex2DShaderEffect.pArray = oPImageBrush;
            oSimplex2DShaderEffect.gi1GradArray = oGi1GradImageBrush;
            oSimplex2DShaderEffect.gi02GradArray = oGi02GradImageBrush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
    }
}
