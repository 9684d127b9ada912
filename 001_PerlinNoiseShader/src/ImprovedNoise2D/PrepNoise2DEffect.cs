/*
 * Runs one of three compiled pixel shaders, chosen by the Prep value passed to the constructor. It
 * takes two brush inputs: perm on sampler register 0 and grad on sampler register 1.
 * Noise2D.reInitialize uses one instance per Prep value to render its 256×256 lookup textures.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise2D
{
    public class PrepNoise2DEffect : ShaderEffect
    {
        public enum Prep { GRAD, GRAD1, GRAD2 }

        public PrepNoise2DEffect(Prep ePrep)
        {
            Uri uri;
            switch (ePrep)
            {
                case Prep.GRAD:
                    uri = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/gradShader.ps", UriKind.Relative);
                    break;
                case Prep.GRAD1:
                    uri = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/grad1Shader.ps", UriKind.Relative);
                    break;
                // GRAD2, and any value outside the enum, falls through to the third shader.
                default:
                    uri = new Uri("/PerlinNoiseShader;component/ImprovedNoise2D/grad2Shader.ps", UriKind.Relative);
                    break;
            }
            this.PixelShader = new PixelShader() { UriSource = uri };
            // Pushes both samplers' current values to the shader right after it is loaded.
            this.UpdateShaderValue(permProperty);
            this.UpdateShaderValue(gradProperty);
        }

        public Brush perm
        {
            get { return (Brush)GetValue(permProperty); }
            set { SetValue(permProperty, value); }
        }
        public Brush grad
        {
            get { return (Brush)GetValue(gradProperty); }
            set { SetValue(gradProperty, value); }
        }

        public static readonly DependencyProperty permProperty =
             RegisterPixelShaderSamplerProperty("perm", typeof(PrepNoise2DEffect), 0);
        public static readonly DependencyProperty gradProperty =
             RegisterPixelShaderSamplerProperty("grad", typeof(PrepNoise2DEffect), 1);
    }
}
