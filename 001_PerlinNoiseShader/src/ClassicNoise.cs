/*
 * Builds seeded gradient noise in two and three dimensions from a shuffled table of 0..255. The
 * constructor shuffles p and copies it twice into the 512-entry perm, so sums such as X + 1 +
 * perm[Y] (at most 511) never need wrapping. The 2D noise hashes cell corners through perm
 * directly. The 3D noise instead reads corner hashes packed into permBitmap, laid out as getPerm
 * writes them, so permBitmap must be assigned (for example from getPerm) before noise(x, y, z) is
 * called. Both versions take dot products of corner gradients with the offsets to each corner,
 * then blend them with fade weights.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PerlinNoiseShader
{
    public class ClassicNoise
    {
        /// <summary>
        /// Read by noise(x, y, z) as a 256x256 grid of packed hashes indexed by 256 * Z + Y; it is
        /// never assigned inside this class.
        /// </summary>
        public WriteableBitmap permBitmap;

        // constructor
        public ClassicNoise(int random)
        {
            // A fixed seed gives the same shuffle, and so the same noise, on every run.
            Random r = new Random(random);
            int i;
            for (i = 0; i < 256; i++)
                p[i] = i;
            // The loop counter ends at 256 after the fill loop, so the shuffle visits indices 255
            // down to 1; each entry is swapped with a random position anywhere in 0..255, and
            // because only swaps happen p stays a permutation.
            while (--i > 0)
            {
                int x;
                int n = p[i];
                x = r.Next() % 256;
                p[i] = p[x];
                p[x] = n;
            }
            // i & 255 repeats p, so perm[256 + k] equals perm[k].
            for (i = 0; i < 512; i++)
                perm[i] = p[i & 255];
        }

        // fast floor
        private int fastfloor(double x)
        {
            // Truncation rounds toward zero, so negative inputs step down one: -1.5 gives -1 - 1 =
            // -2.
            return (x > 0) ? ((int)x) : (((int)x) - 1);
        }

        // dot product for noise generation
        private double dot(int[] g, double x, double y, double z)
        {
            // Only the first three components of g are used, so every grad3 row must hold at least
            // three.
            return g[0] * x + g[1] * y + g[2] * z;
        }

        // mix for noise generation
        private static double mix(double a, double b, double t)
        {
            return (1.0 - t) * a + t * b;
        }

        // fade for noise generation
        private static double fade(double t)
        {
            // This is 6t^5 - 15t^4 + 10t^3, which maps 0 to 0, 1 to 1 and 0.5 to 0.5, with zero
            // slope at both ends.
            return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
        }

        // 3D dependency texture noise
        public double noise(double x, double y, double z)
        {
            // fastfloor, as in the 2D noise, so negative coordinates get the cell below them.
            int X = fastfloor(x);
            int Y = fastfloor(y);
            int Z = fastfloor(z);

            // x, y and z become the offsets inside the unit cell, normally 0 up to 1.
            x -= X;
            y -= Y;
            z -= Z;

            // Masking wraps cells to 0..255, so the noise repeats every 256 units along each axis.
            X = X & 0xff;
            Y = Y & 0xff;
            Z = Z & 0xff;

            // The packed pixel for (Z, Y) holds A = perm[Y + perm[Z]], B = perm[Y + 1 + perm[Z]],
            // C = perm[Y + perm[Z + 1]] and D = perm[Y + 1 + perm[Z + 1]], as getPerm writes them.
            int p1 = permBitmap.Pixels[256 * Z + Y];

            // The channel shifts must match getPerm's packing: D in bits 24-31, A in 16-23, B in
            // 8-15 and C in 0-7.
            int A = (p1 >> 16) & 0xff;
            int B = (p1 >> 8) & 0xff;
            int C = p1 & 0xff;
            int D = (p1 >> 24) & 0xff;

            // gradient indices
            int gi1 = perm[X + A]  % 12;
            // X + 1 + A is at most 511, inside perm; % 12 picks one of the twelve grad3 rows.
            int gi2 = perm[X + C]  % 12;
            int gi3 = perm[X + B]  % 12;
            int gi4 = perm[X + D] % 12;
            int gi5 = perm[X + 1 + A] % 12;
            int gi6 = perm[X + 1 + C] % 12;
            int gi7 = perm[X + 1 + B] % 12;
            int gi8 = perm[X + 1 + D] % 12;

            // get gradient value for nodes
            double n1 = dot(grad3[gi1], x, y, z);
            // Each corner offset pairs with its hash: x - 1 with the X + 1 indices, y - 1 with B,
            // z - 1 with C, and both y - 1 and z - 1 with D.
            double n2 = dot(grad3[gi5], x - 1, y, z);
            double n3 = dot(grad3[gi3], x, y - 1, z);
            double n4 = dot(grad3[gi7], x - 1, y - 1, z);
            double n5 = dot(grad3[gi2], x, y, z - 1);
            double n6 = dot(grad3[gi6], x - 1, y, z - 1);
            double n7 = dot(grad3[gi4], x, y - 1, z - 1);
            double n8 = dot(grad3[gi8], x - 1, y - 1, z - 1);

            // Fade weights, not the raw offsets, drive the blends, which smooths the joins between
            // cells.
            double u = fade(x);
            double v = fade(y);
            double w = fade(z);

            // interpolate along x
            double nx1 = mix(n1, n2, u);
            // nx1 and nx3 lie on the near z face, nx2 and nx4 on the far z face.
            double nx2 = mix(n5, n6, u);
            double nx3 = mix(n3, n4, u);
            double nx4 = mix(n7, n8, u);

            // interpolate along y
            double nxy1 = mix(nx1, nx3, v);
            // nxy1 and nxy2 are the two z faces, blended along z by w below.
            double nxy2 = mix(nx2, nx4, v);

            // calculate noise
            double noise = mix(nxy1, nxy2, w);

            return noise;
        }

        // 2D dependency texture noise
        public double noise(double x, double y)
        {
            int X = fastfloor(x);
            int Y = fastfloor(y);

            x -= X;
            y -= Y;

            X = X & 0xff;
            Y = Y & 0xff;

            // perm[Y + 1] reads at most index 256, and X + 1 + perm[...] at most 511, both inside
            // perm.
            int gi1 = perm[X + perm[Y]] % 12;
            int gi2 = perm[X + perm[Y + 1]] % 12;
            int gi3 = perm[X + 1 + perm[Y]] % 12;
            int gi4 = perm[X + 1 + perm[Y + 1]] % 12;

            // Passing z as 0 drops each gradient's third component, so rows such as {0,1,1} act
            // only along y.
            double n1 = dot(grad3[gi1], x, y, 0);
            double n2 = dot(grad3[gi3], x - 1, y, 0);
            double n3 = dot(grad3[gi2], x, y - 1, 0);
            double n4 = dot(grad3[gi4], x - 1, y - 1, 0);

            double u = fade(x);
            double v = fade(y);

            // interpolate along x
            double nx1 = mix(n1, n2, u);
            double nx2 = mix(n3, n4, u);

            // calculate noise
            double nxy = mix(nx1, nx2, v);
            
            return nxy;
        }

        // get permutation texture
        public WriteableBitmap getPerm()
        {
            // generate perm dependency texture
            WriteableBitmap biPerm = new WriteableBitmap(256, 256);

            // Linear pixel index; the outer loop is the row, so pixel = 256 * z + y.
            int pixel = 0;
            // The outer loop is z and the inner loop is y, matching the 256 * Z + Y lookup in
            // noise(x, y, z).
            for (int z = 0; z < 256; z++)
            {
                for (int y = 0; y < 256; y++)
                {

                    // perm[z + 1] reaches 256 when z is 255, still inside the 512 entries.
                    int A = (perm[y + perm[z]]);
                    int C = (perm[y + perm[z+1]]);
                    int B = (perm[y + 1 + perm[z]]);
                    // Each of A, B, C and D is below 256, so every value fits its 8-bit channel
                    // without overlap.
                    int D = (perm[y + 1 + perm[z+1]]);

                    // store permutation texture
                    biPerm.Pixels[pixel] = (D << 24) | (A << 16) | ( C) | (B << 8);
                    pixel++;
                }
            }
            // update bitmap
            biPerm.Invalidate();

            return biPerm;
        }

        // permutation table
        private int[] p = new int[256];
        /// <summary>
        /// Twice the length of p, so a second lookup added to a cell index stays in range without
        /// masking.
        /// </summary>
        private int[] perm = new int[512];

        // 12 gradient directions for corners
        private int[][] grad3 = new int[][] {
            new int[3] {1,1,0},
            new int[3] {-1,1,0},
            new int[3] {1,-1,0},
            new int[3] {-1,-1,0},
            new int[3] {1,0,1},
            new int[3] {-1,0,1},
            new int[3] {1,0,-1},
            new int[3] {-1,0,-1},
            new int[3] {0,1,1},
            new int[3] {0,-1,1},
            new int[3] {0,1,-1},
            new int[3] {0,-1,-1}
        };
    }

}
