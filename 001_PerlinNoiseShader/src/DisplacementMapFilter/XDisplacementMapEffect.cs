/*
 * Wraps a compiled pixel shader that samples a source bitmap and a displacement bitmap. The
 * constructor's abs flag chooses between two shader resources. The scale the caller sets is kept
 * in fScale, and it is written to shader constant register 0 only after being divided by the
 * source bitmap's pixel width. Scale and sourceImage can be set in either order, because each
 * setter reapplies the normalized value once a source bitmap exists.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader.DisplacementMapFilter
{
    public class XDisplacementMapEffect : ShaderEffect
    {
        private WriteableBitmap sourceBitmap;
        private WriteableBitmap displacementBitmap;
        private float fScale;

        public XDisplacementMapEffect(bool abs)
        {
            fScale = 1.0f;
            Uri uri;
            if (abs)
                uri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/1DAbsDisplacementShader2.ps", UriKind.Relative);
            else
                uri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/1DDisplacementShader2.ps", UriKind.Relative);
            this.PixelShader = new PixelShader() { UriSource = uri };
            // Pushes each property's current value to the shader, so the registers are filled
            // before any setter runs.
            this.UpdateShaderValue(scaleProperty);
            this.UpdateShaderValue(sourceImageProperty);
            this.UpdateShaderValue(displacementImageProperty);
        }

        public static readonly DependencyProperty scaleProperty =
            DependencyProperty.Register("scale", typeof(float), typeof(XDisplacementMapEffect),
            new PropertyMetadata(1.0f, PixelShaderConstantCallback(0)));

        public float scale
        {
            get { return (float)GetValue(scaleProperty); }
            set
            {
                fScale = value;
                if (sourceBitmap != null)
                {
                    // Stores 255 × scale / width, e.g. scale 2 on a 510-pixel-wide source gives
                    // 1.0. The getter therefore returns this normalized value rather than fScale.
                    // Without a source bitmap only fScale is kept.
                    SetValue(scaleProperty, 255.0f * fScale / sourceBitmap.PixelWidth);
                }
            }
        }

        public static readonly DependencyProperty sourceImageProperty =
             RegisterPixelShaderSamplerProperty("sourceImage", typeof(XDisplacementMapEffect), 0);
        public WriteableBitmap sourceImage
        {
            get { return sourceBitmap; }
            set
            {
                ImageBrush sourceBitmapBrush = new ImageBrush();
                sourceBitmap = value;
                sourceBitmapBrush.ImageSource = sourceBitmap;
                // The brush is set even when value is null; only the scale refresh is skipped
                // then.
                SetValue(sourceImageProperty, sourceBitmapBrush);
                if (sourceBitmap != null)
                {
                    SetValue(scaleProperty, 255.0f * fScale / sourceBitmap.PixelWidth);
                }
            }
        }

        public static readonly DependencyProperty displacementImageProperty =
             RegisterPixelShaderSamplerProperty("displacementImage", typeof(XDisplacementMapEffect), 1);
        public WriteableBitmap displacementImage
        {
            get { return displacementBitmap; }
            set
            {
                ImageBrush displacementBitmapBrush = new ImageBrush();
                displacementBitmap = value;
                displacementBitmapBrush.ImageSource = displacementBitmap;
                SetValue(displacementImageProperty, displacementBitmapBrush);
            }
        }
    }
}
