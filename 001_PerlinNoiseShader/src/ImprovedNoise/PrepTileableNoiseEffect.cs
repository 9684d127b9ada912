/*
 * Runs a pixel shader that reads a pArray brush through sampler 0 and two size constants, tile in
 * register 0 and tile2 in register 1. The tileSize property keeps these two as reciprocals: tile
 * is the size divided by 256 and tile2 is 256 divided by the size. Reading tileSize converts tile
 * back into the size that was set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise
{
    public class PrepTileableNoiseEffect : ShaderEffect
    {
        public PrepTileableNoiseEffect()
        {
            Uri uri = new Uri("/PerlinNoiseShader;component/ImprovedNoise/PrepTileableNoise.ps", UriKind.Relative);
            
            // add shader
            this.PixelShader = new PixelShader() { UriSource = uri };

            // Sends the registered defaults to the shader before any property is set.
            UpdateShaderValue(pArrayProperty);
            UpdateShaderValue(tileProperty);
            UpdateShaderValue(tile2Property);
        }

        public static readonly DependencyProperty pArrayProperty = RegisterPixelShaderSamplerProperty("pArray", typeof(PrepTileableNoiseEffect), 0);
        public static readonly DependencyProperty tileProperty = DependencyProperty.Register("tile", typeof(Size), typeof(PrepTileableNoiseEffect), new PropertyMetadata(new Size(256.0,256.0), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty tile2Property = DependencyProperty.Register("tile2", typeof(Size), typeof(PrepTileableNoiseEffect), new PropertyMetadata(new Size(1.0/256.0, 1.0/256.0), PixelShaderConstantCallback(1)));

        public Brush pArray { get { return (Brush)GetValue(pArrayProperty); } set { SetValue(pArrayProperty, value); } }

        public ImprovedNoise2D.iSize tileSize
        {
            set
            {
                // Example: a width of 512 gives tile 2 and tile2 0.5; a width of 0 makes tile2
                // infinite, because double division does not throw.
                double twidth = (value.Width / (256.0));
                double theight = (value.Height / 256.0);
                double tile2width = (256.0) / value.Width;
                double tile2height = (256.0) / value.Height;

                SetValue(tileProperty, new Size(twidth,theight));
                SetValue(tile2Property, new Size(tile2width,tile2height));
            }
            get 
            {
                // Multiplying by 256 undoes the setter's scaling, so reading back returns the size
                // last set.
                Size tSize = (Size)GetValue(tileProperty);
                tSize.Width *= 256.0;
                tSize.Height *= 256.0;
                return new ImprovedNoise2D.iSize(tSize);
            }
        }
    }
}
