/*
 * Builds a random permutation of 0..255 for a noise shader and encodes it as a 256x1 bitmap brush.
 * getP fills p, shuffles it with oRandom, and packs each entry with its successor into one pixel,
 * so oRandom must be set before calling it. customUIElement either adopts a caller's element or
 * falls back to an internal rectangle, which createRectangle sizes from thisSize and fills with
 * opaque white.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader
{
    public class NoiseMask
    {
        internal System.Random oRandom;
        internal System.Windows.Size thisSize = new System.Windows.Size();
        internal int thisSeed = -1;
        /// <summary>
        /// Permutation table refilled by each getP call.
        /// </summary>
        internal int[] p = new int[256];

        internal System.Windows.UIElement iUIElement;
        internal System.Windows.UIElement iCustomUIElement;

        internal System.Windows.Shapes.Rectangle oDrawRectangle;
        internal ImageBrush oPBrush;

        public Transform oCustomTransform;

        public ImageBrush pImageBrush
        {
            get
            {
                return oPBrush;
            }
        }
        public System.Int32 seed
        {
            get
            {
                return thisSeed;
            }
        }

        /// <summary>
        /// Needs oDrawRectangle, which exists only after customUIElement has been set to null.
        /// </summary>
        internal void createRectangle()
        {
            oDrawRectangle.Width = thisSize.Width;
            oDrawRectangle.Height = thisSize.Height;
            oDrawRectangle.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
        }

        public System.Windows.UIElement currentUIElement
        {
            get { return iUIElement; }
        }
        public System.Windows.UIElement customUIElement
        {
            get { return iCustomUIElement; }
            // A null value makes a new rectangle with an empty size the current element, while the
            // getter still returns null.
            set
            {
                iUIElement = value;
                iCustomUIElement = value;

                if (iUIElement != null)
                {
                    oDrawRectangle = null;
                }
                else
                {
                    oDrawRectangle = new System.Windows.Shapes.Rectangle();
                    thisSize = new Size();
                    iUIElement = oDrawRectangle;
                }
            }
        }

        internal ImageBrush getP()
        {
            int i = 0;
            for (; i < 256; ++i)
                p[i] = i;

            // After the fill loop i is 256, so this swaps positions 255 down to 1, each with a
            // random index from 0 to 255.
            while (--i > 0)
            {
                int k = p[i];
                int j = oRandom.Next() % 256;
                p[i] = p[j];
                p[j] = k;
            }

            WriteableBitmap bitmap = new WriteableBitmap(256, 1);

            for (i = 0; i < 256; ++i)
            {
                int i1 = p[i];
                // The mask wraps the index, so entry 255 pairs with p[0].
                int i2 = p[(i + 1) & 255];
                // The first value goes into bits 16 to 23 and the next into bits 8 to 15, leaving
                // the low byte and alpha zero; for example, 3 followed by 200 gives 0x0003C800.
                bitmap.Pixels[i] = (i1 << 16) | (i2 << 8);
            }

            // Needed so the pixels written above are shown.
            bitmap.Invalidate();

            return new System.Windows.Media.ImageBrush() { ImageSource = bitmap };
        }
    }
}
