/*
 * Two WPF ShaderEffect classes load a blend shader chosen by an integer index and build their
 * dependency properties in the constructor, with index + 1 input brushes. NoiseBlenderEffect maps
 * the colours to c0 and c1, input i to sampler i, and its amplitude to c(i + 2); its abs flag
 * picks the Abs shader and changes how amplitudes are scaled. NoiseBlenderCosineEffect3D keeps
 * samplers s0 to s2 for three plane brushes, places inputs from s3, fills c0 to c9 with offsets,
 * multipliers, colours, amplitude and shift, and packs input amplitudes two per register from c10.
 * The array properties copy element by element between a caller's array and the per-input
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PerlinNoiseShader.NoiseBlender
{
    public class NoiseBlenderEffect : ShaderEffect
    {
        /// <summary>
        /// This is the highest input position. The arrays hold index + 1 entries, so index 3 means
        /// four inputs.
        /// </summary>
        private int index = 1;
        private DependencyProperty c1Property;
        private DependencyProperty c2Property;
        private DependencyProperty[] aInputProperty;
        private DependencyProperty[] aAmplitudeProperty;
        /// <summary>
        /// When false, the shader receives half of each amplitude the caller sets (see aAmplitude).
        /// </summary>
        public readonly bool absolute;

        public NoiseBlenderEffect(int index, bool abs)
        {
            absolute = abs;
            this.index = index;
            String absTerm = abs ? "Abs" : "";
            // The file name joins the index and the optional Abs suffix, so index 2 with abs true
            // loads blend2Abs.ps.
            PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/NoiseBlender/blend"+index+absTerm+".ps", UriKind.Relative)};
            
            // c1 and c2 take registers c0 and c1, so the per-input amplitudes start at c2.
            c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(NoiseBlenderEffect),
            new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(0)));

            c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(NoiseBlenderEffect),
            new PropertyMetadata(Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(1)));

            // These are pushed explicitly because a registered default does not trigger the
            // constant callback.
            UpdateShaderValue(c1Property);
            UpdateShaderValue(c2Property);

            // For index 3 this makes input1 to input4 on samplers s0 to s3 and amplitude1 to
            // amplitude4 on c2 to c5, each starting at 1. An index below -1 makes the array size
            // negative, and the allocation throws.
            aInputProperty = new DependencyProperty[index+1];
            aAmplitudeProperty = new DependencyProperty[index+1];
            for (int i = 0; i < aInputProperty.Length; i++)
            {
                // Property names are 1-based while sampler slots are 0-based.
                aInputProperty[i] = RegisterPixelShaderSamplerProperty("input" + (i+1), typeof(NoiseBlenderEffect), i);
                UpdateShaderValue(aInputProperty[i]);
                aAmplitudeProperty[i] = DependencyProperty.Register("amplitude" + (i+1), typeof(float), typeof(NoiseBlenderEffect),
                new PropertyMetadata((float)1, PixelShaderConstantCallback(i+2)));
                UpdateShaderValue(aAmplitudeProperty[i]);
            }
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

        /// <summary>
        /// The getter builds a new array on each read, so changing its elements has no effect until
        /// the array is assigned back. The setter reads value[0] to value[index], so a shorter
        /// array throws IndexOutOfRangeException and extra elements are ignored. Elements are
        /// written in order, so a throw leaves the earlier inputs already changed.
        /// </summary>
        public Brush[] aInput
        {
            get
            {
                Brush[] arr = new Brush[index + 1];
                for (int i = 0; i <= index; i++)
                {
                    arr[i] = (Brush)GetValue(aInputProperty[i]);
                }
                return arr;
            }
            set
            {
                for (int i = 0; i <= index; i++)
                {
                    SetValue(aInputProperty[i], value[i]);
                }
            }
        }

        /// <summary>
        /// Without absolute, the setter stores half and the getter doubles, so setting 0.8 sends
        /// 0.4 to the shader and reads back 0.8. With absolute, the value passes through unchanged.
        /// The array length rules are the same as for aInput.
        /// </summary>
        public float[] aAmplitude
        {
            get
            {
                float[] arr = new float[index + 1];
                for (int i = 0; i <= index; i++)
                {
                    arr[i] = absolute ? (float)GetValue(aAmplitudeProperty[i]) : ((float)GetValue(aAmplitudeProperty[i]) * 2);
                }
                return arr;
            }
            set
            {
                for (int i = 0; i <= index; i++)
                {
                    SetValue(aAmplitudeProperty[i], absolute ? value[i] : (value[i] * .5f));
                }
            }
        }
    }
    
    public class NoiseBlenderCosineEffect3D : ShaderEffect
    {
        /// <summary>
        /// This is the highest input position and is replaced in the constructor; inputs number
        /// index + 1.
        /// </summary>
        private int index = -1;
        private DependencyProperty c1Property; //index 4
        private DependencyProperty c2Property; //5
        private DependencyProperty xPlaneProperty; //0
        private DependencyProperty yPlaneProperty; //1
        private DependencyProperty zPlaneProperty; //2
        private DependencyProperty[] aInputProperty; //3
        private DependencyProperty[] aAmplitudeProperty;
        private DependencyProperty amplitudeProperty;
        private DependencyProperty offsetXYProperty;
        private DependencyProperty offsetZProperty;
        private DependencyProperty multXYProperty;
        private DependencyProperty multZProperty;
        private DependencyProperty xyMultProperty;
        private DependencyProperty zMultProperty;
        private DependencyProperty shiftProperty;

        public NoiseBlenderCosineEffect3D(int index)
        {
            this.index = index;
            // The shader name has no Abs form here: index 3 loads blend3Cos3D.ps.
            PixelShader = new PixelShader() { UriSource = new Uri("/PerlinNoiseShader;component/NoiseBlender/blend"+index+"Cos3D.ps", UriKind.Relative)};

            // The three plane brushes take samplers s0 to s2, which is why the inputs start at s3
            // below.
            xPlaneProperty = RegisterPixelShaderSamplerProperty("xArray", typeof(NoiseBlenderCosineEffect3D), 0);
            yPlaneProperty = RegisterPixelShaderSamplerProperty("yArray", typeof(NoiseBlenderCosineEffect3D), 1);
            zPlaneProperty = RegisterPixelShaderSamplerProperty("zArray", typeof(NoiseBlenderCosineEffect3D), 2);
            UpdateShaderValue(xPlaneProperty);
            UpdateShaderValue(yPlaneProperty);
            UpdateShaderValue(zPlaneProperty);

            // Constant registers c0 to c9 follow declaration order: offsetXY, offsetZ, multXY,
            // multZ, c1, c2, amplitude, xyMult, zMult, shift. Point values fill two components and
            // float values one. The defaults give offsets of 0, multipliers of 1, xyMult of (0, 0)
            // and shift 0.
            offsetXYProperty = DependencyProperty.Register("offsetXY", typeof(Point), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(new Point(0, 0), PixelShaderConstantCallback(0)));

            offsetZProperty = DependencyProperty.Register("offsetZ", typeof(float), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(0.0f, PixelShaderConstantCallback(1)));

            multXYProperty = DependencyProperty.Register("multXY", typeof(Point), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(new Point(1, 1), PixelShaderConstantCallback(2)));

            multZProperty = DependencyProperty.Register("multZ", typeof(float), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(1.0f, PixelShaderConstantCallback(3)));

            c1Property = DependencyProperty.Register("c1", typeof(Color), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(4)));

            c2Property = DependencyProperty.Register("c2", typeof(Color), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(5)));

            amplitudeProperty = DependencyProperty.Register("amplitude", typeof(float), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata((float)1.0, PixelShaderConstantCallback(6)));

            xyMultProperty = DependencyProperty.Register("xyMult", typeof(Point), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(new Point(0, 0), PixelShaderConstantCallback(7)));

            zMultProperty = DependencyProperty.Register("zMult", typeof(float), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(1.0f, PixelShaderConstantCallback(8)));

            shiftProperty = DependencyProperty.Register("shift", typeof(float), typeof(NoiseBlenderCosineEffect3D),
            new PropertyMetadata(0.0f, PixelShaderConstantCallback(9)));

            // Every constant default is pushed once here, since the callbacks fire only on later
            // changes.
            UpdateShaderValue(offsetXYProperty);
            UpdateShaderValue(offsetZProperty);
            UpdateShaderValue(multXYProperty);
            UpdateShaderValue(multZProperty);
            UpdateShaderValue(c1Property);
            UpdateShaderValue(c2Property);
            UpdateShaderValue(amplitudeProperty);
            UpdateShaderValue(xyMultProperty);
            UpdateShaderValue(zMultProperty);
            UpdateShaderValue(shiftProperty);
            // The input array has index + 1 slots, and the amplitude array has one slot per pair
            // plus one more: index 3 gives 4 inputs and 2 amplitude slots, and index 2 gives 3
            // inputs and 2 slots.
            aInputProperty = new DependencyProperty[index+1];
            aAmplitudeProperty = new DependencyProperty[index / 2 + 1];
            for (int i = 0; i < aInputProperty.Length; i++)
            {
                // input1 goes to s3, so index 3 uses samplers s3 to s6.
                aInputProperty[i] = RegisterPixelShaderSamplerProperty("input" + (i+1), typeof(NoiseBlenderCosineEffect3D), i+3);
                UpdateShaderValue(aInputProperty[i]);
            }
            // Each pair of inputs shares one Point property on register c(10 + i). For index 3,
            // amplitude1 on c10 holds inputs 1 and 2, and amplitude2 on c11 holds inputs 3 and 4;
            // both default to (1, 1).
            for (int i = 0; i < (index + 1) / 2; i++)
            {
                aAmplitudeProperty[i] = DependencyProperty.Register("amplitude" + (i + 1), typeof(Point), typeof(NoiseBlenderCosineEffect3D),
                new PropertyMetadata(new Point(1, 1), PixelShaderConstantCallback(i + 10)));
                UpdateShaderValue(aAmplitudeProperty[i]);
            }
            // An even index leaves an odd input count, so the last input gets a lone float
            // property, named after its input number, on register c(index + 10). For index 2,
            // amplitude1 on c10 covers inputs 1 and 2 and amplitude3 on c12 covers input 3. For
            // index 0, the single input uses amplitude1 on c10.
            if ((index & 1) == 0)
            {
                aAmplitudeProperty[index / 2] = DependencyProperty.Register("amplitude" + (index + 1), typeof(float), typeof(NoiseBlenderCosineEffect3D),
                new PropertyMetadata((float) 1.0, PixelShaderConstantCallback(index + 10)));
                UpdateShaderValue(aAmplitudeProperty[index / 2]);
            }
        }

        public Brush xPlane
        {
            get { return (Brush)GetValue(xPlaneProperty); }
            set { SetValue(xPlaneProperty, value); }
        }

        public Brush yPlane
        {
            get { return (Brush)GetValue(yPlaneProperty); }
            set { SetValue(yPlaneProperty, value); }
        }

        public Brush zPlane
        {
            get { return (Brush)GetValue(zPlaneProperty); }
            set { SetValue(zPlaneProperty, value); }
        }

        public Point offsetXY
        {
            get { return (Point)GetValue(offsetXYProperty); }
            set { SetValue(offsetXYProperty, value); }
        }

        public float offsetZ
        {
            get { return (float)GetValue(offsetZProperty); }
            set { SetValue(offsetZProperty, value); }
        }

        public Point multXY
        {
            get { return (Point)GetValue(multXYProperty); }
            set { SetValue(multXYProperty, value); }
        }

        public float multZ
        {
            get { return (float)GetValue(multZProperty); }
            set { SetValue(multZProperty, value); }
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

        /// <summary>
        /// Follows the same copy rules as NoiseBlenderEffect.aInput: a fresh array on each read,
        /// and value[0] to value[index] on each write.
        /// </summary>
        public Brush[] aInput
        {
            get
            {
                Brush[] arr = new Brush[index + 1];
                for (int i = 0; i <= index; i++)
                {
                    arr[i] = (Brush)GetValue(aInputProperty[i]);
                }
                return arr;
            }
            set
            {
                for (int i = 0; i <= index; i++)
                {
                    SetValue(aInputProperty[i], value[i]);
                }
            }
        }

        /// <summary>
        /// Unpacks each Point into two neighbouring elements, X first, then fills the last element
        /// from the float property when index is even. For index 2, amplitude1 (0.5, 0.25) and
        /// amplitude3 1 read as {0.5, 0.25, 1}. No halving is applied in this class.
        /// </summary>
        public float[] aAmplitude
        {
            get
            {
                float[] arr = new float[index + 1];
                for (int i = 0; i < (index + 1) / 2; i++)
                {
                    Point temp = (Point)GetValue(aAmplitudeProperty[i]);
                    arr[2 * i] = (float)temp.X;
                    arr[2 * i + 1] = (float)temp.Y;
                }
                if ((index & 1) == 0)
                {
                    arr[index] = (float)GetValue(aAmplitudeProperty[index / 2]);
                }
                return arr;
            }
            // Packs value[2i] and value[2i + 1] into one Point per pair, and writes value[index]
            // to the float property when index is even; the array needs index + 1 elements.
            set
            {
                for (int i = 0; i < (index + 1) / 2; i++)
                {
                    SetValue(aAmplitudeProperty[i], new Point(value[2 * i], value[2 * i + 1]));
                }
                if ((index & 1) == 0)
                {
                    SetValue(aAmplitudeProperty[index / 2], value[index]);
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

        public float zMult
        {
            get { return (float)GetValue(zMultProperty); }
            set { SetValue(zMultProperty, value); }
        }

        public float shift
        {
            get { return (float)GetValue(shiftProperty); }
            set { SetValue(shiftProperty, value); }
        }
    }
}
