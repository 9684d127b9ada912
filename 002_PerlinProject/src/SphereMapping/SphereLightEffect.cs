/*
 * Wraps a pixel shader loaded from SphereLight.ps as a Silverlight ShaderEffect and exposes four
 * lighting inputs as dependency properties: two colors, a float and a Vector3d. These are bound to
 * shader constant registers 0 through 3. Each property's metadata carries
 * PixelShaderConstantCallback, so assigning a property copies its value into its register.
 */
using System.Windows;
using PerlinNoiseShader;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace PerlinProject.SphereMapping {

	public class SphereLightEffect: ShaderEffect {
			
		/// <summary>
		/// These are instance fields rather than static ones, and each holds the handle that the
		/// matching CLR property below reads and writes.
		/// </summary>
		public readonly DependencyProperty difLightProperty;
		public readonly DependencyProperty specLightProperty;
		public readonly DependencyProperty specularProperty;
		public readonly DependencyProperty lightDirectionProperty;


		public SphereLightEffect() {
			difLightProperty = DependencyProperty.Register("difLight",
				typeof(Color),
				typeof(SphereLightEffect),
				new PropertyMetadata(Colors.Gray, ShaderEffect.PixelShaderConstantCallback(0)));
			
			specLightProperty = DependencyProperty.Register("specLight",
				typeof(Color),
				typeof(SphereLightEffect),
				new PropertyMetadata(Colors.Gray, ShaderEffect.PixelShaderConstantCallback(1)));

			specularProperty = DependencyProperty.Register("specular",
				typeof(float),
				typeof(SphereLightEffect),
				new PropertyMetadata(0f, ShaderEffect.PixelShaderConstantCallback(2)));
			
			lightDirectionProperty = DependencyProperty.Register("lightDirection",
				typeof(Vector3d),
				typeof(SphereLightEffect),
				new PropertyMetadata(new Vector3d(0,0,0), ShaderEffect.PixelShaderConstantCallback(3)));
			
			// The shader is attached before the UpdateShaderValue calls, so the defaults (gray,
			// gray, 0 and the zero vector) reach the registers even for properties the caller
			// never sets.
			Uri oUri = new Uri("/PerlinProject;component/SphereMapping/SphereLight.ps", UriKind.Relative);
			this.PixelShader = new PixelShader();
			this.PixelShader.UriSource = oUri;
			UpdateShaderValue(difLightProperty);
			UpdateShaderValue(specLightProperty);
			UpdateShaderValue(specularProperty);
			UpdateShaderValue(lightDirectionProperty);

		}


		public Color difLight {
			get {
				return (Color)GetValue(difLightProperty);
			}
			set {
				SetValue(difLightProperty, value);
			}
		}

		public Color specLight {
			get {
				return (Color)GetValue(specLightProperty);
			}
			set {
				SetValue(specLightProperty, value);
			}
		}
		
		public float specular {
			get {
				return (float)GetValue(specularProperty);
			}
			set {
				SetValue(specularProperty, value);
			}
		}
		
		public Vector3d lightDirection {
			get {
				return (Vector3d)GetValue(lightDirectionProperty);
			}
			set {
				SetValue(lightDirectionProperty, value);
			}
		}
	}
}
