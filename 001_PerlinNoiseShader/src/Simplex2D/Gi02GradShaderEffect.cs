/*
 * Wraps the gi02Grad pixel shader, which has two texture inputs and no constant registers: pArray
 * on sampler 0 and gi1GradArray on sampler 1. The constructor pushes both sampler properties once
 * so the shader has its inputs bound before either brush is assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.Simplex2D
{
    public class Gi02GradShaderEffect : ShaderEffect
    {
        public Gi02GradShaderEffect()
        {
            Uri uri = new Uri("/PerlinNoiseShader;component/Simplex2D/gi02Grad.ps", UriKind.Relative);
            PixelShader = new PixelShader() { UriSource = uri };

            this.UpdateShaderValue(pArrayProperty);
            this.UpdateShaderValue(gi1GradArrayProperty);
        }

        public Brush pArray
        {
            get
            {
                return (Brush)GetValue(pArrayProperty);
            }
            set
            {
                SetValue(pArrayProperty, value);
            }
        }

        public Brush gi1GradArray
        {
            get
            {
                return (Brush)GetValue(gi1GradArrayProperty);
            }
            set
            {
                SetValue(gi1GradArrayProperty, value);
            }
        }

        /// <summary>
        /// These sampler numbers must match the slots the compiled shader reads from.
        /// </summary>
        public static readonly DependencyProperty pArrayProperty =
        RegisterPixelShaderSamplerProperty("pArray", typeof(Gi02GradShaderEffect), 0);

        public static readonly DependencyProperty gi1GradArrayProperty =
        RegisterPixelShaderSamplerProperty("gi1GradArray", typeof(Gi02GradShaderEffect), 1);
    }
}
