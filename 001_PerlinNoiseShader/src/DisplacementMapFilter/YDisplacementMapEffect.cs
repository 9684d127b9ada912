/*
 * Wraps a compiled pixel shader that takes a source image, a displacement image and one float
 * scale constant. The constructor loads one of two shader files depending on the abs flag. The
 * image setters wrap each bitmap in an ImageBrush bound to sampler 0 or 1. The scale is kept in
 * pixels in fScale and turned into the shader constant whenever the scale or the source image
 * changes, so the two can be set in either order.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader.DisplacementMapFilter {
    public class YDisplacementMapEffect : ShaderEffect {

        /// <summary>
        /// Shader constant register 0. It holds the normalised value, not the pixel scale kept in
        /// fScale.
        /// </summary>
        public static readonly DependencyProperty scaleProperty =
            DependencyProperty.Register("scale", typeof(float), typeof(YDisplacementMapEffect),
                new PropertyMetadata((float)1.0, PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty sourceImageProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("sourceImage", typeof(YDisplacementMapEffect), 0);

        public static readonly DependencyProperty displacementImageProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("displacementImage", typeof(YDisplacementMapEffect), 1);

        /// <summary>
        /// The source bitmap is kept so the scale conversion can read its width. The getters return
        /// these bitmaps, not the brushes built from them.
        /// </summary>
        private WriteableBitmap sourceBitmap;
        private WriteableBitmap displacementBitmap;
        private float fScale;

        public YDisplacementMapEffect(bool abs) {
            fScale = 1;
            Uri oUri;
            // The abs flag is the only difference between the two ways of building this effect: it
            // selects which shader file is loaded.
            if (abs) {
                oUri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/1DAbsDisplacementShader.ps", UriKind.Relative);
            } else {
                oUri = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/1DDisplacementShader.ps", UriKind.Relative);
            }
            PixelShader = new PixelShader() { UriSource = oUri };
            // Pushes the registered defaults (scale 1 and the sampler defaults) to the shader once
            // it is assigned.
            UpdateShaderValue(scaleProperty);
            UpdateShaderValue(sourceImageProperty);
            UpdateShaderValue(displacementImageProperty);
        }

        public float scale {
            // Returns the normalised shader value, so once a source is set it differs from the
            // pixel scale that was assigned. Before any source is set it is the default 1.
            get {
                return (float)GetValue(scaleProperty);
            }
            set {
                fScale = value;
                if (sourceBitmap != null) {
                    // Converts a pixel scale into the shader's normalised units: an 8-bit map
                    // value of 255 times scale over the width. For example, scale 10 on a 255px
                    // source gives 10.
                    // If no source bitmap is set yet, only fScale is stored; the sourceImage
                    // setter applies it later.
                    SetValue(scaleProperty, 255 * fScale / sourceBitmap.PixelWidth);
                }
            }
        }

        public WriteableBitmap sourceImage {
            get {
                return sourceBitmap;
            }
            set {
                // A new brush is made on every set. A null bitmap still binds a brush with no
                // image and leaves the scale constant unchanged.
                ImageBrush myBrush = new ImageBrush();
                sourceBitmap = value;
                myBrush.ImageSource = sourceBitmap;
                SetValue(sourceImageProperty, myBrush);
                if (sourceBitmap != null) {
                    SetValue(scaleProperty, 255 * fScale / sourceBitmap.PixelWidth);
                }

            }
        }

        public WriteableBitmap displacementImage {
            get {
                return displacementBitmap;
            }
            set {
                // No scale recalculation here, because the conversion reads only the source width.
                ImageBrush myBrush = new ImageBrush();
                displacementBitmap = value;
                myBrush.ImageSource = displacementBitmap;
                SetValue(displacementImageProperty, myBrush);
            }
        }

    }

}
