/*
 * Drives one of a family of compiled blend shaders, chosen by index, that mix index + 1 noise
 * textures between two colours. The constructor registers every dependency property at run time,
 * so the register layout depends on index. With index 2, the inputs take samplers 0 to 2, c1 and
 * c2 take constants 0 and 1, the per-input amplitudes take 2 to 4, and amplitude, xyMult and shift
 * take 5, 6 and 7. Each property is pushed once with its default, and the array properties read
 * and write all index + 1 entries together.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.NoiseBlender
{
    public class NoiseBlenderCosineEffect : ShaderEffect
    {
        /// <summary>
        /// Highest input number: the effect has index + 1 inputs and amplitudes, and the arrays,
        /// loops and register offsets all derive from it.
        /// </summary>
        private int index = -1;
        DependencyProperty c1Property;
        DependencyProperty c2Property;
        DependencyProperty[] aInputProperty;
        DependencyProperty[] aAmplitudeProperty;
        DependencyProperty amplitudeProperty;
        DependencyProperty xyMultProperty;
        DependencyProperty shiftProperty;

        public NoiseBlenderCosineEffect(int index)
        {
            this.index = index;
            // The index is concatenated into the resource name, so index 2 loads blend2Cos.ps.
            Uri uri = new Uri("/PerlinNoiseShader;component/NoiseBlender/blend" + index + "Cos.ps", UriKind.Relative);
            PixelShader = new PixelShader() { UriSource = uri };


            c1Property = DependencyProperty.Register("c1", typeof(Color),
                typeof(NoiseBlenderCosineEffect), new PropertyMetadata(Color.FromArgb(255, 0, 0, 0),
                    PixelShaderConstantCallback(0)));

            c2Property = DependencyProperty.Register("c2", typeof(Color),
                typeof(NoiseBlenderCosineEffect), new PropertyMetadata(Color.FromArgb(255, 255, 255, 255),
                    PixelShaderConstantCallback(1)));

            this.UpdateShaderValue(c1Property);
            this.UpdateShaderValue(c2Property);

            aInputProperty = new DependencyProperty[index + 1];
            aAmplitudeProperty = new DependencyProperty[index + 1];

            for (int i = 0; i < aInputProperty.Length; ++i)
            {
                aInputProperty[i] = RegisterPixelShaderSamplerProperty("input" + (i + 1),
                    typeof(NoiseBlenderCosineEffect), i);
                this.UpdateShaderValue(aInputProperty[i]);

                // Amplitudes start at constant register 2 because registers 0 and 1 hold c1 and
                // c2. Names are one-based, so i = 0 registers input1 and amplitude1.
                aAmplitudeProperty[i] = DependencyProperty.Register("amplitude" + (i + 1), typeof(float),
                    typeof(NoiseBlenderCosineEffect), new PropertyMetadata((float)1.0,
                        PixelShaderConstantCallback(i + 2)));

                this.UpdateShaderValue(aAmplitudeProperty[i]);
            }

            // Register index + 3 is the first free one after the last per-input amplitude, which
            // sits at index + 2.
            amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float),
                typeof(NoiseBlenderCosineEffect), new PropertyMetadata((float)1.0,
                    PixelShaderConstantCallback(index + 3)));

            this.UpdateShaderValue(amplitudeProperty);

            xyMultProperty = DependencyProperty.Register("xyMult", typeof(Point),
                typeof(NoiseBlenderCosineEffect), new PropertyMetadata(new Point(0, 0),
                    PixelShaderConstantCallback(index + 4)));

            this.UpdateShaderValue(xyMultProperty);

            shiftProperty = DependencyProperty.Register("shift", typeof(float),
                typeof(NoiseBlenderCosineEffect), new PropertyMetadata((float)0.0,
                    PixelShaderConstantCallback(index + 5)));

            this.UpdateShaderValue(shiftProperty);
        }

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

        public Brush[] aInput
        {
            get
            {
                Brush[] tmp = new Brush[index + 1];

                for (int i = 0; i <= index; ++i)
                    tmp[i] = (Brush)GetValue(aInputProperty[i]);

                return tmp;
            }
            set
            {
                // Reads value[0] to value[index]; an array shorter than index + 1 throws
                // IndexOutOfRangeException after the earlier entries have already been set.
                for (int i = 0; i <= index; ++i)
                    SetValue(aInputProperty[i], value[i]);
            }

        }

        public float[] aAmplitude
        {
            get
            {
                // Returns a new array on each read, so changing its elements does not reach the
                // shader; assign a whole array through the setter instead.
                float[] tmp = new float[index + 1];

                for (int i = 0; i <= index; ++i)
                    tmp[i] = (float)GetValue(aAmplitudeProperty[i]);

                return tmp;
            }
            set
            {
                for (int i = 0; i <= index; ++i)
                {
                    SetValue(aAmplitudeProperty[i], value[i]);
                }
            }

        }

        public float amplitude
        {
            get { return (float)GetValue(amplitudeProperty); }
            set { SetValue(amplitudeProperty, value); }
        }

        public Point xyMult
        {
            get { return (Point)GetValue(xyMultProperty); }
            set { SetValue(xyMultProperty, value); }
        }

        public float shift
        {
            get { return (float)GetValue(shiftProperty); }
            set { SetValue(shiftProperty, value); }
        }

    }
}
