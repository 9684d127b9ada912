/*
 * Wraps one of four compiled pixel shader resources as a WPF effect, feeding it three brushes as
 * sampler inputs plus size and offset constants, and for two states also colours and amplitude.
 * The constructor registers the samplers and the size and offset constants first, then the switch
 * on state loads the shader and, only for single and singleAbs, registers and pushes c1, c2 and
 * amplitude. The shared inputs are pushed after the switch so they reach whichever shader was
 * loaded; the public properties get and set the registered dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace PerlinNoiseShader.Simplex2D
{
    public class Simplex2DShaderEffect : ShaderEffect
    {
        private DependencyProperty pArrayProperty;
        private DependencyProperty gi1GradArrayProperty;
        private DependencyProperty gi02GradArrayProperty;
        private DependencyProperty sizeProperty;
        private DependencyProperty offsetProperty;
        private DependencyProperty c1Property;
        private DependencyProperty c2Property;
        /// <summary>
        /// c1Property, c2Property and amplitudeProperty are assigned only in the single and
        /// singleAbs branches of the constructor.
        /// </summary>
        private DependencyProperty amplitudeProperty;
        /// <summary>
        /// Chooses the shader resource and whether colour and amplitude inputs are registered.
        /// </summary>
        public enum state { single, singleAbs, standard, standardAbs };


        /// <summary>
        /// Effect Constructor
        /// </summary>
        public Simplex2DShaderEffect(state eState)
        {
            // The last argument is the sampler register, so pArray, gi1GradArray and gi02GradArray
            // feed s0, s1 and s2.
            pArrayProperty = RegisterPixelShaderSamplerProperty("pArray", typeof(Simplex2DShaderEffect), 0);
            gi1GradArrayProperty = RegisterPixelShaderSamplerProperty("gi1GradArray", typeof(Simplex2DShaderEffect), 1);
            gi02GradArrayProperty = RegisterPixelShaderSamplerProperty("gi02GradArray", typeof(Simplex2DShaderEffect), 2);
            // Size and offset go to constant registers c0 and c1 as width, height pairs and both
            // start at 0 by 0.
            sizeProperty = DependencyProperty.Register("size", typeof(System.Windows.Size), typeof(Simplex2DShaderEffect), new PropertyMetadata(new System.Windows.Size(0, 0), PixelShaderConstantCallback(0)));
            offsetProperty = DependencyProperty.Register("offset", typeof(System.Windows.Size), typeof(Simplex2DShaderEffect), new PropertyMetadata(new System.Windows.Size(0, 0), PixelShaderConstantCallback(1)));
            
            // Each branch assigns PixelShader; the sampler, size and offset values are pushed once
            // after the switch for all four states.
            switch(eState)
            {
                case state.single:
                  // Colours use constant registers c2 and c3 and amplitude c4; both colours start
                  // with alpha 0 and red 255.
                  c1Property              = DependencyProperty.Register("c1", typeof(Color), typeof(Simplex2DShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(2)));
                  c2Property              = DependencyProperty.Register("c2", typeof(Color), typeof(Simplex2DShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(3)));
                  amplitudeProperty       = DependencyProperty.Register("amplitude", typeof(float), typeof(Simplex2DShaderEffect), new PropertyMetadata(1f, PixelShaderConstantCallback(4)));
                  PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/Simplex2D/Simplex2D.ps", UriKind.Relative) };
                  // Pushing here sends the defaults to the freshly loaded shader before any
                  // property is set.
                  UpdateShaderValue(c1Property);
                  UpdateShaderValue(c2Property);
                  UpdateShaderValue(amplitudeProperty);
                  break;
                case state.singleAbs:
                  c1Property              = DependencyProperty.Register("c1", typeof(Color), typeof(Simplex2DShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(2)));
                  c2Property              = DependencyProperty.Register("c2", typeof(Color), typeof(Simplex2DShaderEffect), new PropertyMetadata(Color.FromArgb(0, 255, 0, 0), PixelShaderConstantCallback(3)));
                  amplitudeProperty       = DependencyProperty.Register("amplitude", typeof(float), typeof(Simplex2DShaderEffect), new PropertyMetadata(1f, PixelShaderConstantCallback(4)));
                  PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/Simplex2D/Simplex2DAbs.ps", UriKind.Relative) };
                  UpdateShaderValue(c1Property);
                  UpdateShaderValue(c2Property);
                  UpdateShaderValue(amplitudeProperty);
                  break;
                // Only the shader is loaded; no colour or amplitude property is registered for
                // this state.
                case state.standard:
                  PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/Simplex2D/Simplex2D2.ps", UriKind.Relative) };
                  break;
                case state.standardAbs:
                  PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/Simplex2D/Simplex2D2Abs.ps", UriKind.Relative) };
                  break;
            }
            
            // Placed after the switch so each state's shader gets the sampler and size and offset
            // values without repeating the calls in every branch.
            UpdateShaderValue(pArrayProperty);
            UpdateShaderValue(gi1GradArrayProperty);
            UpdateShaderValue(gi02GradArrayProperty);
            UpdateShaderValue(sizeProperty);
            UpdateShaderValue(offsetProperty);
        }
       

        /// <summary>
        /// Texture
        /// </summary>
        public System.Windows.Media.Brush pArray
        {
            get { return (System.Windows.Media.Brush)GetValue(pArrayProperty); }
            set { SetValue(pArrayProperty, value); }
        }
        /// <summary>
        /// Brush for sampler register s1.
        /// </summary>
        public System.Windows.Media.Brush gi1GradArray
        {
            get { return (System.Windows.Media.Brush)GetValue(gi1GradArrayProperty); }
            set { SetValue(gi1GradArrayProperty, value); }
        }
        /// <summary>
        /// Brush for sampler register s2.
        /// </summary>
        public System.Windows.Media.Brush gi02GradArray
        {
            get { return (System.Windows.Media.Brush)GetValue(gi02GradArrayProperty); }
            set { SetValue(gi02GradArrayProperty, value); }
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
        /// Sent as constant register c4; backed by amplitudeProperty, which the constructor assigns
        /// only for single and singleAbs.
        /// </summary>
        public float amplitude
        {
            get { return (float)GetValue(amplitudeProperty); }
            set { SetValue(amplitudeProperty, value); }
        }
        /// <summary>
        /// Property c1 lands in constant register c2 and c2 in c3, both assigned only for single
        /// and singleAbs.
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
