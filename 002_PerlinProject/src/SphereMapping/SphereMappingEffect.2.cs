using System;
using System.Windows;
using System.Windows.Media.Effects;
using PerlinNoiseShader;

namespace PerlinProject.SphereMapping {
    /// <summary>
    /// Wraps the sampler input onto a sphere. The shader receives a 3×3 rotation matrix packed into
    /// constant registers 0–4: four Points carry two elements each and a float carries the ninth.
    /// </summary>
    public class SphereMappingEffect : ShaderEffect {
        /// <summary>
        /// The register index given to PixelShaderConstantCallback must match the register the
        /// compiled shader reads. Renumbering here without rebuilding SphereMap.ps scrambles the
        /// matrix.
        /// </summary>
        public readonly DependencyProperty m00_m01Property =
      DependencyProperty.Register("m00_m01", typeof(Point), typeof(SphereMappingEffect),
        new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(0)));

        /// <summary>
        /// This pair crosses a row boundary, holding the last element of row 0 and the first of row
        /// 1. Getter and setter must keep the same split.
        /// </summary>
        public readonly DependencyProperty m02_m10Property =
      DependencyProperty.Register("m02_m10", typeof(Point), typeof(SphereMappingEffect),
        new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(1)));

        public readonly DependencyProperty m11_m12Property =
      DependencyProperty.Register("m11_m12", typeof(Point), typeof(SphereMappingEffect),
        new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(2)));

        public readonly DependencyProperty m20_m21Property =
      DependencyProperty.Register("m20_m21", typeof(Point), typeof(SphereMappingEffect),
        new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(3)));

        /// <summary>
        /// Registered as float, so any value passed to SetValue must be a float. A double is
        /// rejected by the dependency property type check.
        /// </summary>
        public readonly DependencyProperty m22Property =
       DependencyProperty.Register("m22", typeof(float), typeof(SphereMappingEffect),
          new PropertyMetadata((float)0, ShaderEffect.PixelShaderConstantCallback(4)));

        /// <summary>
        /// Sampler register 0 is the brush that gets mapped onto the sphere.
        /// </summary>
        public readonly DependencyProperty sourceBitmapProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("sourceBitmap", typeof(SphereMappingEffect), 0);


        public SphereMappingEffect()
        {
            Uri pixelUri = new Uri("/PerlinProject;component/SphereMapping/SphereMap.ps", UriKind.Relative);

            this.PixelShader = new System.Windows.Media.Effects.PixelShader()
            {
                UriSource = pixelUri
            };

            // Pushes the defaults to the shader. Without these calls the registers stay unset
            // until a property first changes.
            UpdateShaderValue(m00_m01Property);
            UpdateShaderValue(m02_m10Property);
            UpdateShaderValue(m11_m12Property);
            UpdateShaderValue(m20_m21Property);
            UpdateShaderValue(m22Property);


            //render brush buffer
            UpdateShaderValue(sourceBitmapProperty);
        }


        /// <summary>
        /// Rebuilds the matrix from the five shader constants. A default Point gives zero for every
        /// element and m22 is zero, so until it is set the matrix is all zeros rather than
        /// identity.
        /// </summary>
        public Matrix3d rotMatrix { 

            get {
                Matrix3d m=new PerlinNoiseShader.Matrix3d();
                
                Point p = (Point)GetValue(m00_m01Property);
                m.m00 = p.X;
                m.m01 = p.Y;


                p = (Point)GetValue(m02_m10Property);
                m.m02 = p.X;
                m.m10 = p.Y;


                p = (Point)GetValue(m11_m12Property);
                m.m11 = p.X;
                m.m12 = p.Y;

                p = (Point)GetValue(m20_m21Property);
                m.m20 = p.X;
                m.m21 = p.Y;



                // m22 is stored as float and so loses double precision. The round trip is not
                // exact.
                m.m22 = (float)GetValue(m22Property);
                return m;
            }
            set
            {
                Matrix3d m = value;
                
                Point p = new Point(m.m00, m.m01);
                SetValue(m00_m01Property, p);


                p.X = m.m02; p.Y = m.m10;
                SetValue(m02_m10Property,p);
               


                p.X = m.m11; p.Y = m.m12;
                SetValue(m11_m12Property,p);

                p.X = m.m20; p.Y = m.m21;
                SetValue(m20_m21Property,p);

                // The cast is required because the property type is float.
                SetValue(m22Property,(float)m.m22);
            }
        }


        public System.Windows.Media.Brush sourceBrush
        {
            get
            {
                return ((System.Windows.Media.Brush)(GetValue(sourceBitmapProperty)));
            }
            set
            {
                SetValue(sourceBitmapProperty,value);
            }
        }
    }
}
