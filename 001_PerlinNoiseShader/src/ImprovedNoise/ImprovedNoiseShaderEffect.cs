/*
 * Wraps one of four compiled noise pixel shaders, chosen by the state passed to the constructor,
 * and exposes its inputs as dependency properties. The pArray, g1Array and g2Array samplers and
 * the z, size and offsetXY constants exist in every state. c1, c2 and amplitude are registered
 * only for single and singleAbs. Each property change is forwarded to the register or sampler
 * given at registration, and the constructor pushes every registered default once the shader is
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.ImprovedNoise {
    public class ImprovedNoiseShaderEffect : ShaderEffect {

        /// <summary>
        /// Registered per instance in the constructor rather than statically, so each effect holds
        /// the property objects returned by its own Register calls.
        /// </summary>
        private DependencyProperty zProperty;
        private DependencyProperty sizeProperty;
        private DependencyProperty offsetXYProperty;
        private DependencyProperty pArrayProperty;
        private DependencyProperty g1ArrayProperty;
        private DependencyProperty g2ArrayProperty;
        /// <summary>
        /// These fields stay null for the standard and standardAbs states. ImprovedNoiseClass sets
        /// amplitude, c1 and c2 only on single-state effects.
        /// </summary>
        private DependencyProperty amplitudeProperty;
        private DependencyProperty c1Property;
        private DependencyProperty c2Property;

        /// <summary>
        /// Defaults to the single shader.
        /// </summary>
        public ImprovedNoiseShaderEffect() : this(state.single) { }
        public ImprovedNoiseShaderEffect(state eState) {
            // Sampler slots 0, 1 and 2 receive the prepared noise texture and the two gradient
            // textures that ImprovedNoiseClass assigns.
            pArrayProperty = RegisterPixelShaderSamplerProperty("pArray", typeof(ImprovedNoiseShaderEffect), 0);
            g1ArrayProperty = RegisterPixelShaderSamplerProperty("g1Array", typeof(ImprovedNoiseShaderEffect), 1);
            g2ArrayProperty = RegisterPixelShaderSamplerProperty("g2Array", typeof(ImprovedNoiseShaderEffect), 2);
            
            // Constant registers 0 to 2. The default size of 640 by 480 applies until a caller
            // sets size.
            zProperty = DependencyProperty.Register("z", typeof(float), typeof(ImprovedNoiseShaderEffect),
                new PropertyMetadata((float)0.0, PixelShaderConstantCallback(0)));
            sizeProperty = DependencyProperty.Register("size", typeof(Size), typeof(ImprovedNoiseShaderEffect),
                new PropertyMetadata(new Size(640,480), PixelShaderConstantCallback(1)));
            offsetXYProperty = DependencyProperty.Register("offsetXY", typeof(Size), typeof(ImprovedNoiseShaderEffect),
                new PropertyMetadata(new Size(0,0), PixelShaderConstantCallback(2)));
            switch (eState) {
                case state.single:
                    // Registers 3 to 5 exist only in the single states. c1 defaults to opaque
                    // black, c2 to opaque white, and amplitude to 1.
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata(Color.FromArgb(0xFF, 0, 0, 0), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata((float)1.0, PixelShaderConstantCallback(5)));
                    Uri oUriSingle = new Uri("/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise.ps", UriKind.Relative);
                    PixelShader = new PixelShader() { UriSource = oUriSingle };
                    // These updates are pushed inside the branch because the properties are absent
                    // in the other states, so the shared updates below cannot include them.
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(amplitudeProperty);
                    break;
                case state.singleAbs:
                    c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata(Color.FromArgb(0xFF, 0, 0, 0), PixelShaderConstantCallback(3)));
                    c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), PixelShaderConstantCallback(4)));
                    amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(ImprovedNoiseShaderEffect),
                        new PropertyMetadata((float)1.0, PixelShaderConstantCallback(5)));
                    Uri oUriSingleAbs = new Uri("/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoiseAbs.ps", UriKind.Relative);
                    PixelShader = new PixelShader() { UriSource = oUriSingleAbs };
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(amplitudeProperty);
                    break;
                case state.standard:
                    Uri oUriStandard = new Uri("/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise2.ps", UriKind.Relative);
                    PixelShader = new PixelShader() { UriSource = oUriStandard };
                    break;
                case state.standardAbs:
                // standardAbs and any value outside the enum both load the absolute standard
                // shader.
                default:
                    Uri oUriStandardAbs = new Uri("/PerlinNoiseShader;component/ImprovedNoise/ImprovedPerlinNoise2Abs.ps", UriKind.Relative);
                    PixelShader = new PixelShader() { UriSource = oUriStandardAbs };
                    break;
            }
            // Runs after every branch has assigned PixelShader, so the defaults reach the loaded
            // shader.
            UpdateShaderValue(pArrayProperty);
            UpdateShaderValue(g1ArrayProperty);
            UpdateShaderValue(g2ArrayProperty);
            UpdateShaderValue(zProperty);
            UpdateShaderValue(sizeProperty);
            UpdateShaderValue(offsetXYProperty);
        }
        /// <summary>
        /// The numeric order matters: ImprovedNoiseClass casts loop indices 0 to 3 to this enum and
        /// also uses the values as array indices.
        /// </summary>
        public enum state {
            single,
            singleAbs,
            standard,
            standardAbs,
        }
        
        /// <summary>
        /// Each setter goes through SetValue, so the registration callback updates the matching
        /// shader register.
        /// </summary>
        public float z {
            get {
                return (float)GetValue(zProperty);
            }
            set {
                SetValue(zProperty, value);
            }
        }
        public Size size {
            get {
                return (Size)GetValue(sizeProperty);
            }
            set {
                SetValue(sizeProperty, value);
            }
        }
        public Size offsetXY {
            get {
                return (Size)GetValue(offsetXYProperty);
            }
            set {
                SetValue(offsetXYProperty, value);
            }
        }
        public Brush pArray {
            get {
                return (Brush)GetValue(pArrayProperty);
            }
            set {
                SetValue(pArrayProperty, value);
            }
        }
        public Brush g1Array {
            get {
                return (Brush)GetValue(g1ArrayProperty);
            }
            set {
                SetValue(g1ArrayProperty, value);
            }
        }
        public Brush g2Array {
            get {
                return (Brush)GetValue(g2ArrayProperty);
            }
            set {
                SetValue(g2ArrayProperty, value);
            }
        }
        
        /// <summary>
        /// Usable only on single and singleAbs effects, where c1Property is registered; the same
        /// holds for c2 and amplitude.
        /// </summary>
        public Color c1 {
            get {
                return (Color)GetValue(c1Property);
            }
            set {
                SetValue(c1Property, value);
            }
        }
        public Color c2 {
            get {
                return (Color)GetValue(c2Property);
            }
            set {
                SetValue(c2Property, value);
            }
        }
        public float amplitude {
            get {
                return (float)GetValue(amplitudeProperty);
            }
            set {
                SetValue(amplitudeProperty, value);
            }
        }
    }
}
