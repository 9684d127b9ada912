/*
 * Drives a pixel shader from SphereMap.ps that samples a flat noise brush and rotates it by a 3×3
 * matrix. The shader constants are registered as Points plus a float, so the nine matrix entries
 * are packed into five registers. rotMatrix packs a Matrix3d on set and rebuilds one on get.
 * Changes made to a matrix obtained from the getter reach the shader only after it is assigned
 * back.
 */
using System.Windows;
using PerlinNoiseShader;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinProject.SphereMapping {
    public class SphereMappingEffect : ShaderEffect {
        public readonly DependencyProperty m00_m01Property;
        public readonly DependencyProperty m02_m10Property;
        public readonly DependencyProperty m11_m12Property;
        public readonly DependencyProperty m20_m21Property;
        public readonly DependencyProperty m22Property;
        public readonly DependencyProperty sourceBitmapProperty;

        public SphereMappingEffect() {
            // Entries are packed in row-major order, two per Point with X first: registers 0 to 3
            // hold m00 m01, m02 m10, m11 m12 and m20 m21.
            m00_m01Property = DependencyProperty.Register("m00_m01", typeof(Point), typeof(SphereMappingEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(0)));
            m02_m10Property = DependencyProperty.Register("m02_m10", typeof(Point), typeof(SphereMappingEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(1)));
            m11_m12Property = DependencyProperty.Register("m11_m12", typeof(Point), typeof(SphereMappingEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(2)));
            m20_m21Property = DependencyProperty.Register("m20_m21", typeof(Point), typeof(SphereMappingEffect), new PropertyMetadata(default(Point), ShaderEffect.PixelShaderConstantCallback(3)));
            // m22 is the ninth, unpaired entry, so it gets its own float register 4. The setter
            // narrows it to float, so the value read back can differ slightly from the one that
            // was set.
            m22Property = DependencyProperty.Register("m22", typeof(float), typeof(SphereMappingEffect), new PropertyMetadata(0f, ShaderEffect.PixelShaderConstantCallback(4)));
            // The noise brush is bound to sampler register 0 rather than to a constant register,
            // and it is pushed along with the matrix values below.
            sourceBitmapProperty = RegisterPixelShaderSamplerProperty("sourceBitmap", typeof(SphereMappingEffect), 0);

            Uri oUri = new Uri("/PerlinProject;component/SphereMapping/SphereMap.ps", UriKind.Relative);
            this.PixelShader = new PixelShader() { UriSource = oUri };

            UpdateShaderValue(m00_m01Property);
            UpdateShaderValue(m02_m10Property);
            UpdateShaderValue(m11_m12Property);
            UpdateShaderValue(m20_m21Property);
            UpdateShaderValue(m22Property);
            UpdateShaderValue(sourceBitmapProperty);
        }


        /// <summary>
        /// For example, an identity matrix is set as (1,0), (0,0), (1,0), (0,0) and 1. The getter
        /// starts from a new Matrix3d and overwrites all nine entries, so its result never shares
        /// state with the effect.
        /// </summary>
        public Matrix3d rotMatrix {
            get {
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
                oMatrix3d.m22 = (float)GetValue(m22Property);
                return oMatrix3d;
            }
            set {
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
        /// The brush is sampled by the shader as a flat noise map.
        /// </summary>
        public Brush sourceBrush {
            get {
                return (Brush)GetValue(sourceBitmapProperty);
            }
            set {
                SetValue(sourceBitmapProperty, value);
            }
        }




    }
}
