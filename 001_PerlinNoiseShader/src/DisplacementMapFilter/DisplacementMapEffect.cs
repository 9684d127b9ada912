/*
 * Runs a compiled pixel shader that samples a source image (sampler 0) and a displacement image
 * (sampler 1), loading the plain or the absolute-value shader file chosen at construction. The
 * scale the shader receives in constant register 0 is not the value callers set. The scaleXY
 * setter stores the value in oScaleXY and sends 255 * scale / source pixel size. Setting
 * sourceImage recomputes that from the stored scale, so the two may be set in either order. Until
 * a source image exists, the shader keeps its previous scale.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace PerlinNoiseShader.DisplacementMapFilter
{
    public class DisplacementMapEffect : ShaderEffect
    {

        private WriteableBitmap sourceBitmap;
        private WriteableBitmap displacementBitmap;
        public Size scaleXY
        {
                get
                {
                        // Returns the converted shader value: after setting 10 with a
                        // 510-pixel-wide source, Width reads back as 5.
                        return (Size)GetValue(scaleXYProperty);

                }
                set
                {
                        // Stored even with no source yet, so a later sourceImage set can apply it.
                        oScaleXY = value;

                        if (sourceBitmap != null)
                        {
                            Size s = new Size();
                            // Example: scale 10 on a 510-pixel-wide source gives 255 * 10 / 510 =
                            // 5.
                            s.Width = 255.0 * oScaleXY.Width / sourceBitmap.PixelWidth;
                            s.Height = 255.0 * oScaleXY.Height / sourceBitmap.PixelHeight;

                            SetValue(scaleXYProperty, s);
                        }

                }
        }
        private Size oScaleXY;

        public DisplacementMapEffect(bool abs)
        {
            // Starting at 1 means a source set before any scale still yields a scale of 255 /
            // pixel size.
            oScaleXY = new Size(1.0, 1.0);
            Uri u;
            
            if (abs)
                 u = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/AbsDisplacementShader.ps", UriKind.Relative);
            else
                u = new Uri("/PerlinNoiseShader;component/DisplacementMapFilter/DisplacementShader.ps", UriKind.Relative);

            this.PixelShader = new PixelShader() { UriSource = u };
            // Pushes the registered defaults to the shader so it starts with valid constants and
            // samplers.
            this.UpdateShaderValue(scaleXYProperty);
            this.UpdateShaderValue(sourceImageProperty);
            this.UpdateShaderValue(displacementImageProperty);
        }

        /// <summary>
        /// Registered as a Size, so the shader receives its Width and Height together in register
        /// 0.
        /// </summary>
        public static readonly DependencyProperty scaleXYProperty = DependencyProperty.Register("scaleXY", typeof(Size), typeof(DisplacementMapEffect), new PropertyMetadata(new Size(1.0,1.0), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty sourceImageProperty = RegisterPixelShaderSamplerProperty("sourceImage", typeof(DisplacementMapEffect), 0);
        public static readonly DependencyProperty displacementImageProperty = RegisterPixelShaderSamplerProperty("displacementImage", typeof(DisplacementMapEffect), 1);
        
        public WriteableBitmap sourceImage
        {
            set
            {
                // A fresh brush is made on each set; the previous one is simply replaced.
                ImageBrush oSourceImage = new ImageBrush();
                // A null value sets a brush with no image and keeps the scale constant.
                sourceBitmap = value;

                oSourceImage.ImageSource = sourceBitmap;

                SetValue(sourceImageProperty, oSourceImage);

                // The recomputation here repeats the scaleXY setter's formula, so the two must be
                // changed together.
                if (sourceBitmap != null)
                {
                    Size s = new Size();
                    s.Width = 255.0 * oScaleXY.Width / sourceBitmap.PixelWidth;
                    s.Height = 255.0 * oScaleXY.Height / sourceBitmap.PixelHeight;
                    SetValue(scaleXYProperty, s);
                }

            }
            get
            {
                return sourceBitmap;
            }
        }
        public WriteableBitmap displacementImage
        {
            set
            {
                ImageBrush oDisplacementImage = new ImageBrush();
                // Changing the displacement image does not touch the scale, which depends only on
                // the source size.
                displacementBitmap = value;

                oDisplacementImage.ImageSource = displacementBitmap;

                SetValue(displacementImageProperty, oDisplacementImage);

            }
            get
            {
                return displacementBitmap;
            }
        }
    }


}
