/*
 * Picks one of twelve compiled pixel shaders from the state value, each state naming its own
 * shader file. The constructor creates the shader inputs and stores them in instance fields rather
 * than static ones. Four samplers and the size and offset constants (registers 0 and 1) are
 * created for every state. Only the six single states also create amplitude, c1 and c2 in
 * registers 2 to 4, with defaults 1, opaque black and opaque white. States with X or Y in their
 * name push only input1 and input2 to the shader; the other states push all four inputs. The
 * public properties read and write through these fields.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;

namespace PerlinNoiseShader.PerlinNoise2D
{
    public class TileableEffect : ShaderEffect
    {
        /// <summary>
        /// Held per instance and filled in the constructor; every accessor below goes through these
        /// fields, so they must be set before any property is used.
        /// </summary>
        private DependencyProperty input1Property;
        private DependencyProperty input2Property;
        private DependencyProperty input3Property;
        private DependencyProperty input4Property;
        private DependencyProperty sizeProperty;
        private DependencyProperty offsetProperty;
        /// <summary>
        /// amplitudeProperty, c1Property and c2Property are assigned only in the single branches;
        /// in the standard states they stay null.
        /// </summary>
        private DependencyProperty amplitudeProperty;
        private DependencyProperty c1Property;
        private DependencyProperty c2Property;

        /// <summary>
        /// The first six states load a makeTileable shader and the last six a makeTileable2 shader;
        /// the Abs, X and Y parts of a name select the variant file.
        /// </summary>
        public enum state
        {
            single,
            singleAbs,
            singleX,
            singleAbsX,
            singleY,
            singleAbsY,
            standard,
            standardAbs,
            standardX,
            standardAbsX,
            standardY,
            standardAbsY
        }

        public TileableEffect(state eState)
        {
            // Indices 0 to 3 are the shader sampler registers; they are created before the switch,
            // so every state has all four fields set, even if its shader uses only two.
            input1Property = RegisterPixelShaderSamplerProperty("input1", typeof(TileableEffect), 0);
            input2Property = RegisterPixelShaderSamplerProperty("input2", typeof(TileableEffect), 1);
            input3Property = RegisterPixelShaderSamplerProperty("input3", typeof(TileableEffect), 2);
            input4Property = RegisterPixelShaderSamplerProperty("input4", typeof(TileableEffect), 3);

            // Size values reach the shader as two floats: size defaults to 640 by 480 in register
            // 0, and offset to 0, 0 in register 1.
            sizeProperty = DependencyProperty.Register("size", typeof(Size), typeof(TileableEffect), new PropertyMetadata(new Size(640.0, 480.0), PixelShaderConstantCallback(0)));
            offsetProperty = DependencyProperty.Register("offset", typeof(Size), typeof(TileableEffect), new PropertyMetadata(new Size(0.0, 0.0), PixelShaderConstantCallback(1)));
           
            // add shader
            switch (eState)
            {
                case state.single:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    // Colors go to registers 3 and 4; the defaults run from opaque black to opaque
                    // white.
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingle = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable.ps", UriKind.Relative);
                    // This shader reads all four samplers, so all four are pushed below.
                    this.PixelShader = new PixelShader() { UriSource = oUriSingle };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(input3Property);
                    this.UpdateShaderValue(input4Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    
                    break;
                // The X variant registers the same three extra constants as single, but pushes
                // only two samplers.
                case state.singleX:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingleX = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileableX.ps", UriKind.Relative);
                    this.PixelShader = new PixelShader() { UriSource = oUriSingleX };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    
                    break;
                // Same setup as singleX, apart from the Y shader file.
                case state.singleY:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingleY = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileableY.ps", UriKind.Relative);
                    this.PixelShader = new PixelShader() { UriSource = oUriSingleY };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    
                    break;
                // Same setup as single, with four samplers, using the Abs shader file.
                case state.singleAbs:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingleAbs = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileableAbs.ps", UriKind.Relative);
                    this.PixelShader = new PixelShader() { UriSource = oUriSingleAbs };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(input3Property);
                    this.UpdateShaderValue(input4Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    
                    break;

                // Two-sampler setup as in singleX, with the X Abs shader file.
                case state.singleAbsX:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingleAbsX = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileableXAbs.ps", UriKind.Relative);
                    this.PixelShader = new PixelShader() { UriSource = oUriSingleAbsX };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    break;
                // Two-sampler setup as in singleY, with the Y Abs shader file.
                case state.singleAbsY:

                    // set default properties
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(TileableEffect), new PropertyMetadata((float)1.0, PixelShaderConstantCallback(2)));
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0x00, 0x00, 0x00), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(TileableEffect), new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));

                    // add shader
                    Uri oUriSingleAbsY = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileableYAbs.ps", UriKind.Relative);
                    this.PixelShader = new PixelShader() { UriSource = oUriSingleAbsY };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    this.UpdateShaderValue(amplitudeProperty);
                    this.UpdateShaderValue(c1Property);
                    this.UpdateShaderValue(c2Property);
                    break;

                // standard opaque
                case state.standard:
                    // Standard states create no amplitude or color constants; their shaders
                    // receive only the samplers plus size and offset.
                    Uri oUriStandard = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandard };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    // All four samplers are pushed for the four-input standard shader.
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(input3Property);
                    this.UpdateShaderValue(input4Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    break;

                // Two samplers only, as in the other X states.
                case state.standardX:
                    Uri oUriStandardX = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2X.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandardX };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);

                    break;

                // Two samplers only, as in the other Y states.
                case state.standardY:
                    Uri oUriStandardY = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2Y.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandardY };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);

                    break;


                // Four-sampler setup as in standard, using the Abs shader file.
                case state.standardAbs:
                    Uri oUriStandardAbs = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2Abs.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandardAbs };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(input3Property);
                    this.UpdateShaderValue(input4Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    break;

                // Two-sampler setup with the X Abs shader file.
                case state.standardAbsX:
                    Uri oUriStandardAbsX = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2XAbs.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandardAbsX };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    break;

                // Two-sampler setup with the Y Abs shader file.
                case state.standardAbsY:
                    Uri oUriStandardAbsY = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/makeTileable2YAbs.ps", UriKind.Relative);

                    // add shader
                    this.PixelShader = new PixelShader() { UriSource = oUriStandardAbsY };

                    // force effect update
                    this.UpdateShaderValue(input1Property);
                    this.UpdateShaderValue(input2Property);
                    this.UpdateShaderValue(sizeProperty);
                    this.UpdateShaderValue(offsetProperty);
                    break;
            }

        }

        /// <summary>
        /// Bound to sampler 0; every state's shader reads it.
        /// </summary>
        public Brush input1
        {
            set { SetValue(input1Property, value); }
            get { return (Brush)GetValue(input1Property); }
        }
        public Brush input2
        {
            set { SetValue(input2Property, value); }
            get { return (Brush)GetValue(input2Property); }
        }
        /// <summary>
        /// Pushed to the shader only in the four-input states (single, singleAbs, standard and
        /// standardAbs).
        /// </summary>
        public Brush input3
        {
            set { SetValue(input3Property, value); }
            get { return (Brush)GetValue(input3Property); }
        }
        public Brush input4
        {
            set { SetValue(input4Property, value); }
            get { return (Brush)GetValue(input4Property); }
        }

        /// <summary>
        /// Written to constant register 0 whenever it is set.
        /// </summary>
        public Size size
        {
            set { SetValue(sizeProperty, value); }
            get { return (Size)GetValue(sizeProperty); }
        }

        /// <summary>
        /// Written to constant register 1 whenever it is set.
        /// </summary>
        public Size offset
        {
            set { SetValue(offsetProperty, value); }
            get { return (Size)GetValue(offsetProperty); }
        }

        /// <summary>
        /// Backed by amplitudeProperty, which only the single states create.
        /// </summary>
        public float amplitude
        {
            set { SetValue(amplitudeProperty, value); }
            get { return (float)GetValue(amplitudeProperty); }
        }

        /// <summary>
        /// Goes to register 3; like amplitude, its field exists only after a single state.
        /// </summary>
        public Color c1
        {
            set { SetValue(c1Property, value); }
            get { return (Color)GetValue(c1Property); }
        }

        /// <summary>
        /// Goes to register 4, paired with c1; its field is set only in the single states.
        /// </summary>
        public Color c2
        {
            set { SetValue(c2Property, value); }
            get { return (Color)GetValue(c2Property); }
        }
    }
}
