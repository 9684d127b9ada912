/*
 * Builds a pixel-shader effect that draws three-dimensional improved Perlin noise, picking one of
 * five compiled shaders from the state passed to the constructor. In every state, seven brush
 * inputs are bound to sampler registers 0 to 6 and the two offsets to constant registers C0 and
 * C1. Registers C2 to C4 mean different things by state: amplitude and two colours in the two
 * single states, and an x/y and a z multiplier in the three standard states. Each property is
 * registered and then pushed once with UpdateShaderValue so the shader starts from the metadata
 * defaults. After that, setting a wrapper property sends the new value to its register through the
 * registered callbacks.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise {
	public class ImprovedNoiseShaderEffect3D : ShaderEffect {
		//Pixel shader pBrush
		//Register shader constants :offsetX, offsetY, offsetZ

		#region Register Variables and Dependency Properties
		//These are from the .ps files.
		private DependencyProperty offsetXYProperty;
		private DependencyProperty offsetZProperty;
		/// <summary>
		/// The property fields are per instance and are all filled in by the constructor, which the
		/// accessors below depend on.
		/// </summary>
		private DependencyProperty pArrayProperty;//register (S0)
		private DependencyProperty g1ArrayProperty;//register (S1)
		private DependencyProperty g2ArrayProperty;//register (S2)
		private DependencyProperty xArrayProperty;//register (S3)
		private DependencyProperty yArrayProperty;//register (S4)
		private DependencyProperty zArrayProperty;//register (S5)
		/// <summary>
		/// Sampler 6 is pushed to the shader by the constructor only in the addStandardAbs state.
		/// </summary>
		private DependencyProperty inputProperty;//register(S6)
		/// <summary>
		/// multXY and multZ are registered only in standard, standardAbs and addStandardAbs, while
		/// c1, c2 and amplitude are registered only in single and singleAbs, so in any one instance
		/// the other group's fields stay null.
		/// </summary>
		private DependencyProperty multXYProperty;
		private DependencyProperty multZProperty;
		private DependencyProperty amplitudeProperty;
		private DependencyProperty c1Property;
		private DependencyProperty c2Property;
		#endregion

		/// <summary>
		/// With no argument, the single-noise shader and its colour and amplitude constants are
		/// used.
		/// </summary>
		public ImprovedNoiseShaderEffect3D() : this( state.single ) { }
		/// <summary>
		/// Samplers come first, then the offset constants, then the state-specific constants and
		/// shader; the shared UpdateShaderValue calls after the switch run once the state's shader
		/// has been assigned.
		/// </summary>
		public ImprovedNoiseShaderEffect3D( state eState ) {
			//Register Pixel shader sampler properties.
			pArrayProperty =
				RegisterPixelShaderSamplerProperty( "pArray", typeof( ImprovedNoiseShaderEffect3D ), 0 );
			g1ArrayProperty =
				RegisterPixelShaderSamplerProperty( "g1Array", typeof( ImprovedNoiseShaderEffect3D ), 1 );
			g2ArrayProperty =
				RegisterPixelShaderSamplerProperty( "g2Array", typeof( ImprovedNoiseShaderEffect3D ), 2 );
			xArrayProperty =
				RegisterPixelShaderSamplerProperty( "xArray", typeof( ImprovedNoiseShaderEffect3D ), 3 );
			yArrayProperty =
				RegisterPixelShaderSamplerProperty( "yArray", typeof( ImprovedNoiseShaderEffect3D ), 4 );
			zArrayProperty =
				RegisterPixelShaderSamplerProperty( "zArray", typeof( ImprovedNoiseShaderEffect3D ), 5 );
			inputProperty =
				RegisterPixelShaderSamplerProperty( "inputArray", typeof( ImprovedNoiseShaderEffect3D ), 6 );

			//Register Register's shader properties
			//register: ps_2_0 : C0
			offsetXYProperty = DependencyProperty.Register(
				"offsetXY",
				typeof( Size ),
				typeof( ImprovedNoiseShaderEffect3D ),
				new PropertyMetadata(
					new Size(0,0),
					PixelShaderConstantCallback( 0 ) ) );
			//register: ps_2_0 : C1
			offsetZProperty = DependencyProperty.Register(
				"offsetZ",
				typeof( float ),
				typeof( ImprovedNoiseShaderEffect3D ),
				new PropertyMetadata(
					(float)0.0,
					PixelShaderConstantCallback( 1 ) ) );


			//register: ps_2_0 : C2
			//register: ps_2_0 : C3
			//register: ps_2_0 : C4
			switch( eState ) {
				// In both single states, amplitude goes to C2 and the colours to C3 and C4, with
				// defaults of opaque black, opaque white and amplitude 1.
				case state.single:
					c1Property = DependencyProperty.Register(
						"c1",
						typeof( Color ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							Color.FromArgb( 255, 0, 0, 0 ),
							PixelShaderConstantCallback( 3 ) ) );
					c2Property = DependencyProperty.Register(
						"c2",
						typeof( Color ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							Color.FromArgb( 255, 255, 255, 255 ),
							PixelShaderConstantCallback( 4 ) ) );
					amplitudeProperty = DependencyProperty.Register(
						"amplitude",
						typeof( float ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							1.0f,
							PixelShaderConstantCallback( 2 ) ) );

					// The shader bytecode is loaded as a resource of the PerlinNoiseShader
					// assembly through a relative component URI.
					var uriSinglePerlin
						= new Uri( "/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise3D.ps", UriKind.Relative );
					PixelShader = new PixelShader { UriSource = uriSinglePerlin };
					// The change callbacks only fire when a value changes, so the defaults are
					// pushed explicitly here to fill C2 to C4 before any setter is called.
					UpdateShaderValue( c1Property );
					UpdateShaderValue( c2Property );
					UpdateShaderValue( amplitudeProperty );

					break;
				// Same registers and defaults as single; only the loaded shader file differs.
				case state.singleAbs:
					c1Property = DependencyProperty.Register(
						"c1",
						typeof( Color ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							Color.FromArgb( 255, 0, 0, 0 ),
							PixelShaderConstantCallback( 3 ) ) );
					c2Property = DependencyProperty.Register(
						"c2",
						typeof( Color ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							Color.FromArgb( 255, 255, 255, 255 ),
							PixelShaderConstantCallback( 4 ) ) );
					amplitudeProperty = DependencyProperty.Register(
						"amplitude",
						typeof( float ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							1.0f,
							PixelShaderConstantCallback( 2 ) ) );

					var uriSinglePerlinAbs
						= new Uri( "/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise3DAbs.ps", UriKind.Relative );
					PixelShader = new PixelShader { UriSource = uriSinglePerlinAbs };
					UpdateShaderValue( c1Property );
					UpdateShaderValue( c2Property );
					UpdateShaderValue( amplitudeProperty );
					break;

				// In the standard states, C2 holds multXY (default 1, 1) and C3 holds multZ
				// (default 1), which reuses the register numbers that the single states give to
				// amplitude and c1.
				case state.standard:
					//Set the standard perlin noise pixel shader
					var uriPerlin = new Uri(
						"/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise3D2.ps",
						UriKind.Relative );
					PixelShader = new PixelShader { UriSource = uriPerlin };
					multXYProperty = DependencyProperty.Register(
						"multXY",
						typeof( Point ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							new Point( 1, 1 ),
							PixelShaderConstantCallback( 2 ) ) );
					multZProperty = DependencyProperty.Register(
						"multZ",
						typeof( float ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							(float)1.0,
							PixelShaderConstantCallback( 3 ) ) );
					UpdateShaderValue( multXYProperty );
					UpdateShaderValue( multZProperty );
					break;
				// Registers the same C2 and C3 multipliers as standard, with the abs shader file.
				case state.standardAbs:
					//Set the standard abs pixel shader
					var uriPerlinAbs = new Uri(
						"/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise3D2Abs.ps",
						UriKind.Relative );
					PixelShader = new PixelShader { UriSource = uriPerlinAbs };
					multXYProperty = DependencyProperty.Register(
						"multXY",
						typeof( Point ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							new Point( 1, 1 ),
							PixelShaderConstantCallback( 2 ) ) );
					multZProperty = DependencyProperty.Register(
						"multZ",
						typeof( float ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							(float)1.0,
							PixelShaderConstantCallback( 3 ) ) );
					UpdateShaderValue( multXYProperty );
					UpdateShaderValue( multZProperty );
					break;
				// This is the only state that also pushes sampler 6, whose brush is supplied
				// through the input property.
				case state.addStandardAbs:
					var uriPerlinAbsAdd = new Uri(
						"/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise3DAdd.ps",
						UriKind.Relative );
					PixelShader = new PixelShader { UriSource = uriPerlinAbsAdd };
					multXYProperty = DependencyProperty.Register(
						"multXY",
						typeof( Point ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							new Point( 1, 1 ),
							PixelShaderConstantCallback( 2 ) ) );
					multZProperty = DependencyProperty.Register(
						"multZ",
						typeof( float ),
						typeof( ImprovedNoiseShaderEffect3D ),
						new PropertyMetadata(
							(float)1.0,
							PixelShaderConstantCallback( 3 ) ) );
					UpdateShaderValue( multXYProperty );
					UpdateShaderValue( multZProperty );
					UpdateShaderValue( inputProperty );
					break;

			}
			
			// Runs for every state, pushing samplers 0 to 5 and the C0/C1 offsets (Size 0,0 and 0
			// by default) so those registers hold values before the first draw.
			UpdateShaderValue( pArrayProperty );
			UpdateShaderValue( g1ArrayProperty );
			UpdateShaderValue( g2ArrayProperty );
			UpdateShaderValue( xArrayProperty );
			UpdateShaderValue( yArrayProperty );
			UpdateShaderValue( zArrayProperty );
			UpdateShaderValue( offsetXYProperty );
			UpdateShaderValue( offsetZProperty );
		}

		#region set/get functions
		/// <summary>
		/// The Size's Width and Height become the x and y components of C0.
		/// </summary>
		public Size offsetXY {
			get { return (Size)GetValue( offsetXYProperty ); }
			set { SetValue( offsetXYProperty, value );  }
		}
		public float offsetZ {
			get { return (float)GetValue( offsetZProperty ); }
			// Only the magnitude is stored, so setting -2.5 keeps 2.5 and a value set through this
			// setter never reads back negative.
			set { SetValue( offsetZProperty, Math.Abs( value ) ); }
		}
		//pArray
		public Brush pArray {
			get { return (Brush)GetValue( pArrayProperty ); }
			set { SetValue( pArrayProperty, value ); }
		}
		public Brush g1Array {
			get { return (Brush)GetValue( g1ArrayProperty ); }
			set { SetValue( g1ArrayProperty, value ); }
		}
		public Brush g2Array {
			get { return (Brush)GetValue( g2ArrayProperty ); }
			set { SetValue( g2ArrayProperty, value ); }
		}
		/// <summary>
		/// Sent to C3 as a colour constant; c1 is registered only in the single states.
		/// </summary>
		public Color c1 {
			get { return (Color)GetValue( c1Property ); }
			set { SetValue( c1Property, value ); }
		}
		/// <summary>
		/// Sent to C4; like c1, it exists only in single and singleAbs.
		/// </summary>
		public Color c2 {
			get { return (Color)GetValue( c2Property ); }
			set { SetValue( c2Property, value ); }
		}
		/// <summary>
		/// Goes to C2, the same register number that multXY uses in the standard states.
		/// </summary>
		public float amplitude {
			get { return (float)GetValue( amplitudeProperty ); }
			set { SetValue( amplitudeProperty, value ); }
		}

		//xArray
		public Brush xArray {
			get { return (Brush)GetValue( xArrayProperty ); }
			set { SetValue( xArrayProperty, value ); }
		}
		//yArray
		public Brush yArray {
			get { return (Brush)GetValue( yArrayProperty ); }
			set { SetValue( yArrayProperty, value ); }
		}
		//zArray
		public Brush zArray {
			get { return (Brush)GetValue( zArrayProperty ); }
			set { SetValue( zArrayProperty, value ); }
		}
		/// <summary>
		/// Backs sampler 6, which the constructor pushes only for addStandardAbs.
		/// </summary>
		public Brush input {
			get { return (Brush)GetValue( inputProperty ); }
			set { SetValue( inputProperty, value ); }
		}

		//multXY & multZ
		public Point multXY {
			get { return (Point)GetValue( multXYProperty ); }
			set { SetValue( multXYProperty, value ); }
		}

		/// <summary>
		/// Goes to C3, the register that c1 uses in the single states.
		/// </summary>
		public float multZ {
			get { return (float)GetValue( multZProperty ); }
			set { SetValue( multZProperty, value ); }
		}
		#endregion

		/// <summary>
		/// Values run 0 to 4 in declaration order, and the constructor maps each value to its own
		/// .ps file.
		/// </summary>
		public enum state { single,
							singleAbs,
							standard,
							standardAbs,
							addStandardAbs };
	}
}
