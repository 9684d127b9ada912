/*
 * Applies a pixel shader that recolors a source bitmap through one to four color-map bitmaps.
 * Setting aColorBitmap drives everything. When the array length changes, it loads the shader
 * variant for that count and registers the sampler and constant properties. When the length is
 * unchanged, it only swaps the bitmaps and recomputes the constants. The source brush is kept
 * across shader loads, so sourceImage can be set before or after the maps and still reaches the
 * shader.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader.ColorMap
{
    public class ColorMapEffect : ShaderEffect
    {
        /// <summary>
        /// One sampler property per color map, bound to shader registers 1 to count; the array is
        /// rebuilt only when the map count changes.
        /// </summary>
        private DependencyProperty[] aColorMapProperty;
        /// <summary>
        /// Shader constant c0 is a float when there is one map, and otherwise a Size holding the
        /// values for maps one and two.
        /// </summary>
        private DependencyProperty sizeProperty;
        /// <summary>
        /// Shader constant c1 is used only with three maps, as a float, or with four maps, as a
        /// Size for maps three and four.
        /// </summary>
        private DependencyProperty size2Property;
        private ImageBrush[] aColorMapBrush;
        /// <summary>
        /// Sampler register 0 carries the source image; it is registered again each time a new
        /// shader variant loads.
        /// </summary>
        private DependencyProperty sourceImageProperty = RegisterPixelShaderSamplerProperty("sourceImage", typeof(ColorMapEffect), 0);
        /// <summary>
        /// A single brush kept for the life of the effect, so a source assigned before any shader
        /// exists is pushed when the maps later load one.
        /// </summary>
        private ImageBrush oSourceBrush = new ImageBrush();
        private WriteableBitmap sourceBitmap;

        public WriteableBitmap sourceImage
        {
            get
            {
                return (sourceBitmap);
            }
            set
            {
                sourceBitmap = value;
                oSourceBrush.ImageSource = sourceBitmap;
                // u is non-null only once a shader variant has been loaded, so before that the
                // bitmap is only stored in the brush.
                if (u != null)
                {
                    SetValue(sourceImageProperty, oSourceBrush);
                }
            }
        }
        /// <summary>
        /// Length of the last accepted map array, or zero after null; a different length sends the
        /// setter down the rebuild path.
        /// </summary>
        private int count;
        private WriteableBitmap[] aColorMapBitmap;

        public WriteableBitmap[] aColorBitmap
        {
            get
            {
                return (aColorMapBitmap);
            }
            set
            {
                aColorMapBitmap = value;
                // Null resets count and u, so the next non-null array of any length rebuilds, and
                // sourceImage stops pushing the brush meanwhile.
                if (aColorMapBitmap == null)
                {
                    count = 0;
                    u = null;
                    return;
                }
                int k;
                if (aColorMapBitmap.Length != count)
                {
                    count = aColorMapBitmap.Length;
                    // Only 1 to 4 maps have a matching shader file; other counts leave the
                    // previous shader and maps in place.
                    if ((count > 0) && (count <= 4))
                    {
                        // Picks the compiled shader by map count; for example, three maps load
                        // ColorMapShader3.ps.
                        u = new Uri("/PerlinNoiseShader;component/ColorMap/ColorMapShader" + count.ToString() + ".ps", UriKind.Relative);
                        PixelShader = new PixelShader { UriSource = u };
                        sourceImageProperty = RegisterPixelShaderSamplerProperty("sourceImage", typeof(ColorMapEffect), 0);
                        UpdateShaderValue(sourceImageProperty);
                        // Pushes the existing source brush so that a bitmap assigned earlier
                        // reaches the newly loaded shader.
                        SetValue(sourceImageProperty, oSourceBrush);
                        aColorMapProperty = new DependencyProperty[count];
                        aColorMapBrush = new ImageBrush[count];
                        for (k = 1; k <= count; k++)
                        {
                            // Names the samplers colorMap, colorMap2, colorMap3 and colorMap4, and
                            // binds map k to register k, after the source at register 0.
                            aColorMapProperty[k - 1] = RegisterPixelShaderSamplerProperty((("colorMap") + ((k > 1) ? "" + k.ToString() : "")), typeof(ColorMapEffect), k);
                            UpdateShaderValue(aColorMapProperty[k - 1]);
                            aColorMapBrush[k - 1] = new ImageBrush();
                            aColorMapBrush[k - 1].ImageSource = aColorMapBitmap[k - 1];
                            SetValue(aColorMapProperty[k - 1], aColorMapBrush[k - 1]);
                        }
                        // Each constant is 255 divided by a map's pixel width. A 256-pixel-wide
                        // map gives 255/256, about 0.996. Two widths are packed into one Size as
                        // its width and height.
                        switch (count)
                        {
                            case 1:
                                sizeProperty = DependencyProperty.Register("size", typeof(float), typeof(ColorMapEffect), new PropertyMetadata((float)1, PixelShaderConstantCallback(0)));
                                UpdateShaderValue(sizeProperty);
                                SetValue(sizeProperty, 255f / aColorMapBitmap[0].PixelWidth);
                                break;
                            case 2:
                                sizeProperty = DependencyProperty.Register("size", typeof(System.Windows.Size), typeof(ColorMapEffect), new PropertyMetadata(new System.Windows.Size(), PixelShaderConstantCallback(0)));
                                UpdateShaderValue(sizeProperty);
                                SetValue(sizeProperty, new System.Windows.Size(255.0 / aColorMapBitmap[0].PixelWidth, 255.0 / aColorMapBitmap[1].PixelWidth));
                                break;
                            case 3:
                                sizeProperty = DependencyProperty.Register("size", typeof(System.Windows.Size), typeof(ColorMapEffect), new PropertyMetadata(new System.Windows.Size(), PixelShaderConstantCallback(0)));
                                size2Property = DependencyProperty.Register("size2", typeof(float), typeof(ColorMapEffect), new PropertyMetadata((float)1, PixelShaderConstantCallback(1)));
                                UpdateShaderValue(sizeProperty);
                                UpdateShaderValue(size2Property);
                                SetValue(sizeProperty, new System.Windows.Size(255.0 / aColorMapBitmap[0].PixelWidth, 255.0 / aColorMapBitmap[1].PixelWidth));
                                SetValue(size2Property, (float)(255.0 / aColorMapBitmap[2].PixelWidth));
                                break;
                            case 4:
                                sizeProperty = DependencyProperty.Register("size", typeof(System.Windows.Size), typeof(ColorMapEffect), new PropertyMetadata(new System.Windows.Size(), PixelShaderConstantCallback(0)));
                                size2Property = DependencyProperty.Register("size2", typeof(System.Windows.Size), typeof(ColorMapEffect), new PropertyMetadata(new System.Windows.Size(), PixelShaderConstantCallback(1)));
                                UpdateShaderValue(sizeProperty);
                                UpdateShaderValue(size2Property);
                                SetValue(sizeProperty, new System.Windows.Size(255.0 / aColorMapBitmap[0].PixelWidth, 255.0 / aColorMapBitmap[1].PixelWidth));
                                SetValue(size2Property, new System.Windows.Size(255.0 / aColorMapBitmap[2].PixelWidth, 255.0 / aColorMapBitmap[3].PixelWidth));
                                break;
                        }
                        // Returns so the same-count update below does not run again on the state
                        // just built.
                        return;
                    }
                }
                // Same-count path: reuses the brushes and properties built earlier, replacing only
                // their bitmaps and recomputing the constants, so the shader is not reloaded.
                if ((count > 0) && (count <= 4))
                {
                    for (k = 1; k <= count; k++)
                    {
                        aColorMapBrush[k - 1].ImageSource = aColorMapBitmap[k - 1];
                        SetValue(aColorMapProperty[k - 1], aColorMapBrush[k - 1]);
                    }
                    switch (count)
                    {
                        case 1:
                            SetValue(sizeProperty, 255f / aColorMapBitmap[0].PixelWidth);
                            break;
                        case 2:
                            SetValue(sizeProperty, new System.Windows.Size((255.0) / aColorMapBitmap[0].PixelWidth, (255.0) / aColorMapBitmap[1].PixelWidth));
                            break;
                        case 3:
                            SetValue(sizeProperty, new System.Windows.Size((255.0) / aColorMapBitmap[0].PixelWidth, (255.0) / aColorMapBitmap[1].PixelWidth));
                            SetValue(size2Property, (float)((255.0) / aColorMapBitmap[2].PixelWidth));
                            break;
                        case 4:
                            SetValue(sizeProperty, new System.Windows.Size((255.0) / aColorMapBitmap[0].PixelWidth, (255.0) / aColorMapBitmap[1].PixelWidth));
                            SetValue(size2Property, new System.Windows.Size((255.0) / aColorMapBitmap[2].PixelWidth, (255.0) / aColorMapBitmap[3].PixelWidth));
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Location of the loaded shader variant; null until the first array of one to four maps
        /// arrives, and again after a null array.
        /// </summary>
        private Uri u;
    }
}
