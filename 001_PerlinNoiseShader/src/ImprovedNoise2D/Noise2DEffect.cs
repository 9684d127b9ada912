/*
 * Wraps a family of compiled pixel shaders as one WPF ShaderEffect. Its constructor picks the
 * shader from a KindOf value, then pushes the starting value of each dependency property that
 * shader reads. Every kind gets size and offset. The single kinds add amplitude and two colours,
 * the non-tileable kinds bind two gradient brushes, and the tileable kinds bind one gradient brush
 * plus the tile and tile2 registers. The tile property converts between an integer period, held in
 * the clamped iSize pair, and the two fractional values the shader receives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise2D
{
    /// <summary>
    /// Each dependency property below is tied to a fixed shader register by its callback or sampler
    /// index, so a register number changed here has to match the compiled .ps files.
    /// </summary>
    public class Noise2DEffect : ShaderEffect
    {
        /// <summary>
        /// A name ending in Abs or Tileable picks the matching shader file. The single kinds also
        /// feed amplitude and the c1/c2 colours; the standard kinds do not.
        /// </summary>
        public enum KindOf
        {
            single,
            singleAbs,
            singleTileable,
            singleAbsTileable,
            standard,
            standardAbs,
            standardTileable,
            standardAbsTileable
        }

        public Noise2DEffect(KindOf eKindOf)
        {
            // UpdateShaderValue is called because the constant callbacks run only when a value
            // changes, so a default would otherwise never reach the shader. A property skipped for
            // the chosen kind is still sent the first time it is set.
            switch (eKindOf)
            {
                case KindOf.single:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/noiseShader.ps", UriKind.Relative) };
                    UpdateShaderValue(amplitudeProperty);
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(grad1Property);
                    UpdateShaderValue(grad2Property);
                    break;
                
                case KindOf.singleAbs:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/noiseShaderAbs.ps", UriKind.Relative) };
                    UpdateShaderValue(amplitudeProperty);
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(grad1Property);
                    UpdateShaderValue(grad2Property);
                    break;
                
                case KindOf.singleTileable:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/pnoiseShader.ps", UriKind.Relative) };
                    UpdateShaderValue(amplitudeProperty);
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(tileProperty);
                    UpdateShaderValue(tile2Property);
                    UpdateShaderValue(gradProperty);
                    break;

                case KindOf.singleAbsTileable:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/pnoiseShaderAbs.ps", UriKind.Relative) };
                    UpdateShaderValue(amplitudeProperty);
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(tileProperty);
                    UpdateShaderValue(tile2Property);
                    UpdateShaderValue(gradProperty);
                    break;
                
                case KindOf.standard:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/noiseShader2.ps", UriKind.Relative) };
                    UpdateShaderValue(grad1Property);
                    UpdateShaderValue(grad2Property);
                    break;

                case KindOf.standardAbs:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/noiseShader2Abs.ps", UriKind.Relative) };
                    UpdateShaderValue(grad1Property);
                    UpdateShaderValue(grad2Property);
                    break;

                case KindOf.standardTileable:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/pnoiseShader2.ps", UriKind.Relative) };
                    UpdateShaderValue(tileProperty);
                    UpdateShaderValue(tile2Property);
                    UpdateShaderValue(gradProperty);
                    break;
                // Catches standardAbsTileable and also any integer cast to KindOf outside the
                // defined values, so such a value loads the tileable Abs shader.
                default:
                    PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/pnoiseShader2Abs.ps", UriKind.Relative) };
                    UpdateShaderValue(tileProperty);
                    UpdateShaderValue(tile2Property);
                    UpdateShaderValue(gradProperty);
                    break;
            }

            // size and offset sit in registers c0 and c1 for every kind, so they are pushed once
            // after the switch.
            UpdateShaderValue(sizeProperty);
            UpdateShaderValue(offsetProperty);
        }

        public Size size
        {
            get { return (Size)GetValue(sizeProperty); }
            set { SetValue(sizeProperty, value); }
        }

        public Size offset
        {
            get { return (Size)GetValue(offsetProperty); }
            set { SetValue(offsetProperty, value); }
        }

        public float amplitude
        {
            get { return (float)GetValue(amplitudeProperty); }
            set { SetValue(amplitudeProperty, value); }
        }

        public Color c1
        {
            get { return (Color)GetValue(c1Property); }
            set { SetValue(c1Property, value); }
        }

        public Color c2
        {
            get { return (Color)GetValue(c2Property); }
            set { SetValue(c2Property, value); }
        }

        /// <summary>
        /// Reading gives back the period that was set: setting 64 stores 64/256 = 0.25, and reading
        /// gives 256 * 0.25 = 64.
        /// </summary>
        public iSize tile
        {
            // Scales the stored fraction back by 256. iSize then truncates and clamps to 2..256,
            // so the default (1, 1) reads as 256 by 256.
            get { 
                Size temp = (Size)GetValue(tileProperty);
                temp.Width = 256.0 * temp.Width;
                temp.Height = 256.0 * temp.Height;
                return new iSize(temp);
                }

            // Writes two registers from one integer period: tile gets period/256 in c5 and tile2
            // gets 1/period in c6, so 64 gives 0.25 and 0.015625. Because iSize keeps the period
            // between 2 and 256, 1/period never divides by zero. Dividing by 256, a power of two,
            // is exact, which is why the getter returns the same integer. A null value throws at
            // getSize before either register changes.
            set { 
                    Size temp = value.getSize();
                    //                                                      vvv - 1/tile
                    Size temp2 = new Size(1.0 / temp.Width, 1.0 / temp.Height);
                    //                          vvv - tile/tilesize
                    temp.Width /= 256.0;
                    temp.Height /= 256.0;
                    SetValue(tileProperty, temp);
                    SetValue(tile2Property, temp2);
                }
        }

        /// <summary>
        /// grad1 and grad2 use samplers s0 and s1 and are pushed only for the non-tileable kinds.
        /// The tileable kinds push grad on s2 instead.
        /// </summary>
        public Brush grad1
        {
            get { return (Brush)GetValue(grad1Property); }
            set { SetValue(grad1Property, value); }
        }

        public Brush grad2
        {
            get { return (Brush)GetValue(grad2Property); }
            set { SetValue(grad2Property, value); }
        }

        public Brush grad
        {
            get { return (Brush)GetValue(gradProperty); }
            set { SetValue(gradProperty, value); }
        }

        /// <summary>
        /// Constant registers run c0 to c6 in the order size, offset, amplitude, c1, c2, tile,
        /// tile2. Each callback copies the new value into its register whenever the property
        /// changes.
        /// </summary>
        public static readonly DependencyProperty sizeProperty = DependencyProperty.Register("size", typeof(Size), typeof(Noise2DEffect),
        new PropertyMetadata(new Size(0.05, 0.05), PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty offsetProperty = DependencyProperty.Register("offset", typeof(Size), typeof(Noise2DEffect),
        new PropertyMetadata(new Size(0, 0), PixelShaderConstantCallback(1)));

        /// <summary>
        /// The default is cast to float because WPF rejects a metadata default whose type differs
        /// from the registered type. For the same reason, a SetValue call with a double throws.
        /// </summary>
        public static readonly DependencyProperty amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(Noise2DEffect),
        new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));

        public static readonly DependencyProperty c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(Noise2DEffect),
        new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(3)));

        public static readonly DependencyProperty c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(Noise2DEffect),
        new PropertyMetadata(Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(4)));

        /// <summary>
        /// The defaults are what the tile setter writes for the whole 256 lattice: 256/256 and
        /// 1/256.
        /// </summary>
        public static readonly DependencyProperty tileProperty = DependencyProperty.Register("tile", typeof(Size), typeof(Noise2DEffect),
        new PropertyMetadata(new Size(1, 1), PixelShaderConstantCallback(5)));

        /// <summary>
        /// Within this class tile2 is written only by the tile setter, which keeps it the
        /// reciprocal of the period.
        /// </summary>
        public static readonly DependencyProperty tile2Property = DependencyProperty.Register("tile2", typeof(Size), typeof(Noise2DEffect),
        new PropertyMetadata(new Size(1.0 / 256, 1.0 / 256), PixelShaderConstantCallback(6)));

        public static readonly DependencyProperty grad1Property =
        RegisterPixelShaderSamplerProperty("grad1", typeof(Noise2DEffect), 0);

        public static readonly DependencyProperty grad2Property =
        RegisterPixelShaderSamplerProperty("grad2", typeof(Noise2DEffect), 1);

        public static readonly DependencyProperty gradProperty =
        RegisterPixelShaderSamplerProperty("grad", typeof(Noise2DEffect), 2);
    }

    /// <summary>
    /// Holds an integer width and height that every constructor and setter keeps between 2 and 256,
    /// so the tile setter can always divide by them.
    /// </summary>
    public class iSize
    {
        /// <summary>
        /// The parameterless constructor leaves both dimensions at the minimum of 2.
        /// </summary>
        private int width = 2;
        private int height = 2;

        public iSize()
        {
        }

        public iSize(int width, int height)
        {
            // Values at or below 2 become 2, and values at or above 256 become 256: new iSize(300,
            // 1) holds 256 by 2.
            this.width = width > 2 ? (width < 256 ? width : 256) : 2;
            this.height = height > 2 ? (height < 256 ? height : 256) : 2;
        }

        public iSize(Size oSize)
        {
            // The int cast truncates toward zero before clamping, so 76.8 becomes 76 and -5.0 ends
            // as 2.
            width = (int)oSize.Width;
            height = (int)oSize.Height;
            this.width = width > 2 ? (width < 256 ? width : 256) : 2;
            this.height = height > 2 ? (height < 256 ? height : 256) : 2;
        }

        public int Width
        {
            get { return width; }
            set { width = value > 2 ? (value < 256 ? value : 256) : 2; }
        }

        public int Height
        {
            get { return height; }
            set { height = value > 2 ? (value < 256 ? value : 256) : 2; }
        }

        /// <summary>
        /// Returns the pair as a WPF Size for the tile setter's double arithmetic.
        /// </summary>
        public Size getSize()
        {
            return new Size(width, height);
        }

        /// <summary>
        /// Two iSize values are equal when both dimensions match; null or any other type gives
        /// false.
        /// </summary>
        public override bool Equals(Object obj)
        {
       //Check for null and type.
            if (obj == null) { return false; }

            iSize p = obj as iSize;
            if (p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (width == p.width) && (height == p.height);
        }
    }
}
