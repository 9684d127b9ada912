/*
 * Wraps a compiled pixel shader resource as an effect whose sampler register 0 reads geoMap
 * through an ImageBrush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace VoxelSpacing.Shader
{
    public class IllumShader : ShaderEffect
	{
        private WriteableBitmap geomap;
        public IllumShader()
		{
			Uri pixelShaderUri = new Uri("/VoxelSpacing;component/Shader/illumination.ps", UriKind.Relative);
			this.PixelShader = new PixelShader() { UriSource = pixelShaderUri };
			// Sends the sampler property's current value to the new shader.
			this.UpdateShaderValue(geoBitmap);
		}

		public WriteableBitmap geoMap
		{
			get { return geomap; }
			set
			{
                ImageBrush oBrush = new ImageBrush();
                this.geomap = value;
                oBrush.ImageSource = geomap;
				this.SetValue(geoBitmap, oBrush);
			}
		}

		/// <summary>
		/// Registered as sampler 0, the register the shader samples for the height map.
		/// </summary>
		public static readonly DependencyProperty  geoBitmap =
			RegisterPixelShaderSamplerProperty("geoMap", typeof(IllumShader), 0);
	}
}
