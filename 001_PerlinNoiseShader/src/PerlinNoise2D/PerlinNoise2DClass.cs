/* PerlinNoise2DClass.cs
 * 
 * A class that generates perlin noise but is able to store the data using a PerlinNoise class.
 * This allows the values gotten from the pixel shader be be stored in memory so that
 * they may be easily passed to classes for further manipulation.
 */

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PerlinNoiseShader.ImprovedNoise;

namespace PerlinNoiseShader.PerlinNoise2D {
	/// <summary>
	/// Holds gradient and permutation tables for one seed and renders 2D noise into caller-supplied
	/// WriteableBitmaps by putting a shader effect on a shared rectangle element and calling
	/// Render. thisSize tracks the last target's pixel size, so the rectangle is rebuilt only when
	/// that size changes.
	/// </summary>
	public class PerlinNoise2DClass : NoiseMask {
		private ImageBrush oG2ImageBrush;
		/// <summary>
		/// Exposes the 256×1 table of encoded gradient x components built by getG2; each
		/// reInitialize replaces it.
		/// </summary>
		public ImageBrush g2ImageBrush {
			get { return oG2ImageBrush; }
		}
		/// <summary>
		/// Same encoding as oG2ImageBrush, but for the y components of the same 256 gradients.
		/// </summary>
		private ImageBrush oG2ImageBrush2;
		private ImageBrush oPrepBrush;		//Brush created by the PrepPerlinNoiseEffect class.
		/// <summary>
		/// Output of the prep effect rendered with the y-component table; oPrepBrush is the
		/// matching render made with the x-component table.
		/// </summary>
		private ImageBrush oPrepBrush2;
		/// <summary>
		/// Indexed by the integer value of PerlinNoiseShaderEffect.state; the constructor fills
		/// entries 0 to 3.
		/// </summary>
		private PerlinNoiseShaderEffect[] aPerlinNoiseShaderEffect;
		/// <summary>
		/// Indexed by the integer value of TileableEffect.state; the tileable methods pick an entry
		/// by casting their chosen state.
		/// </summary>
		private TileableEffect[] aTileableEffect;

		private WriteableBitmap oWriteableBitmap1;	//This should only be created once in the tileable stuff.
		private WriteableBitmap oWriteableBitmap2;	//Once they're created, they can be reused.
		private WriteableBitmap oWriteableBitmap3;
		private WriteableBitmap oWriteableBitmap4;

		/// <summary>
		/// Brushes over the four scratch bitmaps: 1 is the base tile, 2 is shifted along x, 3 is
		/// shifted along y, and 4 is shifted along both.
		/// </summary>
		private ImageBrush oImageBrush1;
		private ImageBrush oImageBrush2;
		private ImageBrush oImageBrush3;
		private ImageBrush oImageBrush4;

		/// <summary>
		/// Seeds from the first value of a fresh Random.
		/// </summary>
		public PerlinNoise2DClass() : this( new Random().Next() ) {}
		public PerlinNoise2DClass( int random ) {
			// Every effect is applied to this rectangle and rendered from it; thisSize starts at
			// 0×0 so that the first draw to any non-empty bitmap calls createRectangle.
			oDrawRectangle = new Rectangle();
			iUIElement = oDrawRectangle;

			thisSeed = random;
			thisSize = new Size( 0, 0 );

			oImageBrush1 = new ImageBrush();
			oImageBrush2 = new ImageBrush();
			oImageBrush3 = new ImageBrush();
			oImageBrush4 = new ImageBrush();

			aPerlinNoiseShaderEffect = new PerlinNoiseShaderEffect[4];	//4 types of noise, single, abs single, normal, abs.
			aTileableEffect = new TileableEffect[12];	//The types of noise it's possible to have when there's a tileable option
			// Casting the loop index to a state relies on the enum values running 0 to 3 here and
			// 0 to 11 below.
			for( int i = 0; i < 4; i++ ) {
				aPerlinNoiseShaderEffect[i] = new PerlinNoiseShaderEffect( (PerlinNoiseShaderEffect.state)i );
			}
			for( int i = 0; i < 12; i++ ) {
				aTileableEffect[i] = new TileableEffect( (TileableEffect.state)i );
			}

			reInitialize( random );
		}

		/// <summary>
		/// Builds 256 random unit gradients and stores their x and y components as fixed-point
		/// values in two 256×1 bitmaps, with pixel i holding gradient i.
		/// </summary>
		private void getG2() {
			WriteableBitmap pixelBitmap = new WriteableBitmap( 256, 1 );
			WriteableBitmap pixelBitmap2 = new WriteableBitmap( 256, 1 );
			for( int i = 0; i < 256; i++ ) {
				// Each raw component falls in -255..255 before it is normalised to unit length. If
				// both are zero, the gradient is taken as (1, 0).
				int x = (oRandom.Next() % 511) - 255;
				int y = (oRandom.Next() % 511) - 255;
				double d = Math.Sqrt( x * x + y * y );
				if( d == 0 ) { x = 1; d = 1; }
				double x2 = x / d;
				double y2 = y / d;

				// Shifts each component from -1..1 to 0..2 so it can be stored without a sign; for
				// example, (3, 4) normalises to (0.6, 0.8) and becomes (1.6, 1.8).
				x2 = x2 + 1;
				y2 = y2 + 1;

				double signX = Math.Sign( x2 );
				double signY = Math.Sign( y2 );

				x2 = x2 < 0 ? -x2 : x2;
				y2 = y2 < 0 ? -y2 : y2;

				// Splits the value into its whole part (0, 1 or 2) and three successive base-256
				// fraction bytes; 1.6 gives whole 1 and bytes 153, 153, 153, since the fraction
				// 0.6 × 256 = 153.6 at each step.
				int wholeX = (int)x2;
				x2 = (x2 - wholeX) * 256;
				int xByteA = (int)x2;
				x2 = (x2 - xByteA) * 256;
				int xByteB = (int)x2;
				x2 = (x2 - xByteB) * 256;
				int xByteC = (int)x2;

				int wholeY = (int)y2;
				y2 = (y2 - wholeY) * 256;
				int yByteA = (int)y2;
				y2 = (y2 - yByteA) * 256;
				int yByteB = (int)y2;
				y2 = (y2 - yByteB) * 256;
				int yByteC = (int)y2;

				// The third fraction byte goes to bits 24-31, the whole part to 16-23, and the
				// first two fraction bytes below; for 1.6 that gives (153 << 24) | (1 << 16) |
				// (153 << 8) | 153.
				int xInt = ( xByteC << 24 ) | ( wholeX << 16 ) | ( xByteA << 8 ) | (xByteB );
				int yInt = ( yByteC << 24 ) | ( wholeY << 16 ) | ( yByteA << 8 ) | (yByteB );

				pixelBitmap.Pixels[i] = xInt;
				pixelBitmap2.Pixels[i] = yInt;
			}
			// Invalidate makes the written Pixels array visible to the brushes built on these
			// bitmaps.
			pixelBitmap.Invalidate();
			pixelBitmap2.Invalidate();
			oG2ImageBrush = new ImageBrush();
			oG2ImageBrush.ImageSource = pixelBitmap;
			oG2ImageBrush2 = new ImageBrush();
			oG2ImageBrush2.ImageSource = pixelBitmap2;
		}

		public void reInitialize() {
			reInitialize( new Random().Next() );
		}

		/// <summary>
		/// Reseeding right before getG2 draws from oRandom makes the gradient tables depend only on
		/// the seed, so repeating reInitialize(n) gives identical tables.
		/// </summary>
		public void reInitialize( int random ) {
			oRandom = new Random( random );
			thisSeed = random;
			getG2();

			oPBrush = getP();

			// A 256×256 image holding a blank bitmap gives the prep effect a surface the size of
			// the tables to run over.
			Image image = new Image();
			image.Measure( new Size( 256, 256 ) );
			image.Arrange( new Rect( 0, 0, 256, 256 ) );

			image.Source = new WriteableBitmap( 256, 256 );

			// pArray and gArray must be set before the Render below, because the render reads
			// them.
			PrepPerlinNoiseEffect oP = new PrepPerlinNoiseEffect();
			image.Effect = oP;
			oP.pArray = oPBrush;
			oP.gArray = oG2ImageBrush;

			WriteableBitmap prepBitmap = new WriteableBitmap( 256, 256 );
			oPrepBrush = new ImageBrush();
			prepBitmap.Render( image, null );
			prepBitmap.Invalidate();
			oPrepBrush.ImageSource = prepBitmap;

			// The same image and effect are rendered a second time after gArray is swapped to the
			// y table, which makes oPrepBrush2 the y-component counterpart of oPrepBrush.
			WriteableBitmap prepBitmap2 = new WriteableBitmap( 256, 256 );
			oPrepBrush2 = new ImageBrush();
			oP.gArray = oG2ImageBrush2;
			prepBitmap2.Render( image, null );
			prepBitmap2.Invalidate();
			oPrepBrush2.ImageSource = prepBitmap2;
		}

		/// <summary>
		/// Draws one layer of two-colour noise into the target bitmap: the effect is chosen by
		/// absolute, the offsets are scaled and wrapped, and the amplitude is halved for signed
		/// noise.
		/// </summary>
		public void singleNoise(
			Size freqXY,
			Size offset,
			float amplitude,
			bool absolute,
			Color c1,
			Color c2,
			WriteableBitmap oWriteableBitmap )
		{
			// A change in target size updates thisSize and rebuilds the rectangle before the
			// effect is configured.
			Size drawSize = new Size( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			if( !thisSize.Equals( drawSize ) ) {
				thisSize = drawSize;
				if( oDrawRectangle != null ) {
					createRectangle();
				}
			}

			PerlinNoiseShaderEffect psEffect = absolute ? aPerlinNoiseShaderEffect[(int)PerlinNoiseShaderEffect.state.singleAbs] : aPerlinNoiseShaderEffect[(int)PerlinNoiseShaderEffect.state.single];
			iUIElement.Effect = psEffect;
			psEffect.g2Array = oPrepBrush;
			psEffect.g2Array2 = oPrepBrush2;
			// Gives the noise-space extent of the whole bitmap; for example, freqXY 0.01 on a
			// 512-pixel width gives 5.12.
			psEffect.size = new Size( freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height );
			// The offset is scaled into noise space and then reduced by 256 while it is at least
			// 256, so 30000 × 0.01 = 300 becomes 44; negative values pass through unchanged.
			Size newOffset = new Size( offset.Width * freqXY.Width, offset.Height * freqXY.Height );
			while( newOffset.Width >= 256 ) {//Get's rid of odd scaling error.
				newOffset.Width -= 256;
			}
			while( newOffset.Height >= 256 ) {
				newOffset.Height -= 256;
			}
			psEffect.offset = new Size( newOffset.Width + 4096, newOffset.Height + 4096 );
			psEffect.c1 = c1;
			psEffect.c2 = c2;
			// Signed noise gets half the amplitude, so amplitude 1 sends 0.5, while absolute noise
			// sends 1.
			psEffect.amplitude = absolute ? amplitude : 0.5f * amplitude;

			// Renders the rectangle with its effect into the target through oCustomTransform, and
			// Invalidate then publishes the pixels.
			oWriteableBitmap.Render( iUIElement, oCustomTransform );
			oWriteableBitmap.Invalidate();
		}

		/// <summary>
		/// Follows the same steps as singleNoise, but with the standard shaders and no colour or
		/// amplitude; the tileable methods call it to draw their source tiles.
		/// </summary>
		public void noise(
			Size freqXY,
			Size offset,
			bool absolute,
			WriteableBitmap oWriteableBitmap )
		{
			Size drawSize = new Size( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			if( !thisSize.Equals( drawSize ) ) {
				thisSize = drawSize;
				if( oDrawRectangle != null ) {
					createRectangle();
				}
			}

			PerlinNoiseShaderEffect psEffect = absolute ? aPerlinNoiseShaderEffect[(int)PerlinNoiseShaderEffect.state.standardAbs] : aPerlinNoiseShaderEffect[(int)PerlinNoiseShaderEffect.state.standard];
			iUIElement.Effect = psEffect;
			psEffect.g2Array = oPrepBrush;
			psEffect.g2Array2 = oPrepBrush2;
			psEffect.size = new Size( freqXY.Width * thisSize.Width, freqXY.Height * thisSize.Height );
			Size newOffset = new Size( offset.Width * freqXY.Width, offset.Height * freqXY.Height );
			while( newOffset.Width >= 256 ) {//Get's rid of odd scaling error.
				newOffset.Width -= 256;
			}
			while( newOffset.Height >= 256 ) {
				newOffset.Height -= 256;
			}
			psEffect.offset = new Size( newOffset.Width + 4096, newOffset.Height + 4096 );

			oWriteableBitmap.Render( iUIElement, oCustomTransform );
			oWriteableBitmap.Invalidate();
		}

		/// <summary>
		/// Makes the result tileable along both axes.
		/// </summary>
		public void singleTileableNoise(
			Size freqXY,
			Size offset,
			float amplitude,
			bool absolute,
			Color c1,
			Color c2,
			WriteableBitmap oWriteableBitmap )
		{
			singleTileableNoise( freqXY, offset, amplitude, absolute, true, true, c1, c2, oWriteableBitmap );
		}

		/// <summary>
		/// Draws up to four copies of signed noise, one at the origin and others shifted along x, y
		/// or both, then blends them with a TileableEffect whose state records which axes tile and
		/// whether the result is absolute.
		/// </summary>
		public void singleTileableNoise(
			Size freqXY,
			Size offset,
			float amplitude,
			bool absolute,
			bool tileableX,
			bool tileableY,
			Color c1,
			Color c2,
			WriteableBitmap oWriteableBitmap )
		{
			if( !tileableX && !tileableY ) {
				return;
			}

			// thisSize here still holds the previous draw's size; the scratch bitmaps are
			// reallocated on first use or when the size differs, and reused otherwise.
			Size drawSize = new Size( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			if( !thisSize.Equals( drawSize ) || oWriteableBitmap1 == null )
			{
				oWriteableBitmap1 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap2 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap3 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap4 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			}

			// noise() updates thisSize to the target size, so the shift search below uses the new
			// size.
			noise( freqXY, new Size( 0, 0 ), false, oWriteableBitmap1 );
			oImageBrush1.ImageSource = oWriteableBitmap1;
			TileableEffect.state tileState = TileableEffect.state.single;

			// Finds the first non-negative value reached from -width in steps of 256/freq, which
			// after noise() scales and wraps it matches -width; width 300 with freq 1 goes -300,
			// -44, 212.
			double thisXOffset = -thisSize.Width;
			while( thisXOffset < 0 ) {
				thisXOffset += 256 / freqXY.Width;
			}
			double thisYOffset = -thisSize.Height;
			while( thisYOffset < 0 ) {
				thisYOffset += 256 / freqXY.Height;
			}

			// Later branches overwrite tileState, so the final state is the X variant when only x
			// tiles, the Y variant when only y tiles, and the two-axis variant when both do.
			if( tileableX ) {
				tileState = absolute ? TileableEffect.state.singleAbsX : TileableEffect.state.singleX;
				noise( freqXY, new Size( thisXOffset, 0 ), false, oWriteableBitmap2 );
				oImageBrush2.ImageSource = oWriteableBitmap2;
			}

			if( tileableY ) {
				tileState = absolute ? TileableEffect.state.singleAbsY : TileableEffect.state.singleY;
				noise( freqXY, new Size( 0, thisYOffset ), false, oWriteableBitmap3 );
				oImageBrush3.ImageSource = oWriteableBitmap3;
			}

			if( tileableX && tileableY ) {
				tileState = absolute ? TileableEffect.state.singleAbs : TileableEffect.state.single;
				noise( freqXY, new Size( thisXOffset, thisYOffset ), false, oWriteableBitmap4 );
				oImageBrush4.ImageSource = oWriteableBitmap4;
			}

			// Reduces the user offset while it exceeds the bitmap size, so 700 on a 300-pixel
			// width gives 400 and then 100, which is then sent as the fraction 100/300.
			while( offset.Width > thisSize.Width ) {
				offset.Width -= thisSize.Width;
			}
			while( offset.Height > thisSize.Height ) {
				offset.Height -= thisSize.Height;
			}

			TileableEffect psEffect = aTileableEffect[(int)tileState];
			iUIElement.Effect = psEffect;
			psEffect.input1 = oImageBrush1;
			// With only y tiling, the y-shifted tile goes into input2; input3 and input4 are
			// assigned only when both axes tile.
			if( tileableX ) {
				psEffect.input2 = oImageBrush2;
			} else {
				psEffect.input2 = oImageBrush3;
			}
			if( tileableX ) {
				if( tileableY ) {
					psEffect.input3 = oImageBrush3;
					psEffect.input4 = oImageBrush4;
				}
			}
			psEffect.size = new Size( thisSize.Width * freqXY.Width, thisSize.Height * freqXY.Height );
			psEffect.offset = new Size( offset.Width / thisSize.Width, offset.Height / thisSize.Height );
			// As in singleNoise, amplitude 1 sends 0.5 for signed noise and 1 for absolute noise.
			psEffect.amplitude = absolute ? amplitude : .5f * amplitude;
			psEffect.c1 = c1;
			psEffect.c2 = c2;

			oWriteableBitmap.Render( iUIElement, oCustomTransform );
			oWriteableBitmap.Invalidate();
		}

		/// <summary>
		/// Makes the result tileable along both axes, with no colour or amplitude.
		/// </summary>
		public void tileableNoise(
			Size freqXY,
			Size offset,
			bool absolute,
			WriteableBitmap oWriteableBitmap )
		{
			tileableNoise( freqXY, offset, absolute, true, true, oWriteableBitmap );
		}

		/// <summary>
		/// Mirrors singleTileableNoise but uses the standard tile states and sets neither amplitude
		/// nor colours on the effect.
		/// </summary>
		public void tileableNoise(
			Size freqXY,
			Size offset,
			bool absolute,
			bool tileableX,
			bool tileableY,
			WriteableBitmap oWriteableBitmap )
		{
			if( !tileableX && !tileableY ) {
				return;
			}

			Size drawSize = new Size( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			if( !thisSize.Equals( drawSize ) || oWriteableBitmap1 == null )
			{
				oWriteableBitmap1 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap2 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap3 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
				oWriteableBitmap4 = new WriteableBitmap( oWriteableBitmap.PixelWidth, oWriteableBitmap.PixelHeight );
			}

			// Base tile at zero offset, drawn first as in singleTileableNoise, which also sets
			// thisSize to the new size before the shifts are worked out.
			noise( freqXY, new Size( 0, 0 ), false, oWriteableBitmap1 );
			oImageBrush1.ImageSource = oWriteableBitmap1;
			TileableEffect.state tileState = TileableEffect.state.standard;

			// Uses the same shift search as singleTileableNoise: the first non-negative value from
			// -size in steps of 256/freq.
			double thisXOffset = -thisSize.Width;
			while( thisXOffset < 0 ) {
				thisXOffset += 256 / freqXY.Width;
			}
			double thisYOffset = -thisSize.Height;
			while( thisYOffset < 0 ) {
				thisYOffset += 256 / freqXY.Height;
			}

			if( tileableX ) {
				tileState = absolute ? TileableEffect.state.standardAbsX : TileableEffect.state.standardX;
				noise( freqXY, new Size( thisXOffset, 0 ), false, oWriteableBitmap2 );
				oImageBrush2.ImageSource = oWriteableBitmap2;
			}

			if( tileableY ) {
				tileState = absolute ? TileableEffect.state.standardAbsY : TileableEffect.state.standardY;
				noise( freqXY, new Size( 0, thisYOffset ), false, oWriteableBitmap3 );
				oImageBrush3.ImageSource = oWriteableBitmap3;
			}

			if( tileableX && tileableY ) {
				tileState = absolute ? TileableEffect.state.standardAbs : TileableEffect.state.standard;
				noise( freqXY, new Size( thisXOffset, thisYOffset ), false, oWriteableBitmap4 );
				oImageBrush4.ImageSource = oWriteableBitmap4;
			}

			// The offset is reduced while it is larger than the bitmap, then sent as a fraction of
			// the bitmap's size.
			while( offset.Width > thisSize.Width ) {
				offset.Width -= thisSize.Width;
			}
			while( offset.Height > thisSize.Height ) {
				offset.Height -= thisSize.Height;
			}

			// As in singleTileableNoise, the tile state's value is its index.
			TileableEffect psEffect = aTileableEffect[(int)tileState];
			iUIElement.Effect = psEffect;
			psEffect.input1 = oImageBrush1;
			// When only y tiles, input2 receives the y-shifted tile instead of the x-shifted one.
			if( tileableX ) {
				psEffect.input2 = oImageBrush2;
			} else {
				psEffect.input2 = oImageBrush3;
			}
			if( tileableX ) {
				if( tileableY ) {
					psEffect.input3 = oImageBrush3;
					psEffect.input4 = oImageBrush4;
				}
			}
			psEffect.size = new Size( thisSize.Width * freqXY.Width, thisSize.Height * freqXY.Height );
			psEffect.offset = new Size( offset.Width / thisSize.Width, offset.Height / thisSize.Height );

			// Renders the blended tiles into the caller's bitmap and publishes them with
			// Invalidate.
			oWriteableBitmap.Render( iUIElement, oCustomTransform );
			oWriteableBitmap.Invalidate();
		}
	}
}
