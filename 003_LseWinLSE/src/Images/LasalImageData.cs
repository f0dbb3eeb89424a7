/*
 * Decodes a run-length encoded 16-bit image from an LseFile into a 32-bit BGRA byte array, and
 * turns that array into WPF image sources. Create calls Read, which fills Data, Width and Height.
 * The GetImageSource overloads then build bitmaps from Data, either as decoded or recolored with
 * two colors. Both bitmaps are cached in fields, the recolored one together with the arguments
 * that produced it, so repeated calls with unchanged arguments return the same object.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Images {
    public class LasalImageData : ILasalImageData {

        /// <summary>
        /// Decoded bitmap, built on the first call to the plain GetImageSource and reused
        /// afterwards.
        /// </summary>
        private BitmapSource bmpsrc;
        /// <summary>
        /// Last recolored bitmap; it matches only the arguments held in old_colorcourse, old_color
        /// and old_colorhatch.
        /// </summary>
        private ImageSource doneimg;
        private byte old_colorcourse = 0;
        private System.Windows.Media.Color old_colorhatch;
        private System.Windows.Media.Color old_color;
        /// <summary>
        /// Pixels in Bgra32 order, four bytes per pixel, rows top to bottom; null until a Read gets
        /// past the flags.
        /// </summary>
        public byte[] Data { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public LasalImageData() {
            Data = null;
            Width = 0;
            Height = 0;
            bmpsrc = null;
            doneimg = null;
        }

        /// <summary>
        /// The header is a 32-bit run count followed by 16-bit width, height, transparency key and
        /// flags; each run is then a count byte and one 16-bit pixel repeated count times. Data,
        /// Width and Height change only if the flags read succeeds, and the result is the file
        /// state afterwards, so a failed read makes Create return null.
        /// </summary>
        private bool Read(LseFile file) {
            if(file.GetState()) {
                uint size;
                ushort width, height;
                ushort key,flags;

                file.Read32(out size);
                file.Read16(out width);
                file.Read16(out height);
                file.Read16(out key);
                if (file.Read16(out flags)) {
                    byte[] buffer = new byte[width * height * 4];

                    int x = 0;
                    int y = 0;
                    int xinc = 1;
                    byte r = 0;
                    byte g = 0;
                    byte b = 0;
                    byte a = 0;
                    // Flag bit 1 means rows are stored bottom-up, so decoding starts at the last
                    // row and steps y downward.
                    if ((flags & 1) == 1){
                        xinc = -1;
                        y = height - 1;
                    }
                    // size counts runs, not bytes; a run whose pixel read fails is skipped but
                    // still counted.
                    while(size > 0) {
                        byte count;
                        file.Read08(out count);
                        ushort pixel;
                        if (file.Read16(out pixel)) {
                            // Expands the 5-6-5 bit fields to 0..255; for example, a red field of
                            // 16 gives 16*255/31 = 131.
                            r = (byte)(((pixel >> 11) & 31) * 255 / 31);
                            g = (byte)(((pixel >> 5) & 63) * 255 / 63);
                            b = (byte)(((pixel >> 0) & 31) * 255 / 31);
                            // Flag bit 4 makes every pixel opaque; otherwise pixels equal to the
                            // key become fully transparent.
                            if ((flags & 4) == 4){
                                a = 255;
                            }
                            else{
                                a = (byte)((pixel == key) ? 0 : 255);
                            }

                            for (; count > 0; count--) {
                                // Pixels past the last row are dropped rather than written, so
                                // excess runs stay inside the buffer; pixels never written stay
                                // all zero, which is transparent black.
                                if ((y >= 0) && (y < height) && (x < width)) {
                                    uint h = (uint)(((y * width) + x) * 4);
                                    buffer[h+0] = b;
                                    buffer[h+1] = g;
                                    buffer[h+2] = r;
                                    buffer[h+3] = a;
                                }
                                x++;
                                // Runs wrap across rows: with width 3, a run of 5 fills row 0 and
                                // the first two pixels of the next row.
                                if (x >= width) {
                                    x = 0;
                                    y += xinc;
                                }
                            }
                        }
                        size--;
                    }
                    Data = buffer;
                    Width = width;
                    Height = height;
                }
            }
            return file.GetState();
        }

        public static LasalImageData Create(LseFile file) {
            LasalImageData ld = new LasalImageData();
            if (ld.Read(file)) {
                return ld;
            }
            return null;
        }

        /// <summary>
        /// Returns null when nothing was decoded.
        /// </summary>
        public ImageSource GetImageSource() {
            if ((Data != null) && (Height > 0) && (Width > 0)) {
                if (bmpsrc == null) {
                    bmpsrc = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, Data, (int)Width * 4);
                }
                return bmpsrc;
            }
            return null;
        }

        /// <summary>
        /// colorcourse 0 gives the plain image. Otherwise only pixels whose bytes at offsets 0 and
        /// 2 are equal are recolored; other pixels, and every alpha byte, are copied unchanged. The
        /// result is cached until any of the three arguments changes.
        /// </summary>
        public ImageSource GetImageSource(System.Windows.Media.Color color, System.Windows.Media.Color colorhatch, byte colorcourse) {
            if ((Data != null) && (Height > 0) && (Width > 0)) {
                if (colorcourse == 0) {
                    return GetImageSource();
                }
                if ((doneimg != null) && (colorcourse == old_colorcourse) && 
                    color.Equals(old_color) && (colorhatch.Equals(old_colorhatch))) {
                    return doneimg;
                }
                byte[] newdata = new byte[Data.Length];
                uint cnt = (uint)Data.Length;
                uint ir = color.R;
                uint ig = color.G;
                uint ib = color.B;

                
                uint nig = colorhatch.G;
                uint nib = colorhatch.B;
                uint nir = colorhatch.R;
                uint niA = colorhatch.A;
                                
                uint nimg = 255 - nig;
                uint nimb = 255 - nib;
                uint nimr = 255 - nir;
                // Bit 2 selects two-sided tinting; without it, gray levels are simply multiplied
                // by color.
                if ((colorcourse & 2) == 2) {
                    uint imir = 255 - ir;
                    uint imig = 255 - ig;
                    uint imib = 255 - ib;
                    for (uint i = 0; i < cnt; i += 4) {
                        // r holds offset 0, which is blue in Bgra32, and b holds offset 2, which
                        // is red. Each is paired with the matching channel of color (ib and ir),
                        // so the channels line up despite the names.
                        uint r = Data[i + 0];
                        uint g = Data[i + 1];
                        uint b = Data[i + 2];
                        byte a = Data[i + 3];
                        if (r == b) {

                            // Pixels with equal outer bytes and a zero middle byte take
                            // colorhatch. They turn white if its alpha is 0; otherwise the outer
                            // byte acts as a level that is mapped to the hatch color.
                            if (g == 0) {
                                if (niA == 0){

                                    b = 255;
                                    g = 255;
                                    r = 255;
                                }
                                else{
                                    g = r;
                                    // Levels above 127 blend from the hatch color toward 255, and
                                    // lower levels scale from 0 up to it. With a hatch channel of
                                    // 100, level 0 gives 0, 127 gives 100, and 255 gives
                                    // (155*128+64)/128+100 = 255.
                                    if (r > 127) {
                                        r = (byte)((((nimb) * (r - 127)) + 64) / 128 + nib);

                                        g = (byte)((((nimg) * (g - 127)) + 64) / 128 + nig);
                                        b = (byte)((((nimr) * (b - 127)) + 64) / 128 + nir);
                                    } else {
                                        r = (((nib) * r + 64) / 127);

                                        g = (((nig) * g + 64) / 127);
                                        b = (((nir) * b + 64) / 127);
                                    }

                                }
                            } else {
                                // The remaining gray pixels get the same split against color. With
                                // a color channel of 100, level 127 gives (127*100+63)/127 = 100,
                                // 128 gives 100, and 255 gives (155*127+64)/127+100 = 255, so the
                                // midpoint maps to the color and white stays white.
                                if (r > 127) {
                                    r = (byte)((((imib) * (r - 128)) + 64) / 127 + ib);
                                    b = (byte)((((imir) * (b - 128)) + 64) / 127 + ir);
                                } else {
                                    r = (byte)(((r * ib) + 63) / 127);
                                    b = (byte)(((b * ir) + 63) / 127);
                                }
                                if (g > 127) {
                                    g = (byte)((((imig) * (g - 128)) + 64) / 127 + ig);
                                } else {
                                    g = (byte)(((g * ig) + 63) / 127);
                                }
                            }
                        }
                        newdata[i + 0] = (byte)r;
                        newdata[i + 1] = (byte)g;
                        newdata[i + 2] = (byte)b;
                        newdata[i + 3] = a;
                    }
                } else {
                    for (uint i = 0; i < cnt; i += 4) {
                        uint r = Data[i + 0];
                        uint g = Data[i + 1];
                        uint b = Data[i + 2];
                        byte a = Data[i + 3];
                        if ((r == b)) {
                            if (g == 0) {
                                if (niA == 0){

                                    b = 255;
                                    g = 255;
                                    r = 255;
                                }
                                else{
                                g = r;
                                if (r > 127) {
                                        r = (byte)((((nimb) * (r - 127)) + 64) / 128 + nib);

                                        g = (byte)((((nimg) * (g - 127)) + 64) / 128 + nig);
                                        b = (byte)((((nimr) * (b - 127)) + 64) / 128 + nir);
                                } else {
                                        r = (((nib) * r + 64) / 127);

                                        g = (((nig) * g + 64) / 127);
                                        b = (((nir) * b + 64) / 127);
                                
                                }
                                }
                            } else {
                                // Plain multiply: level 200 with a color channel of 100 gives
                                // 200*100/255 = 78, so white becomes the color and black stays
                                // black.
                                r = (byte)((r * ib) / 255);
                                g = (byte)((g * ig) / 255);
                                b = (byte)((b * ir) / 255);
                            }
                        }
                        newdata[i + 0] = (byte)r;
                        newdata[i + 1] = (byte)g;
                        newdata[i + 2] = (byte)b;
                        newdata[i + 3] = a;

                    }
                }
                // The arguments are stored only after the bitmap is built, so the cache check
                // above matches this image.
                doneimg = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, newdata, (int)Width * 4);
                old_colorhatch = colorhatch;
                old_colorcourse = colorcourse;
                old_color = color;
                return doneimg;
            }
            return null;
        }

    }
}
