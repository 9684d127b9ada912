/*
 * Wraps a compiled pixel shader that displaces a source image using a second displacement image,
 * exposed as samplers 0 and 1, with three float constants in registers 0 to 2. The constructor
 * picks one of two shader files by the flag, then pushes every registered default to the GPU. The
 * scale property keeps the caller's value in a field but sends the shader that value turned into a
 * fraction of the source width. That conversion is redone whenever either the scale or the source
 * image changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader.DisplacementMapFilter
{
    public class RadialDisplacementEffect : ShaderEffect
    {
        private WriteableBitmap sourceBitmap;
        private WriteableBitmap displacementBitmap;
        /// <summary>
        /// Unconverted scale as last set by the caller, kept so that assigning sourceImage later
        /// can redo the width-based conversion.
        /// </summary>
        private float fScale;

        public RadialDisplacementEffect(bool abs)
        {
            fScale = 1;
            Uri uri;
            if (abs)
                uri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/AbsRadialDisplacementShader.ps", 
                    UriKind.Relative);
            else
                uri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/RadialDisplacementShader.ps",
                   UriKind.Relative);
            PixelShader = new PixelShader() { UriSource = uri };

            // UpdateShaderValue sends each property's current value, here its metadata default, to
            // its register or sampler, so the shader starts with defined inputs before any setter
            // runs.
            this.UpdateShaderValue(scaleProperty);
            this.UpdateShaderValue(subLengthProperty);
            this.UpdateShaderValue(scaleLengtProperty);
            
            this.UpdateShaderValue(sourceImageProperty);
            this.UpdateShaderValue(displacementImageProperty);
        }

        /// <summary>
        /// The getter returns the converted value held by the dependency property, not fScale, so
        /// it reads back what was set only when the source is 255 pixels wide.
        /// </summary>
        public float scale
        {
            get
            {
                return (float)GetValue(scaleProperty);
            }
            set
            {
                fScale = value;
                if (sourceBitmap != null)
                {
                    // Example: a scale of 2 on a 510-pixel-wide source sends 255 * 2 / 510 = 1.
                    // With no source bitmap yet, only fScale is stored and the shader keeps its
                    // previous value.
                    SetValue(scaleProperty, 255 * fScale / sourceBitmap.PixelWidth);
                }
            }
        }

        public float subLength
        {
            get
            {
                return (float)GetValue(subLengthProperty);
            }
            set
            {
                SetValue(subLengthProperty, value);
            }
        }

        public float scaleLength
        {
            get
            {
                return (float)GetValue(scaleLengtProperty);
            }
            set
            {
                SetValue(scaleLengtProperty, value);
            }
        }

        public WriteableBitmap sourceImage
        {
            get
            {
                return sourceBitmap;
            }
            set
            {
                // A fresh ImageBrush is made on each assignment because sampler properties take a
                // Brush; a null bitmap still yields a brush, just with no image.
                ImageBrush img = new ImageBrush();
                sourceBitmap = value;
                img.ImageSource = sourceBitmap;
                SetValue(sourceImageProperty, img);
                if (sourceBitmap != null)
                {
                    SetValue(scaleProperty, 255 * fScale / sourceBitmap.PixelWidth);
                }
            }
        }

        public WriteableBitmap displacementImage
        {
            get
            {
                return displacementBitmap;
            }
            set
            {
                ImageBrush img = new ImageBrush();
                displacementBitmap = value;
                img.ImageSource = displacementBitmap;
                SetValue(displacementImageProperty, img);
            }
        }

        public static readonly DependencyProperty scaleProperty = DependencyProperty.Register("scale", typeof(float),
            typeof(RadialDisplacementEffect), new PropertyMetadata(1f, PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty subLengthProperty = DependencyProperty.Register("subLength", typeof(float),
            typeof(RadialDisplacementEffect), new PropertyMetadata(0f, PixelShaderConstantCallback(1)));

        public static readonly DependencyProperty scaleLengtProperty = DependencyProperty.Register("scaleLength", typeof(float),
            typeof(RadialDisplacementEffect), new PropertyMetadata(1f, PixelShaderConstantCallback(2)));

        public static readonly DependencyProperty sourceImageProperty =
            RegisterPixelShaderSamplerProperty("sourceImage", typeof(RadialDisplacementEffect), 0);

        public static readonly DependencyProperty displacementImageProperty =
            RegisterPixelShaderSamplerProperty("displacementImage", typeof(RadialDisplacementEffect), 1);
    }

}
