/*
 * Computes a radix-2 complex FFT of length 2^sz on caller arrays, either forward or inverse. init
 * must run first. It sets the size, allocates working buffers and precomputes the bit-reversal
 * table and one twiddle step per stage, and every doTransform call reuses these. doTransform works
 * on private copies and writes the results back in natural order.
 */
using System;

namespace DRAROVIO
{
    class FFT
    {
        private int n, n2;
        private double[] real, imag;
        private double[] twiddleReal, twiddleImag;
        /// <summary>
        /// bitrev[i] is i with its low n2 bits reversed; for n2 = 3, bitrev[1] = 4 and bitrev[3] =
        /// 6.
        /// </summary>
        private int[] bitrev;

        public void init(int sz)
        {
            n2 = sz;
            n = 1 << n2;
            real = new double[n];
            imag = new double[n];
            
            bitrev = new int[n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n2; j++)
                {
                    bitrev[i] |= ((i >> j) & 1) << (n2 - j - 1);
                }

            twiddleReal = new double[n2];
            twiddleImag = new double[n2];
            for (int i = 0; i < n2; i++)
            {
                // Stage i pairs points n/2^(i+1) apart, so its unit rotation is 2^i·2π/n; for n =
                // 8 the steps are π/4, π/2 and π.
                double di = (1 << i) * 2 * Math.PI / n;
                twiddleReal[i] = Math.Cos(di);
                twiddleImag[i] = Math.Sin(di);
            }
        }
        /// <summary>
        /// Both arrays need at least n elements, and both are overwritten with the result.
        /// </summary>
        public void doTransform(ref double[] Real, ref double[] Imag, bool inverse = false)
        {
            Array.Copy(Real, real, n);
            Array.Copy(Imag, imag, n);
            if (inverse)
            {
                for (int i = 0; i < n; i++)
                {
                    // Scaling by 1/n before the inverse makes a forward pass followed by an
                    // inverse pass return the input.
                    real[i] /= n;
                    imag[i] /= n;
                }
            }
            for (int i = 0; i < n2; i++)
            {
                int nl = n >> (i + 1);
                int ni = n >> i;
                int br = 0;
                while (br < n)
                {
                    // The twiddle starts at 1 and is rotated by the stage step after each
                    // butterfly; the forward branch rotates by the conjugate step.
                    double pr = 1;
                    double pi = 0;
                    int idx1 = br;
                    int idx2 = br + nl;
                    for (int k = 0; k < nl; k++)
                    {
                        double Are = real[idx1];
                        double Aim = imag[idx1];
                        double Bre = real[idx2];
                        double Bim = imag[idx2];
                        double Dre = Are - Bre;
                        double Dim = Aim - Bim;
                        real[idx1] = Are + Bre;
                        imag[idx1] = Aim + Bim;

                        real[idx2] = (Dre * pr) - (Dim * pi);
                        imag[idx2] = (Dre * pi) + (Dim * pr);

                        if (inverse)
                        {
                            double tmp = pr * twiddleReal[i] - pi * twiddleImag[i];
                            pi = pr * twiddleImag[i] + pi * twiddleReal[i];
                            pr = tmp;
                        }
                        else
                        {
                            double tmp = pr * twiddleReal[i] + pi * twiddleImag[i];
                            pi = -pr * twiddleImag[i] + pi * twiddleReal[i];
                            pr = tmp;
                        }
                        idx1++;
                        idx2++;
                    }
                    br += ni;
                }
            }
            // The butterflies leave the bins in bit-reversed order, and scattering through bitrev
            // restores natural order.
            for (int i = 0; i < n; i++)
            {
                Real[bitrev[i]] = real[i];
                Imag[bitrev[i]] = imag[i];
            }
        }
    }
}
