/*
 * Loads a single compiled pixel shader from the assembly resources and exposes no inputs or
 * constants.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader
{
    public class TestShaderEffect : ShaderEffect
    {
        public TestShaderEffect()
        {
            Uri uri = new Uri("/PerlinNoiseShader;component/testshader.ps", UriKind.Relative);
            this.PixelShader = new PixelShader() { UriSource = uri };
        }
    }
}
