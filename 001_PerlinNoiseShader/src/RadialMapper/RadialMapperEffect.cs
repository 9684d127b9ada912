/*
 * Applies a pixel shader, loaded from a component resource, to a WriteableBitmap and passes it two
 * float constants. The constructor registers the sampler and constant properties, attaches the
 * shader, then pushes their starting values; later sets of sourceImage, addLength or scale change
 * what the shader receives.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader.RadialMapper
{
    public class RadialMapperEffect : ShaderEffect
    {
        public readonly DependencyProperty sourceImageProperty;
        public readonly DependencyProperty addLengthProperty;
        public readonly DependencyProperty scaleProperty;

        /// <summary>
        /// Kept only so the getter can return the bitmap; the shader receives the ImageBrush built
        /// in the setter.
        /// </summary>
        WriteableBitmap oBitmap;

        #region Constructor

        public RadialMapperEffect()
        {
            sourceImageProperty = RegisterPixelShaderSamplerProperty("sourceImage", typeof(RadialMapperEffect), 0);
            // Index 0 sends addLength to shader constant register c0, starting at 0.
            addLengthProperty = DependencyProperty.Register("addLength", typeof(float), typeof(RadialMapperEffect), new PropertyMetadata(0.0f, PixelShaderConstantCallback(0)));
            // Sends scale to register c1, starting at 1.
            scaleProperty = DependencyProperty.Register("scale", typeof(float), typeof(RadialMapperEffect), new PropertyMetadata(1.0f, PixelShaderConstantCallback(1)));

            Uri pixeUri = new Uri("/PerlinNoiseShader;component/RadialMapper/RadialMapper.ps", UriKind.Relative);
            PixelShader = new PixelShader() { UriSource = pixeUri };

            // Pushes the starting values into the shader now, instead of waiting for a later
            // property change.
            UpdateShaderValue(sourceImageProperty);
            UpdateShaderValue(addLengthProperty);
            UpdateShaderValue(scaleProperty);
        }

        #endregion

        public WriteableBitmap sourceImage
        {
            get { return oBitmap; }
            set
            {
                oBitmap = value;
                // The sampler property holds a Brush, so the bitmap is wrapped in an ImageBrush
                // before it is set.
                ImageBrush oBrush = new ImageBrush();
                oBrush.ImageSource = oBitmap;
                SetValue(sourceImageProperty, oBrush);
            }
        }

        public float addLength
        {
            get { return (float)GetValue(addLengthProperty); }
            set { SetValue(addLengthProperty, value); }
        }

        public float scale
        {
            get { return (float)GetValue(scaleProperty); }
            set { SetValue(scaleProperty, value); }
        }

    }
}
