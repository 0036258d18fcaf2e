/*
 * Loads bitmaps embedded in the assembly, resizes packed three-byte-per-pixel images, flips images
 * upside down, and computes thumbnail sizes. The resize work happens in one pointer-based core
 * that runs two passes: first across each row, then down each column. Every other resizeImage
 * overload only adapts its arguments to that core. Byte arrays are pinned with fixed, IntPtr
 * values are converted with ToPointer, and Bitmaps are locked as 24-bit RGB and unlocked after the
 * call. flipud follows the same pattern, with array and Bitmap overloads that feed a pointer
 * routine.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

namespace IxbeLio
{
    public class ImageProcess
    {
        /// <summary>
        /// Opens a manifest resource of the executing assembly as a stream and decodes it into a
        /// Bitmap. bitmapName must match the resource name exactly as it is stored in the assembly.
        /// </summary>
        public static System.Drawing.Bitmap getBitmapFromResource(string bitmapName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream s = asm.GetManifestResourceStream(bitmapName);
            return new System.Drawing.Bitmap(s);
        }

        /// <summary>
        /// Scales an image in two separable passes. Each source row is resampled to dstWidth into a
        /// temp buffer with srcHeight rows, then each temp column is resampled to dstHeight into
        /// dst. An axis that shrinks is box-averaged and an axis that grows is interpolated
        /// linearly, using only integer counters. src is read row by row at srcStride and dst is
        /// written at dstStride, so rows may be padded.
        /// </summary>
        public static unsafe void resizeImage(byte* src, int srcWidth, int srcHeight, int srcStride,
            byte* dst, int dstWidth, int dstHeight, int dstStride)
        {
            // Temp rows are packed with no padding: dstWidth*3 bytes each, one row per source row.
            // The vertical pass relies on that fixed row length.
            byte[] temp = new byte[srcHeight * dstWidth * 3];

            fixed (byte* buf = temp)
            {
                // clear temp 数据初始化
                byte* tmp = buf;
                for (int ii = 0; ii < srcHeight * dstWidth * 3; ++ii)
                    *tmp++ = 0;

                // Equal widths also take this branch; there step is always the full width, so each
                // pixel comes out unchanged.
                if (dstWidth <= srcWidth)
                {   //Average

                    byte* p1 = src;
                    byte* t = buf;
                    for (int row = 0; row < srcHeight; ++row)
                    {
                        byte* tr = t, tg = t + 1, tb = t + 2;
                        byte* pr = p1, pg = p1 + 1, pb = p1 + 2;
                        // A row is split into srcWidth*dstWidth units. A source pixel covers
                        // dstWidth units, with dy counting what is left of it, and an output pixel
                        // covers srcWidth units, with sy counting what is left of it.
                        int sy = srcWidth;

                        int dy = dstWidth;
                        int r = 0, g = 0, b = 0, col = 0;
                        while (col < dstWidth)
                        {
                            // Each step takes the overlap of the current source and output pixels
                            // and weights the source byte by that overlap. Example with srcWidth 4
                            // and dstWidth 2: two steps of 2 cover source pixels a and b, giving
                            // (2a+2b)/4.
                            int step = (dy < sy) ? dy : sy;
                            // The sums b, g and r take bytes 0, 1 and 2 and are written back at
                            // the same offsets, so channel order is kept.
                            b += *pr * step;
                            g += *pg * step;
                            r += *pb * step;
                            dy -= step;
                            if (dy == 0)
                            {
                                pr += 3; pg += 3; pb += 3;

                                dy = dstWidth;
                            }
                            sy -= step;
                            // The weights of one output pixel add up to srcWidth, so dividing by
                            // it gives the mean.
                            if (sy == 0)
                            {
                                *tr = (byte)(b / srcWidth);
                                *tg = (byte)(g / srcWidth);
                                *tb = (byte)(r / srcWidth);

                                tr += 3; tg += 3; tb += 3;

                                col++;
                                sy = srcWidth;
                                r = 0;
                                g = 0;
                                b = 0;
                            }
                        }
                        // The source moves down by its stride, while temp moves down by its packed
                        // row length.
                        p1 += srcStride;
                        t += dstWidth * 3;
                    }
                }
                else
                {//Linear

                    byte* p1 = src;
                    byte* t = buf;
                    for (int row = 0; row < srcHeight; ++row)
                    {
                        byte* tr = t, tg = t + 1, tb = t + 2;
                        byte* pr = p1, pg = p1 + 1, pb = p1 + 2;
                        int dy = dstWidth;
                        for (int col = 0; col < dstWidth; ++col)
                        {
                            // Growing: dy is how far the current source pixel still reaches, in
                            // output units of srcWidth. While a whole output pixel fits inside it,
                            // the source value is copied, so the last pixel of a row never blends
                            // with the byte after the row.
                            if (dy >= srcWidth)
                            {
                                *tr = *pr;
                                *tg = *pg;
                                *tb = *pb;

                                dy -= srcWidth;
                            }
                            else
                            {
                                // dx is how much of this output pixel falls into the next source
                                // pixel, so the blend weights are dy and dx. Example with srcWidth
                                // 2 and dstWidth 3: pixel 0 copies s0 (dy goes from 3 to 1), pixel
                                // 1 gives (s0+s1)/2 and moves on to s1 with dy 2, and pixel 2
                                // copies s1.
                                int dx = srcWidth - dy;
                                *tr = (byte)((*pr * (srcWidth - dx) + *(pr + 3) * dx) / srcWidth);
                                *tg = (byte)((*pg * (srcWidth - dx) + *(pg + 3) * dx) / srcWidth);
                                *tb = (byte)((*pb * (srcWidth - dx) + *(pb + 3) * dx) / srcWidth);

                                pr += 3; pg += 3; pb += 3;
                                // The new source pixel has already given dx units to this output,
                                // so only dstWidth - dx of it is left.
                                dy = dstWidth - dx;
                            }
                            tr += 3; tg += 3; tb += 3;
                        }
                        p1 += srcStride;
                        t += dstWidth * 3;
                    }
                }//Linear;
                //Vertical-----------------------------------------------
                if (dstHeight < srcHeight)
                {//Average

                    // Adding linelen to a temp pointer moves it one row down in the same column.
                    int linelen = dstWidth * 3;
                    byte* tc = buf;		  // temp
                    byte* p = dst;		  // dst
                    for (int col = 0; col < dstWidth; ++col)
                    {
                        byte* tr = p;
                        byte* tg = p + 1;
                        byte* tb = p + 2;

                        byte* pr = tc, pg = tc + 1, pb = tc + 2;

                        // Uses the same unit counting as the horizontal average, with the heights
                        // in place of the widths.
                        int sy = srcHeight;
                        int dy = dstHeight;
                        int r = 0, g = 0, b = 0, row = 0;
                        while (row < dstHeight)
                        {
                            int step = (dy < sy) ? dy : sy;

                            b += *pr * step;
                            g += *pg * step;
                            r += *pb * step;
                            dy -= step;
                            if (dy == 0)
                            {
                                pr += linelen;
                                pg += linelen;
                                pb += linelen;

                                dy = dstHeight;
                            }
                            sy -= step;
                            if (sy == 0)
                            {
                                *tr = (byte)(b / srcHeight);
                                *tg = (byte)(g / srcHeight);
                                *tb = (byte)(r / srcHeight);

                                // dst is stepped by dstStride, because its rows may be padded.
                                tr += dstStride;
                                tg += dstStride;
                                tb += dstStride;
                                row++;
                                sy = srcHeight;
                                r = 0;
                                g = 0;
                                b = 0;
                            }
                        }
                        // Moves to the next column, three bytes to the right in both temp and dst.
                        tc += 3;
                        p += 3;
                    }
                }
                else
                {//Linear
                    int linelen = dstWidth * 3;
                    byte* tc = buf;		  // temp
                    byte* p = dst;		  // dst
                    for (int col = 0; col < dstWidth; ++col)
                    {
                        byte* tr = p;
                        byte* tg = p + 1;
                        byte* tb = p + 2;
                        byte* pr = tc, pg = tc + 1, pb = tc + 2;
                        int dy = dstHeight;
                        for (int row = 0; row < dstHeight; ++row)
                        {
                            // Follows the same copy-or-blend rule as the horizontal linear pass,
                            // but blends with the temp pixel one row below.
                            if (dy >= srcHeight)
                            {
                                *tr = *pr;
                                *tg = *pg;
                                *tb = *pb;
                                dy -= srcHeight;
                            }
                            else
                            {
                                int dx = srcHeight - dy;

                                *tr = (byte)((*pr * (srcHeight - dx) + *(pr + linelen) * dx) / srcHeight);
                                *tg = (byte)((*pg * (srcHeight - dx) + *(pg + linelen) * dx) / srcHeight);
                                *tb = (byte)((*pb * (srcHeight - dx) + *(pb + linelen) * dx) / srcHeight);

                                pr += linelen;
                                pg += linelen;
                                pb += linelen;
                                dy = dstHeight - dx;
                            }
                            tr += dstStride;
                            tg += dstStride;
                            tb += dstStride;
                        }
                        tc += 3;
                        p += 3;
                    }
                }// end-else
            }
        }

        /// <summary>
        /// Converts both IntPtr arguments to raw pointers for the core; the memory behind them must
        /// stay valid for the whole call.
        /// </summary>
        public static unsafe void resizeImage(IntPtr srcPtr, int srcWidth, int srcHeight, int srcStride,
           IntPtr dstPtr, int dstWidth, int dstHeight, int dstStride)
        {
            byte* src = (byte*)srcPtr.ToPointer();
            byte* dst = (byte*)dstPtr.ToPointer();
            resizeImage(src, srcWidth, srcHeight, srcStride, dst, dstWidth, dstHeight, dstStride);
        }

        public static unsafe void resizeImage(IntPtr srcPtr, int srcWidth, int srcHeight, int srcStride,
            byte[] dstByte, int dstWidth, int dstHeight, int dstStride)
        {
            byte* src = (byte*)srcPtr.ToPointer();
            // The fixed block pins dstByte for the full resize, so the garbage collector cannot
            // move it while the core writes through the pointer.
            fixed (byte* dst = dstByte)
            {
                resizeImage(src, srcWidth, srcHeight, srcStride, dst, dstWidth, dstHeight, dstStride);
            }
        }

        public static unsafe void resizeImage(byte[] srcByte, int srcWidth, int srcHeight, int srcStride,
            IntPtr dstPtr, int dstWidth, int dstHeight, int dstStride)
        {
            fixed (byte* src = srcByte)
            {
                byte* dst = (byte*)dstPtr.ToPointer();
                resizeImage(src, srcWidth, srcHeight, srcStride, dst, dstWidth, dstHeight, dstStride);
            }
        }

        public static unsafe void resizeImage(byte[] srcByte, int srcWidth, int srcHeight, int srcStride,
            byte[] dstByte, int dstWidth, int dstHeight, int dstStride)
        {
            fixed (byte* src = srcByte)
            fixed (byte* dst = dstByte)
            {
                resizeImage(src, srcWidth, srcHeight, srcStride, dst, dstWidth, dstHeight, dstStride);
            }
        }

        public static void resizeImage(byte[] srcByte, int srcWidth, int srcHeight, int srcStride,
            Bitmap dstBmp)
        {
            // The lock uses Format24bppRgb, which gives the three-byte pixels the core expects.
            // The bitmap's own Width, Height and Stride become the target size, so dstBmp must
            // already be created at the wanted size.
            BitmapData dstBd = dstBmp.LockBits(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            resizeImage(srcByte, srcWidth, srcHeight, srcStride, dstBd.Scan0, dstBd.Width, dstBd.Height, dstBd.Stride);
            dstBmp.UnlockBits(dstBd);
         }

        public static void resizeImage(Bitmap srcBmp,
            IntPtr dstPtr, int dstWidth, int dstHeight, int dstStride)
        {
            // The whole of srcBmp is read, at its own width and height, as the source.
            BitmapData srcBd = srcBmp.LockBits(new Rectangle(0, 0, srcBmp.Width, srcBmp.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            resizeImage(srcBd.Scan0, srcBd.Width, srcBd.Height, srcBd.Stride,
                dstPtr, dstWidth, dstHeight, dstStride);
            srcBmp.UnlockBits(srcBd);
        }

        public static void resizeImage(IntPtr srcPtr, int srcWidth, int srcHeight, int srcStride,
            Bitmap dstBmp)
        {
            BitmapData dstBd = dstBmp.LockBits(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            resizeImage(srcPtr, srcWidth, srcHeight, srcStride, dstBd.Scan0, dstBd.Width, dstBd.Height, dstBd.Stride);
            dstBmp.UnlockBits(dstBd);
        }

        // 图像上下颠倒程序
        public static unsafe void flipud(byte* data, int width, int height)
        {
            // width is a row length in bytes, not pixels. p1 starts at the first row and p2 at the
            // last.
            byte* p1 = data;
            byte* p2 = data + (height - 1) * width;

            // Rows i and k are swapped until the two meet. With an odd height the middle row stays
            // in place, and a height of 0 or 1 does nothing.
            for (int i = 0, k = height - 1; i < k; ++i, --k)
            {
                byte* p3 = p1;
                byte* p4 = p2;

                for (int j = width - 1; j >= 0; --j)
                {
                    byte temp = *p3;
                    *p3++ = *p4;
                    *p4++ = temp;
                }
                p1 += width;
                p2 -= width;
            }
        }

        public static unsafe void flipud(byte[] data, int width, int height)
        {
            fixed (byte* p = data)
            {
                flipud(p, width, height);
            }
        }

        public static unsafe void flipud(Bitmap bmp)
        {
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* p = (byte*)bmpData.Scan0.ToPointer();
            // Stride is passed as the row length, so each swap moves a whole row including its
            // padding.
            flipud(p, bmpData.Stride, bmpData.Height);
            bmp.UnlockBits(bmpData);
        }

        /// <summary>
        /// Fits a w by h size into an N by N square while keeping its shape. The longer side
        /// becomes N and the other side is scaled with truncating integer division. Example: w 800,
        /// h 600, N 200 gives 200 by 150. A square input takes the else branch and gives N by N.
        /// </summary>
        public static void CalcSmallSize(int w, int h, int N, out int width, out int height)
        {
            if (w > h)
            {
                height = h * N / w;
                width = N;
            }
            else
            {
                width = w * N / h;
                height = N;
            }
        }

    }
}
