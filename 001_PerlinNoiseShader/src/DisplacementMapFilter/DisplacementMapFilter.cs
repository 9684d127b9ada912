/*
 * Wraps a compiled pixel shader as a WPF effect whose inputs are two brushes and a size. The
 * brushes go to sampler registers 0 and 1, and the size goes to constant register 0. The
 * constructor loads the shader, then pushes every input's current value to it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.DisplacementMapFilter
{
    public class DisplacementMapFilter : ShaderEffect
    {
        public DisplacementMapFilter()
        {
            // Relative URI to the compiled shader resource in the PerlinNoiseShader assembly.
            Uri uri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/DisplacementShader.ps", UriKind.Relative);
            PixelShader = new PixelShader { UriSource = uri };
            // Sends each property's current value, including the defaults, because the callbacks
            // only fire when a value changes.
            UpdateShaderValue(scaleXYProperty);
            UpdateShaderValue(sourceImageProperty);
            UpdateShaderValue(displacementImageProperty);
        }

        public Size scaleXY
        {
            get { return (Size)GetValue(scaleXYProperty); }
            set { SetValue(scaleXYProperty, value); }
        }

        public Brush sourceImage
        {
            get { return (Brush)GetValue(sourceImageProperty); }
            set { SetValue(sourceImageProperty, value); }
        }

        public Brush displacementImage
        {
            get { return (Brush)GetValue(displacementImageProperty); }
            set { SetValue(displacementImageProperty, value); }
        }

        /// <summary>
        /// Defaults to (1,1), so its width and height reach register 0 as a pair.
        /// </summary>
        public static readonly DependencyProperty scaleXYProperty =
            DependencyProperty.Register("scaleXY", typeof(Size), typeof(DisplacementMapFilter),
                new PropertyMetadata(new Size(1, 1), PixelShaderConstantCallback(0)));

        /// <summary>
        /// Indices 0 and 1 must match the shader's sampler registers.
        /// </summary>
        public static readonly DependencyProperty sourceImageProperty =
            RegisterPixelShaderSamplerProperty("sourceImage", typeof(DisplacementMapFilter), 0);

        public static readonly DependencyProperty displacementImageProperty =
            RegisterPixelShaderSamplerProperty("displacementImage", typeof(DisplacementMapFilter), 1);
    }
}
