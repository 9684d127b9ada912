using System.Windows;
using PerlinNoiseShader;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinProject.SphereMapping
{

    /// <summary>
    /// This class is just the attach vehicle of the Pixel Shader we will use.
    /// And also gives you the DependencyProperty to work with it.
    /// </summary>
    public class SphereMappingLightEffect : ShaderEffect
    {
        /// <summary>
        /// Here we register the matrix property.
        /// </summary>
        public readonly DependencyProperty m00_m01Property;
        public readonly DependencyProperty m02_m10Property;
        public readonly DependencyProperty m11_m12Property;
        public readonly DependencyProperty m20_m21Property;
        public readonly DependencyProperty m22Property;
        
        // PS: The sourceBitmap is the flat noise map of the sphere
        // and with flat notice that i mean in this implementation i simulate an x,y,z sphere mapping into an x,z plane
		public readonly DependencyProperty sourceBitmapProperty;
        
        // This is the information of the light for every pixel in the sphere
        public readonly DependencyProperty lightBitmapProperty;

        /// <summary>
        /// The constructor sets the Pixel Shader as interface for the ShaderEffect ancestor.
        /// and attach the dependency propertiers to the register values in the shader.
        /// </summary>
        public SphereMappingLightEffect()
        {
            // Silverlight shader constants hold at most four floats each, so the nine matrix
            // entries are packed two at a time as Point values in registers 0 to 3, with m22 alone
            // in register 4. The shader reads them in that register order.
            m00_m01Property = DependencyProperty.Register("m00_m01", typeof(Point), typeof(SphereMappingLightEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(0)));
            m02_m10Property = DependencyProperty.Register("m02_m10", typeof(Point), typeof(SphereMappingLightEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(1)));
            m11_m12Property = DependencyProperty.Register("m11_m12", typeof(Point), typeof(SphereMappingLightEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(2)));
            m20_m21Property = DependencyProperty.Register("m20_m21", typeof(Point), typeof(SphereMappingLightEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(3)));
            m22Property = DependencyProperty.Register("m22", typeof(float), typeof(SphereMappingLightEffect), new PropertyMetadata(0f, ShaderEffect.PixelShaderConstantCallback(4)));
            // Sampler 0 is the flat noise map and sampler 1 is the light map; these indices must
            // match the registers the shader declares.
            sourceBitmapProperty = RegisterPixelShaderSamplerProperty("sourceBitmap", typeof(SphereMappingLightEffect), 0);
            lightBitmapProperty = RegisterPixelShaderSamplerProperty("lightBitmap", typeof(SphereMappingLightEffect), 1);

            // The shader loads from the compiled .ps resource; this path must match its build
            // location in the assembly.
            Uri oUri = new Uri("/PerlinProject;component/SphereMapping/SphereMapLight.ps", UriKind.Relative);
            this.PixelShader = new PixelShader() { UriSource = oUri };

            // UpdateShaderValue pushes the defaults now, because a callback only fires on a change
            // and unset registers would otherwise never be sent.
            UpdateShaderValue(m00_m01Property);
            UpdateShaderValue(m02_m10Property);
            UpdateShaderValue(m11_m12Property);
            UpdateShaderValue(m20_m21Property);
            UpdateShaderValue(m22Property);
            UpdateShaderValue(sourceBitmapProperty);
            UpdateShaderValue(lightBitmapProperty);
        }

        /// <summary>
        /// This property can be getted and setted like any property.
        /// When you set it basically the set method invoke the SetValue, that updates the shader constants.
        /// 
        /// PS: the matrix is unzipped into Point pairs and a float to pass it to the shader.
        /// </summary>
        public Matrix3d rotMatrix
        {
            get
            {
                Matrix3d oMatrix3d = new Matrix3d();
                Point oPoint;
                oPoint = (Point)GetValue(m00_m01Property);
                oMatrix3d.m00 = oPoint.X; oMatrix3d.m01 = oPoint.Y;
                oPoint = (Point)GetValue(m02_m10Property);
                oMatrix3d.m02 = oPoint.X; oMatrix3d.m10 = oPoint.Y;
                oPoint = (Point)GetValue(m11_m12Property);
                oMatrix3d.m11 = oPoint.X; oMatrix3d.m12 = oPoint.Y;
                oPoint = (Point)GetValue(m20_m21Property);
                oMatrix3d.m20 = oPoint.X; oMatrix3d.m21 = oPoint.Y;
                // m22 is stored as a float, so the round trip through this property drops double
                // precision in that one entry only.
                oMatrix3d.m22 = (float)GetValue(m22Property);
                return oMatrix3d;
            }
            set
            {
                Matrix3d oMatrix3d = value;
                Point oPoint;
                oPoint = new Point(oMatrix3d.m00, oMatrix3d.m01);
                SetValue(m00_m01Property, oPoint);
                oPoint = new Point(oMatrix3d.m02, oMatrix3d.m10);
                SetValue(m02_m10Property, oPoint);
                oPoint = new Point(oMatrix3d.m11, oMatrix3d.m12);
                SetValue(m11_m12Property, oPoint);
                oPoint = new Point(oMatrix3d.m20, oMatrix3d.m21);
                SetValue(m20_m21Property, oPoint);
                SetValue(m22Property, (float)oMatrix3d.m22);
            }
        }

        /// <summary>
        /// Again this is the totally reusable vehicle for the sourceBitmap (which is a brush)
        /// </summary>
        public Brush sourceBrush
        {
            get
            {
                return (Brush)GetValue(sourceBitmapProperty);
            }
            set
            {
                SetValue(sourceBitmapProperty, value);
            }
        }

        /// <summary>
        /// This is the lightMap attach vehicle.
        /// </summary>
        public Brush lightBrush
        {
            get
            {
                return (Brush)GetValue(lightBitmapProperty);
            }
            set
            {
                SetValue(lightBitmapProperty, value);
            }
        }
		
		
    }
}
