/*
 * Loads a compiled pixel shader from the assembly's resources and exposes one brush input, pArray,
 * bound to sampler register 0. The constructor pushes the property's current value to the shader
 * so the register is initialised before use.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise
{
    public class PrepImprovedNoiseEffect : ShaderEffect
    {
        public PrepImprovedNoiseEffect()
        {
            Uri uri = new Uri("/PerlinNoiseShader;component/ImprovedNoise/PrepImprovedNoise.ps", UriKind.Relative);
            this.PixelShader = new PixelShader() { UriSource = uri };
            this.UpdateShaderValue(pArrayProperty);
        }

        public Brush pArray
        {
            get { return (Brush)GetValue(pArrayProperty); }
            set { SetValue(pArrayProperty, value); }
        }

        public static readonly DependencyProperty pArrayProperty =
             RegisterPixelShaderSamplerProperty("pArray", typeof(PrepImprovedNoiseEffect), 0);

    }
}
