using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using PerlinNoiseShader;

namespace PerlinProject.SphereMapping {
    /// <summary>
    /// Shades the sphere with diffuse and specular colours, a light direction and a specular
    /// strength in registers 0–4.
    /// </summary>
    public class SphereLightEffect : ShaderEffect{

        /// <summary>
        /// Color constants reach the shader as float4 values. The opaque white default means
        /// full-strength light.
        /// </summary>
        public readonly DependencyProperty difLightProperty =
              DependencyProperty.Register("difLight", typeof(Color), typeof(SphereLightEffect),
                new PropertyMetadata( Color.FromArgb(255,255,255,255), ShaderEffect.PixelShaderConstantCallback(0)));

        public readonly DependencyProperty specLightProperty =
              DependencyProperty.Register("specLight", typeof(Color), typeof(SphereLightEffect),
                new PropertyMetadata(Color.FromArgb(255, 255, 255, 255), ShaderEffect.PixelShaderConstantCallback(1)));


        /// <summary>
        /// The light direction is split across two registers, X and Y in a Point and Z in a float.
        /// The default direction is the zero vector.
        /// </summary>
        public readonly DependencyProperty lightDirectionXYProperty =
              DependencyProperty.Register("lightDirectionXY", typeof(System.Windows.Point), typeof(SphereLightEffect),
                new PropertyMetadata(new Point(0,0), ShaderEffect.PixelShaderConstantCallback(2)));

        public readonly DependencyProperty lightDirectionZProperty =
            DependencyProperty.Register("lightDirectionZ", typeof(float), typeof(SphereLightEffect),
               new PropertyMetadata((float)0, ShaderEffect.PixelShaderConstantCallback(3)));

        /// <summary>
        /// The specular strength defaults to zero. The shader's use of it is defined in
        /// SphereLight.ps.
        /// </summary>
        public readonly DependencyProperty specularProperty =
         DependencyProperty.Register("specular", typeof(float), typeof(SphereLightEffect),
            new PropertyMetadata((float)0, ShaderEffect.PixelShaderConstantCallback(4)));



        public SphereLightEffect()
        {
            Uri pixelUri = new Uri("/PerlinProject;component/SphereMapping/SphereLight.ps", UriKind.Relative);

            this.PixelShader = new System.Windows.Media.Effects.PixelShader()
            {
                UriSource = pixelUri
            };

            // Initial upload of all constants so the shader starts with the defaults.
            UpdateShaderValue(difLightProperty);
            UpdateShaderValue(specLightProperty);
            UpdateShaderValue(lightDirectionXYProperty);
            UpdateShaderValue(lightDirectionZProperty);
            UpdateShaderValue(specularProperty);
        }

        public Color difLight {
            get
            {
                return (Color)GetValue(difLightProperty);
            }
            set {
                SetValue(difLightProperty, value);
            }
        }


        public Color specLight
        {
            get
            {
                return (Color)GetValue(specLightProperty);
            }
            set
            {
                SetValue(specLightProperty, value);
            }
        }

        public Vector3d lightDirection{

            get
            {
                // The result is only as precise as the stored values. Z is held as a float, so it
                // loses precision relative to the X and Y doubles.
                Point p=(Point)GetValue(lightDirectionXYProperty);
                float z=(float)GetValue(lightDirectionZProperty);
                return new Vector3d(p.X,p.Y,z);
            }

            set {
                Vector3d d = value;
                    // The direction is stored as given, with no normalization applied here.
                    SetValue(lightDirectionXYProperty,new Point(d.x,d.y));
                    // The cast is required because the property is registered as float.
                    SetValue(lightDirectionZProperty,(float)d.z);

            }
        }

        public float specular {

            get {
                return (float)GetValue(specularProperty);
            }
            set {
                SetValue(specularProperty,value);
            }
        
        }

    }
}
