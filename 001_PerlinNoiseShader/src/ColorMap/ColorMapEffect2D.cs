/*
 * Recolors a source bitmap through a single color-map bitmap using ColorMapShader2D.ps. The source
 * goes on sampler register 0, the map on register 1, and a size constant in c0. Each bitmap setter
 * stores its bitmap in a brush created by the constructor and pushes that brush to the shader. The
 * size property converts between map dimensions and the 255/dimension values the shader receives.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System;

namespace PerlinNoiseShader.ColorMap
{
    public class ColorMapEffect2D : ShaderEffect
    {
        /// <summary>
        /// The default of 255/256 on both axes is the value for a 256 by 256 map.
        /// </summary>
        public static readonly DependencyProperty sizeProperty = DependencyProperty.Register("size",
                                           typeof(System.Windows.Size),
                                           typeof(ColorMapEffect2D),
                                           new PropertyMetadata(new System.Windows.Size(255.0 / 256, 255.0 / 256), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty sourceImageProperty = RegisterPixelShaderSamplerProperty("sourceImage", typeof(ColorMapEffect2D), 0);
        public static readonly DependencyProperty colorMapProperty = RegisterPixelShaderSamplerProperty("colorMap", typeof(ColorMapEffect2D), 1);
        private ImageBrush sourceImageBrush;
        private ImageBrush colorMapBrush;

        public WriteableBitmap sourceImage
        {
            get
            {
                return (sourceBitmap);
            }
            set
            {
                sourceBitmap = value;
                sourceImageBrush.ImageSource = sourceBitmap;
                SetValue(sourceImageProperty, sourceImageBrush);
            }
        }
        private WriteableBitmap sourceBitmap;
        public WriteableBitmap colorMap
        {
            get
            {
                return (colorMapBitmap);
            }
            set
            {
                colorMapBitmap = value;
                colorMapBrush.ImageSource = colorMapBitmap;
                SetValue(colorMapProperty, colorMapBrush);
            }
        }
        private WriteableBitmap colorMapBitmap;
        /// <summary>
        /// Callers work in map dimensions. Setting 256 by 128 stores 255/256 and 255/128, and the
        /// getter divides 255 by the stored values to return 256 by 128 again. A zero dimension
        /// stores infinity rather than throwing.
        /// </summary>
        public System.Windows.Size size
        {
            get
            {
                System.Windows.Size s = new System.Windows.Size();
                System.Windows.Size s1 = (System.Windows.Size)GetValue(sizeProperty);
                s.Width = 255.0 / s1.Width;
                s.Height = 255.0 / s1.Height;
                return (s);
            }
            set
            {
                System.Windows.Size s = new System.Windows.Size();
                s.Width = 255.0 / value.Width;
                s.Height = 255.0 / value.Height;
                SetValue(sizeProperty, s);
            }
        }
        public ColorMapEffect2D()
        {
            // Both brushes must exist before either bitmap setter runs, because the setters only
            // change their ImageSource.
            sourceImageBrush = new ImageBrush();
            colorMapBrush = new ImageBrush();
            Uri u = new Uri("/PerlinNoiseShader;component/ColorMap/ColorMapShader2D.ps", UriKind.Relative);
            PixelShader = new PixelShader { UriSource = u };
            // Pushes the current values, including the size default, into the shader loaded above.
            UpdateShaderValue(sizeProperty);
            UpdateShaderValue(sourceImageProperty);
            UpdateShaderValue(colorMapProperty);
        }
    }
}
