// Stand-in for Silverlight 4's media types (System.Windows.Media, .Imaging, .Effects, .Media3D):
// brushes, geometry and transforms only hold their values. The renderer and the compiled pixel
// shaders are not rebuilt: WriteableBitmap.Render and Invalidate, PixelShader and the shader
// constant callbacks do nothing, while WriteableBitmap.Pixels is a real pixel array.
using System;
using System.Collections.Generic;
using System.Windows.Media.Effects;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color() { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public enum FillRule { EvenOdd, Nonzero }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public class TileBrush : Brush
    {
        public Stretch Stretch { get; set; }
    }

    public class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class GradientStopCollection : List<GradientStop>
    {
    }

    public class LinearGradientBrush : Brush
    {
        public LinearGradientBrush()
        {
            GradientStops = new GradientStopCollection();
        }

        public Point StartPoint { get; set; }
        /// <summary>
        /// Both points default to (0,0) here. In Silverlight, EndPoint defaults to (1,1).
        /// </summary>
        public Point EndPoint { get; set; }
        public GradientStopCollection GradientStops { get; set; }
    }

    public class Transform : DependencyObject
    {
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Geometry : DependencyObject
    {
    }

    public class EllipseGeometry : Geometry
    {
        public Point Center { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public class GeometryCollection : List<Geometry>
    {
    }

    public class GeometryGroup : Geometry
    {
        public FillRule FillRule { get; set; }
        public GeometryCollection Children { get; set; }
    }

    public static class CompositionTarget
    {
        public static event EventHandler Rendering;

        // A new plug-in starts with no frame handlers.
        internal static void Clear()
        {
            Rendering = null;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>
        /// This takes only the element's Width and Height, and every pixel stays zero. Silverlight
        /// also renders the element into the new bitmap.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)((FrameworkElement)element).Width, (int)((FrameworkElement)element).Height)
        {
        }

        public int[] Pixels { get; private set; }

        public void Render(UIElement element, Transform transform)
        {
        }

        public void Invalidate()
        {
        }
    }
}

namespace System.Windows.Media.Effects
{
    public class Effect : DependencyObject
    {
    }

    public class PixelShader : DependencyObject
    {
        public Uri UriSource { get; set; }
    }

    public class ShaderEffect : Effect
    {
        protected PixelShader PixelShader { get; set; }

        protected static PropertyChangedCallback PixelShaderConstantCallback(int register)
        {
            return delegate { };
        }

        /// <summary>
        /// The sampler register index is dropped, so the property is an ordinary Brush value with
        /// no tie to the shader.
        /// </summary>
        protected static DependencyProperty RegisterPixelShaderSamplerProperty(string dpName, Type ownerType, int samplerRegisterIndex)
        {
            return DependencyProperty.Register(dpName, typeof(Brush), ownerType, new PropertyMetadata(null));
        }

        protected void UpdateShaderValue(DependencyProperty dp)
        {
        }
    }
}

namespace System.Windows.Media.Media3D
{
    /// <summary>
    /// Only the upper-left nine entries are kept. Silverlight's Matrix3D also has M14, M24, M34,
    /// M44 and the offset values.
    /// </summary>
    public struct Matrix3D
    {
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M13 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double M23 { get; set; }
        public double M31 { get; set; }
        public double M32 { get; set; }
        public double M33 { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    // Named only by a using in the programs.
    class Storyboard
    {
    }
}
