/*
 * Wraps the PrepPerlinNoise.ps pixel shader. Its two brush inputs, pArray on sampler register 0
 * and gArray on register 1, are exposed as dependency properties whose values pass straight to the
 * shader.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.PerlinNoise2D
{
    public class PrepPerlinNoiseEffect : ShaderEffect
    {
        public static readonly DependencyProperty pArrayProperty = RegisterPixelShaderSamplerProperty("pArray", typeof(PrepPerlinNoiseEffect), 0);
        public static readonly DependencyProperty gArrayProperty = RegisterPixelShaderSamplerProperty("gArray", typeof(PrepPerlinNoiseEffect), 1);
        public Brush pArray
        {
            get
            {
                return ((Brush)GetValue(pArrayProperty));
            }
            set
            {
                SetValue(pArrayProperty, value);
            }
        }
        public Brush gArray
        {
            get
            {
                return ((Brush)GetValue(gArrayProperty));
            }
            set
            {
                SetValue(gArrayProperty, value);
            }
        }

        public PrepPerlinNoiseEffect()
        {
            Uri u = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/PrepPerlinNoise.ps", UriKind.Relative);
            PixelShader = new PixelShader { UriSource = u };

            // Sends the current sampler values to the shader just loaded; later assignments reach
            // it through the property setters.
            UpdateShaderValue(pArrayProperty);
            UpdateShaderValue(gArrayProperty);
        }

    }
}
