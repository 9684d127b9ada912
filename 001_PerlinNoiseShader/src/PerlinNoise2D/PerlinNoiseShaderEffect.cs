/*
 * Wraps one of four compiled pixel shader resources as a WPF effect, passing brushes to it as
 * sampler inputs and size, offset, colours and amplitude as shader constants. The constructor
 * registers every input, loads a shader chosen by the state value, then pushes starting values
 * with UpdateShaderValue. The public properties read and write the registered dependency
 * properties, and each later set reaches the shader through the callback attached at registration.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace PerlinNoiseShader.PerlinNoise2D
{
    public class PerlinNoiseShaderEffect : ShaderEffect
    {
        /// <summary>
        /// Handles created per instance in the constructor; every property getter and setter goes
        /// through them.
        /// </summary>
        private DependencyProperty g2ArrayProperty;
        private DependencyProperty g2Array2Property;
        private DependencyProperty sizeProperty;
        private DependencyProperty offsetProperty;
        private DependencyProperty c1Property;
        private DependencyProperty c2Property;
        private DependencyProperty amplitudeProperty;
        /// <summary>
        /// Selects which shader resource the constructor loads and which inputs it pushes: single
        /// and singleAbs push colours and amplitude too, standard and standardAbs do not.
        /// </summary>
        public enum state { single, singleAbs, standard, standardAbs };

        /// <summary>
        /// Without an argument the effect loads the shader for state.single.
        /// </summary>
        public PerlinNoiseShaderEffect() : this(state.single) { }

        /// <summary>
        /// Effect Constructor
        /// </summary>
        public PerlinNoiseShaderEffect(state eState)
        {
            // The last argument is the sampler register: g2Array feeds s0 and g2Array2 feeds s1,
            // and a bound brush is rendered into that texture input.
            g2ArrayProperty = RegisterPixelShaderSamplerProperty("g2Array", typeof(PerlinNoiseShaderEffect), 0);
            g2Array2Property = RegisterPixelShaderSamplerProperty("g2Array2", typeof(PerlinNoiseShaderEffect), 1);
            
            // The callback index is the constant register (size c0 through amplitude c4); a Size
            // reaches the shader as a width, height pair, here 640 by 480 until set.
            sizeProperty        = DependencyProperty.Register( "size", typeof(System.Windows.Size), typeof(PerlinNoiseShaderEffect), new PropertyMetadata(new System.Windows.Size(640, 480), PixelShaderConstantCallback(0)));
            offsetProperty      = DependencyProperty.Register( "offset", typeof(System.Windows.Size), typeof(PerlinNoiseShaderEffect), new PropertyMetadata(new System.Windows.Size(0, 0), PixelShaderConstantCallback(1)));
            // Both colours start equal, with alpha 0 and red 255, so they differ only once a
            // caller sets one.
            c1Property          = DependencyProperty.Register("c1", typeof(Color), typeof(PerlinNoiseShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(2)));
            c2Property          = DependencyProperty.Register("c2", typeof(Color), typeof(PerlinNoiseShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(3)));
            // The property type is float, so values given to SetValue must be float rather than
            // double.
            amplitudeProperty   = DependencyProperty.Register("amplitude", typeof(float), typeof(PerlinNoiseShaderEffect), new PropertyMetadata(1f, PixelShaderConstantCallback(4)));

            switch(eState)
            {
                case state.single:
                    PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/PerlinNoiseShader.ps", UriKind.Relative) };
                    // Pushing each current value here gives the shader its defaults before any
                    // property is set; without it a register keeps its old contents until the
                    // property first changes.
                    UpdateShaderValue(g2ArrayProperty);
                    UpdateShaderValue(sizeProperty);
                    UpdateShaderValue(offsetProperty);
                    UpdateShaderValue(c1Property);
                    UpdateShaderValue(c2Property);
                    UpdateShaderValue(amplitudeProperty);
                    break;
                case state.singleAbs:
                    PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/PerlinNoiseShaderAbs.ps", UriKind.Relative) };
                   UpdateShaderValue(g2ArrayProperty);
                   UpdateShaderValue(sizeProperty);
                   UpdateShaderValue(offsetProperty);
                   UpdateShaderValue(c1Property);
                   UpdateShaderValue(c2Property);
                   UpdateShaderValue(amplitudeProperty);
                   break;
               // Only the sampler, size and offset are pushed for this state; c1, c2 and amplitude
               // keep their defaults on the effect but are not sent here.
               case state.standard:
                   PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/PerlinNoiseShader2.ps", UriKind.Relative) };
                   UpdateShaderValue(g2ArrayProperty);
                   UpdateShaderValue(sizeProperty);
                   UpdateShaderValue(offsetProperty);
                   break;
               case state.standardAbs:
                   PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/PerlinNoise2D/PerlinNoiseShader2Abs.ps", UriKind.Relative) };
                   UpdateShaderValue(g2ArrayProperty);
                   UpdateShaderValue(sizeProperty);
                   UpdateShaderValue(offsetProperty);
                   break;
            }
        }

        /// <summary>
        /// Texture
        /// </summary>
        public System.Windows.Media.Brush g2Array
        {
            get { return (System.Windows.Media.Brush)GetValue(g2ArrayProperty); }
            set { SetValue(g2ArrayProperty, value); }
        }
        /// <summary>
        /// Brush for sampler register s1.
        /// </summary>
        public System.Windows.Media.Brush g2Array2
        {
            get { return (System.Windows.Media.Brush)GetValue(g2Array2Property); }
            set { SetValue(g2Array2Property, value); }
        }
        /// <summary>
        /// Sent as constant register c0 as width and height.
        /// </summary>
        public System.Windows.Size size
        {
            get { return (System.Windows.Size)GetValue(sizeProperty); }
            set { SetValue(sizeProperty, value); }
        }
        /// <summary>
        /// Sent as constant register c1 as width and height.
        /// </summary>
        public System.Windows.Size offset
        {
            get { return (System.Windows.Size)GetValue(offsetProperty); }
            set { SetValue(offsetProperty, value); }
        }
        /// <summary>
        /// Sent as constant register c4.
        /// </summary>
        public float amplitude
        {
            get { return (float)GetValue(amplitudeProperty); }
            set { SetValue(amplitudeProperty, value); }
        }
        /// <summary>
        /// Property c1 lands in constant register c2, not c1; c2 likewise lands in c3.
        /// </summary>
        public Color c1
        {
           get { return (Color)GetValue(c1Property); }
           set { SetValue(c1Property, value); }
        }
        public Color c2
        {
           get { return (Color)GetValue(c2Property); }
           set { SetValue(c2Property, value); }
        }
    }
}
