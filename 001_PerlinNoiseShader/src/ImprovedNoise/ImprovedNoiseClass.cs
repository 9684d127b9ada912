/*
 * Generates gradient noise on the GPU by configuring pixel shader effects and rendering one shared
 * element into WriteableBitmaps that callers pass in. reInitialize seeds the generator, builds
 * oPBrush through getP and two 256-pixel gradient textures through getG, and bakes a 256x256
 * texture through PrepImprovedNoiseEffect that the noise effects sample as pArray. Each render
 * method first matches thisSize to the target bitmap, then picks a prebuilt effect by the absolute
 * flag, attaches it to iUIElement, sets its constants and samplers, renders and invalidates. The
 * tiled overloads sample a per-tile-size texture cached in tileDictionary instead. Effects are
 * reused across calls, so any value a call does not set keeps what the last call on that effect
 * left.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PerlinNoiseShader.ImprovedNoise2D;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise {
    public class ImprovedNoiseClass : NoiseMask {
        /// <summary>
        /// Seeds from a fresh Random, so instances differ unless the seeded constructor is used.
        /// </summary>
        public ImprovedNoiseClass() : this(new Random().Next()) { }
        
        /// <summary>
        /// One rectangle is reused by getTileBrush for every tile size. The tileSize on its effect
        /// is changed before each render.
        /// </summary>
        private Rectangle tileRectangle = new Rectangle();
        private PrepTileableNoiseEffect oPrepTileableNoiseEffect = new PrepTileableNoiseEffect();

        public ImprovedNoiseClass(int random) {
            // The render methods draw iUIElement, so effects attached to it apply to this
            // rectangle.
            oDrawRectangle = new Rectangle();
            iUIElement = oDrawRectangle;
            aImprovedNoiseShaderEffect = new ImprovedNoiseShaderEffect[4];
            aImprovedNoiseShaderEffect3D = new ImprovedNoiseShaderEffect3D[5];
            // Builds one 2D effect per state value 0 to 3. The five-slot 3D array gets the same
            // four states here.
            for (int i = 0; i < 4; i++) {
                aImprovedNoiseShaderEffect[i] = new ImprovedNoiseShaderEffect((ImprovedNoiseShaderEffect.state)i);
                aImprovedNoiseShaderEffect3D[i] = new ImprovedNoiseShaderEffect3D((ImprovedNoiseShaderEffect3D.state)i);
            }
            reInitialize(random);
            // Creates the effect that noiseAdd reads from the addStandardAbs slot.
            aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.addStandardAbs] =new ImprovedNoiseShaderEffect3D(ImprovedNoiseShaderEffect3D.state.addStandardAbs);

        }
        /// <summary>
        /// Indexed by casting a state value to int. The render methods pick the single or standard
        /// entry, and its Abs form when absolute is true.
        /// </summary>
        private ImprovedNoiseShaderEffect[] aImprovedNoiseShaderEffect;
        private ImprovedNoiseShaderEffect3D[] aImprovedNoiseShaderEffect3D;

        /// <summary>
        /// These are 256x1 gradient textures built by getG. Pixel i of the G2 texture holds the
        /// gradient chosen from p[(i + 1) &amp; 255], one step ahead of pixel i of the G1 texture.
        /// </summary>
        private ImageBrush oG1ImageBrush;
        private ImageBrush oG2ImageBrush;

        private void getG() {
            // Sixteen gradient directions with components in -1..1. The last four rows repeat
            // earlier ones, giving exactly 16 rows for an index taken modulo 16.
            int[][] g = new int[][]{
                new int[]{-1,-1,0},
                new int[]{ 1,-1,0},
                new int[]{-1, 1,0},
                new int[]{ 1, 1,0},
                new int[]{-1,0,-1},
                new int[]{ 1,0,-1},
                new int[]{-1,0, 1},
                new int[]{ 1,0, 1},
                new int[]{0,-1,-1},
                new int[]{0, 1,-1},
                new int[]{0,-1, 1},
                new int[]{0, 1, 1},

                new int[]{-1,-1, 0},
                new int[]{ 1,-1, 0},
                new int[]{ 0,-1, 1},
                new int[]{0, 1, 1}
            };
            oG1ImageBrush = new ImageBrush();
            oG2ImageBrush = new ImageBrush();
            // One pixel for each index 0..255, packed as opaque ARGB.
            WriteableBitmap oG1WriteableBitmap = new WriteableBitmap(256, 1);
            WriteableBitmap oG2WriteableBitmap = new WriteableBitmap(256, 1);
            for (int i = 0; i < 256; i++) {
                // idx picks the row for p[i]. idx2 uses p[(i + 1) & 255], because + binds tighter
                // than &, so i = 255 wraps around to p[0].
                int idx = p[i] % 16;
                int idx2 = p[i + 1 & 255] % 16;
                int[] vals = g[idx];
                // Each component is shifted from -1..1 to 0..2 and stored in red, green and blue
                // with full alpha. For example, the row {-1, 1, 0} packs to 0xFF000201.
                int G1 = unchecked((int)0xFF000000) | ((vals[0] + 1) << 16) | ((vals[1] + 1) << 8) | (vals[2] + 1);
                vals = g[idx2];
                int G2 = unchecked((int)0xFF000000) | ((vals[0] + 1) << 16) | ((vals[1] + 1) << 8) | (vals[2] + 1);
                oG1WriteableBitmap.Pixels[i] = G1;
                oG2WriteableBitmap.Pixels[i] = G2;
            }
            // Invalidate publishes the writes to Pixels before the bitmaps become brush sources.
            oG1WriteableBitmap.Invalidate();
            oG2WriteableBitmap.Invalidate();
            oG1ImageBrush.ImageSource = oG1WriteableBitmap;
            oG2ImageBrush.ImageSource = oG2WriteableBitmap;
        }

        public WriteableBitmap oPrepBitmap;
        private ImageBrush oPrepBrush;

        /// <summary>
        /// Reseeds with a fresh random value. The overload below does the work.
        /// </summary>
        public void reInitialize() {
            reInitialize(new Random().Next());
        }
        public void reInitialize(int random) {
            // Stores the seed in thisSeed and rebuilds every texture that depends on the seed.
            // Tile textures already in tileDictionary are not rebuilt.
            oRandom = new Random(random);
            thisSeed = random;
            oPBrush = getP();
            
            getG();
            // A 256x256 opaque rectangle is rendered once through PrepImprovedNoiseEffect with
            // oPBrush as input. The result in oPrepBitmap becomes oPrepBrush, the pArray used by
            // the untiled and 3D methods.
            Rectangle tempRectangle = new Rectangle();
            tempRectangle.Width = 256;
            tempRectangle.Height = 256;
            tempRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            PrepImprovedNoiseEffect oPrepImprovedNoiseEffect = new PrepImprovedNoiseEffect();
            tempRectangle.Effect = oPrepImprovedNoiseEffect;
            oPrepImprovedNoiseEffect.pArray = oPBrush;
            oPrepBitmap = new WriteableBitmap(256, 256);
            oPrepBrush = new ImageBrush();
            oPrepBitmap.Render(tempRectangle, null);
            oPrepBitmap.Invalidate();
            oPrepBrush.ImageSource = oPrepBitmap;
            // tileRectangle is only configured here, with the same oPBrush. getTileBrush renders
            // it later, once per tile size.
            tileRectangle.Width = 256;
            tileRectangle.Height = 256;
            oPrepTileableNoiseEffect.pArray = oPBrush;
            tileRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            tileRectangle.Effect = oPrepTileableNoiseEffect;
        }

        /// <summary>
        /// Tile textures keyed by tile size. The tiled noise methods fill it on demand, and only
        /// clearTileList empties it, so each entry reflects the oPBrush in use when it was built.
        /// </summary>
        Dictionary<iSize, ImageBrush> tileDictionary = new Dictionary<iSize, ImageBrush>();

        public void clearTileList() {
            tileDictionary.Clear();
        }
        /// <summary>
        /// Creates a new 256x256 bitmap and brush on each call. It sets tileSize on the shared prep
        /// effect, zeroes the pixels and renders tileRectangle into the bitmap. The tileSize stays
        /// set on the effect after the method returns.
        /// </summary>
        private ImageBrush getTileBrush(iSize mySize) {
            WriteableBitmap tempBitmap = new WriteableBitmap(256, 256);
            
            ImageBrush tempBrush = new ImageBrush();
            tempBrush.ImageSource = tempBitmap;
            

            oPrepTileableNoiseEffect.tileSize = mySize;
            Array.Clear(tempBitmap.Pixels, 0, tempBitmap.Pixels.Length);
            tempBitmap.Render(tileRectangle, null);
            tempBitmap.Invalidate();
            return tempBrush;
        }

        /// <summary>
        /// Untiled overload with colours and amplitude. It uses the single or singleAbs effect and
        /// samples oPrepBrush.
        /// </summary>
        public void singleNoise(float z, Size freqXY, Size offset, float amplitude, bool absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            // The draw rectangle is rebuilt only when the target's pixel size differs from the
            // last one, since size below is scaled by thisSize.
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImprovedNoiseShaderEffect oImprovedNoiseShaderEffect = (absolute) ? aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.singleAbs] : aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.single];
            iUIElement.Effect = oImprovedNoiseShaderEffect;
            // Signed noise gets half the amplitude: an amplitude of 2 sends 1 when absolute is
            // false and 2 when it is true.
            oImprovedNoiseShaderEffect.amplitude = (absolute) ? amplitude : 0.5f * amplitude;
            oImprovedNoiseShaderEffect.c1 = c1;
            oImprovedNoiseShaderEffect.c2 = c2;
            oImprovedNoiseShaderEffect.z = z;
            // Frequency times pixel size: freqXY 0.01 on a 640x480 bitmap gives 6.4 x 4.8.
            // offsetXY is scaled by the same frequency, so an offset of (100, 50) becomes (1,
            // 0.5).
            oImprovedNoiseShaderEffect.size = new Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oImprovedNoiseShaderEffect.offsetXY = new Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            oImprovedNoiseShaderEffect.pArray = oPrepBrush;
            oImprovedNoiseShaderEffect.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect.g2Array = oG2ImageBrush;
            // Renders the shared element through oCustomTransform. Invalidate then makes the new
            // pixels visible.
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Standard overload with no colours or amplitude, because those properties exist only on
        /// the single-state effects.
        /// </summary>
        public void noise(float z, Size freqXY, Size offset, bool absolute, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImprovedNoiseShaderEffect oImprovedNoiseShaderEffect = (absolute) ? aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.standardAbs] : aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.standard];

            iUIElement.Effect = oImprovedNoiseShaderEffect;
            oImprovedNoiseShaderEffect.z = z;
            oImprovedNoiseShaderEffect.size = new Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oImprovedNoiseShaderEffect.offsetXY = new Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            oImprovedNoiseShaderEffect.pArray = oPrepBrush;
            oImprovedNoiseShaderEffect.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect.g2Array = oG2ImageBrush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        public void singleNoise(float z, Size freqXY, iSize tile, Size offset, float amplitude, bool absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImageBrush tempBrush = null;
            // Linear scan that compares keys with iSize.Equals. On a miss it builds the tile
            // texture and caches it, so later calls with an equal tile reuse it.
            foreach (var item in tileDictionary) {
                if (item.Key.Equals(tile)) {
                    tempBrush = item.Value;
                    break;
                }
            }
            if (tempBrush == null) {
                tempBrush = getTileBrush(tile);
                tileDictionary.Add(tile, tempBrush);
            }
            ImprovedNoiseShaderEffect oImprovedNoiseShaderEffect = (absolute) ? aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.singleAbs] : aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.single];
            iUIElement.Effect = oImprovedNoiseShaderEffect;
            oImprovedNoiseShaderEffect.amplitude = (absolute) ? amplitude : 0.5f * amplitude;
            oImprovedNoiseShaderEffect.c1 = c1;
            oImprovedNoiseShaderEffect.c2 = c2;
            oImprovedNoiseShaderEffect.z = z;
            oImprovedNoiseShaderEffect.size = new Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oImprovedNoiseShaderEffect.offsetXY = new Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            // The tile texture takes the place of oPrepBrush as pArray. Every other input matches
            // the untiled overload.
            oImprovedNoiseShaderEffect.pArray = tempBrush;
            oImprovedNoiseShaderEffect.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect.g2Array = oG2ImageBrush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Tiled standard overload. It shares the tile cache with the tiled singleNoise.
        /// </summary>
        public void noise(float z, Size freqXY, iSize tile, Size offset, bool absolute, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImageBrush tempBrush = null;
            foreach (var item in tileDictionary) {
                if (item.Key.Equals(tile)) {
                    tempBrush = item.Value;
                    break;
                }
            }
            if (tempBrush == null) {
                tempBrush = getTileBrush(tile);
                tileDictionary.Add(tile, tempBrush);
            }
            ImprovedNoiseShaderEffect oImprovedNoiseShaderEffect = (absolute) ? aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.standardAbs] : aImprovedNoiseShaderEffect[(int)ImprovedNoiseShaderEffect.state.standard];
            iUIElement.Effect = oImprovedNoiseShaderEffect;
            oImprovedNoiseShaderEffect.z = z;
            oImprovedNoiseShaderEffect.size = new Size(freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height);
            oImprovedNoiseShaderEffect.offsetXY = new Size(offset.Width * freqXY.Width, offset.Height * freqXY.Height);
            oImprovedNoiseShaderEffect.pArray = tempBrush;
            oImprovedNoiseShaderEffect.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect.g2Array = oG2ImageBrush;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }

        /// <summary>
        /// 3D overload with colours. The three plane brushes feed the xArray, yArray and zArray
        /// samplers, and the offset is split into an XY pair and a Z value. No frequency is derived
        /// from thisSize here.
        /// </summary>
        public void singleNoise(ImageBrush xPlane, ImageBrush yPlane, ImageBrush zPlane, Vector3d offset, float amplitude, bool absolute, Color c1, Color c2, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImprovedNoiseShaderEffect3D oImprovedNoiseShaderEffect3D = (absolute) ? aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.singleAbs] : aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.single];
            iUIElement.Effect = oImprovedNoiseShaderEffect3D;
            oImprovedNoiseShaderEffect3D.amplitude = (absolute) ? amplitude : 0.5f * amplitude;
            oImprovedNoiseShaderEffect3D.c1 = c1;
            oImprovedNoiseShaderEffect3D.c2 = c2;
            oImprovedNoiseShaderEffect3D.pArray = oPrepBrush;
            oImprovedNoiseShaderEffect3D.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect3D.g2Array = oG2ImageBrush;
            oImprovedNoiseShaderEffect3D.offsetXY = new Size(offset.x, offset.y);
            oImprovedNoiseShaderEffect3D.offsetZ = (float)offset.z;
            oImprovedNoiseShaderEffect3D.xArray = xPlane;
            oImprovedNoiseShaderEffect3D.yArray = yPlane;
            oImprovedNoiseShaderEffect3D.zArray = zPlane;
            
            
            
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }
        /// <summary>
        /// Like the 3D singleNoise but without colours or amplitude, and it also splits mult into
        /// multXY and multZ.
        /// </summary>
        public void noise(ImageBrush xPlane, ImageBrush yPlane, ImageBrush zPlane, Vector3d mult, Vector3d offset, bool absolute, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            ImprovedNoiseShaderEffect3D oImprovedNoiseShaderEffect3D = (absolute) ? aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.standardAbs] : aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.standard];
            iUIElement.Effect = oImprovedNoiseShaderEffect3D;
            oImprovedNoiseShaderEffect3D.pArray = oPrepBrush;
            oImprovedNoiseShaderEffect3D.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect3D.g2Array = oG2ImageBrush;
            oImprovedNoiseShaderEffect3D.offsetXY = new Size(offset.x, offset.y);
            oImprovedNoiseShaderEffect3D.offsetZ = (float)offset.z;
            oImprovedNoiseShaderEffect3D.multXY = new Point(mult.x, mult.y);
            oImprovedNoiseShaderEffect3D.multZ = (float)mult.z;
            oImprovedNoiseShaderEffect3D.xArray = xPlane;
            oImprovedNoiseShaderEffect3D.yArray = yPlane;
            oImprovedNoiseShaderEffect3D.zArray = zPlane;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }

        /// <summary>
        /// Uses the addStandardAbs effect whatever the inputs, with input bound as an extra sampled
        /// brush. Otherwise it is set up like the 3D noise overload.
        /// </summary>
        public void noiseAdd(ImageBrush xPlane, ImageBrush yPlane, ImageBrush zPlane, ImageBrush input, Vector3d mult, Vector3d offset, WriteableBitmap oWriteableBitmap) {
            Size tempSize = new Size(oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight);
            if (!thisSize.Equals(tempSize)) {
                thisSize = tempSize;
                if (oDrawRectangle != null) {
                    createRectangle();
                }
            }
            
            ImprovedNoiseShaderEffect3D oImprovedNoiseShaderEffect3D = aImprovedNoiseShaderEffect3D[(int)ImprovedNoiseShaderEffect3D.state.addStandardAbs];

            
            iUIElement.Effect = oImprovedNoiseShaderEffect3D;
            oImprovedNoiseShaderEffect3D.pArray = oPrepBrush;
            oImprovedNoiseShaderEffect3D.g1Array = oG1ImageBrush;
            oImprovedNoiseShaderEffect3D.g2Array = oG2ImageBrush;
            oImprovedNoiseShaderEffect3D.multXY = new Point(mult.x, mult.y);
            oImprovedNoiseShaderEffect3D.multZ = (float)mult.z;
            oImprovedNoiseShaderEffect3D.offsetXY = new Size(offset.x, offset.y);
            oImprovedNoiseShaderEffect3D.offsetZ = (float)offset.z;
            oImprovedNoiseShaderEffect3D.xArray = xPlane;
            oImprovedNoiseShaderEffect3D.yArray = yPlane;
            oImprovedNoiseShaderEffect3D.zArray = zPlane;
            oImprovedNoiseShaderEffect3D.input = input;
            oWriteableBitmap.Render(iUIElement, oCustomTransform);
            oWriteableBitmap.Invalidate();
        }




    }
}
