/*
 * Loads .wil and .wzl image libraries through a static cache keyed by library name. It exports
 * their frames into a folder as pictures, plus Placements\<name>.txt files that hold two offset
 * values each. exportWil writes plain BMPs for every index in one pass. exportOneImage handles a
 * single index: it writes a BMP into tempImage, reads it back, makes pure black transparent,
 * optionally derives alpha from lightness, and saves a PNG; deleteTemp removes that tempImage
 * folder. The other helpers rewrite alpha in 32bpp ARGB pixel copies or measure the box of visible
 * pixels, and GeneralConvert and GeneralConvert2 dispose the bitmap they receive while
 * MagicConvert does not.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using WpfApp1.tools;

namespace WpfApp1
{
    /// <summary>
    /// Static helpers only; the libraries dictionary is the one piece of state, shared by every
    /// caller.
    /// </summary>
    class ImageLibraries
    {
        /// <summary>
        /// Maps a caller-chosen name to a loaded library. Only libraries whose isLoaded() is true
        /// are added, so a failed load is tried again on the next get, and entries stay until
        /// remove drops them.
        /// </summary>
        private static Dictionary<String, ImageLibrary> libraries = new Dictionary<string, ImageLibrary>();

        /// <summary>
        /// The cache is checked by libName first, so once a name is cached any libPath passed later
        /// is ignored. An existing file is opened according to its own extension, compared
        /// case-insensitively, and an existing file with any other extension gives null. When the
        /// file is missing, the path is retried as .wil and then .wzl, e.g. "maps\\a.lib" becomes
        /// "maps\\a.wil" and then "maps\\a.wzl". Null is returned when nothing loads.
        /// </summary>
        public static ImageLibrary get(string libName, String libPath)
        {
            if (libraries.ContainsKey(libName)) return libraries[libName];
            if (File.Exists(libPath))
            {
                String str = Path.GetExtension(libPath);
                if (str.ToLower() == ".wil")
                {
                    Wil library = new Wil(libPath);
                    if (library.isLoaded())
                    {
                        libraries.Add(libName, library);//缓存
                        return library;
                    }
                }
                else if(str.ToLower() == ".wzl")
                {
                    Wzl library = new Wzl(libPath);
                    if (library.isLoaded())
                    {
                        libraries.Add(libName, library);//缓存
                        return library;
                    }
                }
            }
            else
            {
                //试试读取Wil
                Wil wil = new  Wil(Path.ChangeExtension(libPath, "wil"));
                if (wil.isLoaded())
                {
                    libraries.Add(libName, wil);//缓存
                    return wil;
                }

                Wzl wzl = new Wzl(Path.ChangeExtension(libPath, "wzl"));
                if (wzl.isLoaded())
                {
                    libraries.Add(libName, wzl);//缓存
                    return wzl;
                }
            }
            return null;
        }
        /// <summary>
        /// Only the cache entry is dropped; the library object is not disposed here, and an unknown
        /// name is ignored.
        /// </summary>
        public static void remove(String libName)
        {
            if (libraries.ContainsKey(libName)) libraries.Remove(libName);
        }

        /// <summary>
        /// Writes every frame of il as dir\ilName\&lt;formatted index&gt;.bmp, with its offsets
        /// under Placements, creating both folders if needed; a null il writes nothing. A frame
        /// with no texture becomes a 1x1 32bpp bitmap with offsets 0 and 0, so every index from 0
        /// to getImageCount()-1 gets a file pair.
        /// </summary>
        public static void exportWil (String dir, String ilName, ImageLibrary il)
        {
            if (il == null) return;
            String iDir = dir + "\\" + ilName;
            if (!Directory.Exists(iDir)) Directory.CreateDirectory(iDir);
            String pathName = iDir + "\\Placements";
            if (!Directory.Exists(pathName)) Directory.CreateDirectory(pathName);
            for (int i = 0; i < il.getImageCount(); i++)
            {
                Texture tex = il.getTex(i);
                String imgName = Util.formatImageName(i);
                if (tex == null)
                {
                    Bitmap bitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    String bPath = iDir + "\\" + imgName + ".bmp";
                    bitmap.Save(bPath);
                    bitmap.Dispose();
                    //(List)pos
                    StreamWriter sw = File.CreateText(pathName + "\\" + imgName + ".txt");
                    sw.WriteLine(0);
                    sw.WriteLine(0);
                    sw.Close();
                }
                else
                {
                    ImageInfo info = il.getImageInfo(i);
                    int w = info.getWidth();
                    int h = info.getHeight();
                    byte[] pixels = tex.getRGBs();
                    Bitmap bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb); //创建位图
                    Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
                    IntPtr intPtr = bitmapData.Scan0;
                    // The 24-bit rows of getRGBs are padded to the bitmap stride, as in
                    // exportOneImage.
                    int copyLength = Math.Min(pixels.Length, Math.Abs(bitmapData.Stride) * bitmapData.Height);
                    // copyLength caps the copy at the locked buffer. For w = 3 and h = 2, the
                    // 9-byte rows are padded to a stride of 12, so at most 24 bytes are copied
                    // even when pixels is longer, and a shorter array fills only the leading
                    // bytes.
                    System.Runtime.InteropServices.Marshal.Copy(pixels, 0, intPtr, copyLength);//拷贝像素数据到位图数据内存区域
                    bitmap.UnlockBits(bitmapData);//解锁位图
                    String bPath = iDir + "\\" + imgName + ".bmp";
                    bitmap.Save(bPath);
                    bitmap.Dispose();
                    //(List)pos
                    StreamWriter sw = File.CreateText(pathName + "\\" + imgName + ".txt");
                    // The offset file is X on the first line and Y on the second.
                    sw.WriteLine(info.getOffsetX());
                    sw.WriteLine(info.getOffsetY());
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Copies inPath into a new in-memory bitmap and saves it as outPath\name.png. Save(string)
        /// picks its encoder from the bitmap, not from the file name, and for a bitmap built in
        /// memory GDI+ falls back to PNG. The copy also frees the picture from fs, which
        /// Image.FromStream needs to keep open for as long as its image is used.
        /// </summary>
        public static void BmpToPng(string inPath, string outPath, string name)
        {

            string oPath = outPath + "\\" + name + ".png";

            using (FileStream fs = File.Open(inPath, FileMode.Open))
            {
                var image = System.Drawing.Image.FromStream(fs);
                Bitmap bitmap = new Bitmap(image);
                if (bitmap != null)
                {
                    bitmap.Save(oPath);
                    bitmap.Dispose();
                }
                else
                {
                    File.Copy(inPath, oPath, true);
                }
                image.Dispose();
                image = null;
                fs.Close();

            }
        }


        /// <summary>
        /// Rewrites pngPath in place, with every exactly black pixel made transparent. new
        /// Bitmap(pngPath) holds the file open, but GeneralConvert disposes that bitmap before
        /// returning, which releases the file so the result can be saved over it. The last Dispose
        /// then frees the converted copy.
        /// </summary>
        public static void SetBlackImage(string pngPath)
        {
            Bitmap mybm = new Bitmap(pngPath);
            mybm = GeneralConvert(mybm, Color.Black);
            if (mybm != null)
            {
                mybm.Save(pngPath);
            }
            mybm.Dispose();
        }

        /// <summary>
        /// Uses the same exact-black keying as SetBlackImage, but reads inPath and writes a
        /// separate output whose extension is forced to .png.
        /// </summary>
        public static void WipeBlackImage(string inPath, string outPath)
        {
            string ext = Path.GetExtension(outPath);
            // The comparison is case-sensitive, so ".PNG" is also rewritten to ".png". Only the
            // file's own extension changes, and a name without one gains ".png".
            if (ext != ".png")
            {
                outPath = Path.ChangeExtension(outPath, ".png");
            }
            using (FileStream fs = File.Open(inPath, FileMode.Open))
            {
                var image = System.Drawing.Image.FromStream(fs);
                Bitmap bitmap = new Bitmap(image);
                // GeneralConvert disposes the copy made from image, so from here bitmap refers
                // only to the converted result.
                bitmap = GeneralConvert(bitmap, Color.Black);
                if (bitmap != null)
                {
                    bitmap.Save(outPath);
                    bitmap.Dispose();
                }
                else
                {
                    File.Copy(inPath, outPath, true);
                }
                image.Dispose();
                image = null;
                fs.Close();
            }
        }

        /// <summary>
        /// Threshold version of WipeBlackImage: a pixel becomes transparent when each of R, G and B
        /// is at most blackExtent. With 10, (8, 3, 10) is cleared and (11, 0, 0) is kept; 0 matches
        /// pure black only, a negative value clears nothing, and 255 or more clears every pixel.
        /// newImagePath is used as given, with no extension change.
        /// </summary>
        public static void WipeBlackImage2(string imageName, string newImagePath, int blackExtent)
        {
            using (FileStream fs = File.Open(imageName, FileMode.Open))
            {
                var image = System.Drawing.Image.FromStream(fs);
                Bitmap bitmap = new Bitmap(image);
                bitmap = GeneralConvert2(bitmap,blackExtent);
                if (bitmap != null)
                {
                    bitmap.Save(newImagePath);
                    bitmap.Dispose();
                }
                else
                {
                    File.Copy(imageName, newImagePath, true);
                }
                image.Dispose();
                image = null;
                fs.Close();
            }
        }

        

        /// <summary>
        /// Recursively deletes dir\ilName\tempImage, the folder where exportOneImage leaves its
        /// intermediate BMPs, so this is the cleanup after a run of those calls; a later
        /// exportOneImage simply creates the folder again. A missing folder is skipped, and a
        /// deletion error is shown in a message box instead of being thrown.
        /// </summary>
        public static void deleteTemp(String dir, String ilName)
        {
            String iDir = dir + "\\" + ilName;
            String tempDir = iDir + "\\tempImage";
            try
            {
                if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true);
            }
            catch(Exception e)
            {
                MessageBox.Show("e==="+e.Message);
            }
        }

        /// <summary>
        /// Exports frame i of il as dir\ilName\&lt;formatted index&gt;.png with its offsets under
        /// Placements, creating the output, Placements and tempImage folders as needed. A null il,
        /// or an index outside 0..getImageCount()-1, writes nothing. Each nullable flag acts only
        /// when it is exactly true: isDelEmpty skips frames without a texture, and isImageMis adds
        /// MagicConvert's lightness-based alpha.
        /// </summary>
        public static void exportOneImage(String dir, String ilName, ImageLibrary il, int i, bool? isImageMis, bool? isDelEmpty)
        {
            if (il == null) return;
            if (i < 0 || i >= il.getImageCount()) return;
            String dirPath = dir + "\\" + ilName;
            if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
            String pathName = dirPath + "\\Placements";
            if (!Directory.Exists(pathName)) Directory.CreateDirectory(pathName);
            String tempDir = dirPath + "\\tempImage";
            if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);
                Texture tex = il.getTex(i);
                String imgName = Util.formatImageName(i);
                if (tex == null)
                {
                    // With isDelEmpty true, this index gets neither a PNG nor an offset file, so
                    // the exported names can have gaps.
                    if (isDelEmpty == true) return;
                    Bitmap bitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    String tmpPath = tempDir + "\\" + imgName + ".bmp";
                    bitmap.Save(tmpPath);
                    bitmap.Dispose();

                    // The BMP just saved is read back and copied so that bitmapNew no longer
                    // depends on fs. image and its clone are freed at once, and GeneralConvert
                    // then disposes bitmapNew itself and hands back the keyed copy.
                    using (FileStream fs = File.Open(tmpPath, FileMode.Open))
                    {
                        var image = System.Drawing.Image.FromStream(fs);
                        var imageClone = image.Clone() as Image;
                        Bitmap bitmapNew = new Bitmap(imageClone);
                        imageClone.Dispose();
                        image.Dispose();

                        bitmapNew = GeneralConvert(bitmapNew, Color.Black);
                        bitmapNew.Save(dirPath + "\\" + imgName + ".png");
                        bitmapNew.Dispose();
                    }

                    //(List)pos
                    StreamWriter sw = File.CreateText(pathName + "\\" + imgName + ".txt");
                    sw.WriteLine(0);
                    sw.WriteLine(0);
                    sw.Close();
                }
                else
                {
                    ImageInfo info = il.getImageInfo(i);
                    int w = info.getWidth();
                    int h = info.getHeight();
                    byte[] pixels = tex.getRGBs();
                // A texture array shorter than 20 bytes that holds only zeros is treated as empty
                // and produces no files at all, whatever isDelEmpty says. For example, a 2x2 frame
                // of 16 zero bytes is dropped, while 20 or more zero bytes still go on to be
                // exported.
                if (pixels.Length < 20)
                {
                    bool isAnyNoZero = pixels.Any(x => x != 0);
                    if (!isAnyNoZero)
                    {
                        return;
                    }
                }
                Bitmap bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
                    IntPtr intPtr = bitmapData.Scan0;
                    // This is the same cap as in exportWil: at most Stride * Height bytes reach
                    // the locked buffer.
                    int copyLength = Math.Min(pixels.Length, Math.Abs(bitmapData.Stride) * bitmapData.Height);
                    System.Runtime.InteropServices.Marshal.Copy(pixels, 0, intPtr, copyLength);//拷贝像素数据到位图数据内存区域
                    bitmap.UnlockBits(bitmapData);//解锁位图
                    String bPath = tempDir + "\\" + imgName + ".bmp";
                    bitmap.Save(bPath);
                    bitmap.Dispose();

                    // This repeats the read-back and black keying of the placeholder branch for
                    // the real frame.
                    using (FileStream fs = File.Open(bPath, FileMode.Open))
                    {
                        var image = System.Drawing.Image.FromStream(fs);
                        var imageClone = image.Clone() as Image;
                        Bitmap bitmapNew = new Bitmap(imageClone);
                        imageClone.Dispose();
                        image.Dispose();

                        bitmapNew = GeneralConvert(bitmapNew, Color.Black);
                    // MagicConvert overwrites every alpha value, so it replaces the black keying
                    // done above. Pure black still ends at alpha 0 because its lightness is 0.
                    // MagicConvert leaves its input alive, which is why bitmapNew is disposed
                    // separately.
                    if (isImageMis == true)
                    {
                        var bitmapNew2 = MagicConvert(bitmapNew, 2);
                        bitmapNew2.Save(dirPath + "\\" + imgName + ".png");
                        bitmapNew2.Dispose();
                        bitmapNew.Dispose();
                    }
                    else
                    {
                        bitmapNew.Save(dirPath + "\\" + imgName + ".png");
                        bitmapNew.Dispose();
                    }
                    }

                    //(List)pos
                    StreamWriter sw = File.CreateText(pathName + "\\" + imgName + ".txt");
                    // X then Y, in the same layout as exportWil's offset files.
                    sw.WriteLine(info.getOffsetX());
                    sw.WriteLine(info.getOffsetY());
                    sw.Close();
            }
        }

        /// <summary>
        /// Returns a new 32bpp ARGB bitmap in which each pixel whose R, G and B exactly equal
        /// keycolor gets alpha 0 and keeps its colour bytes. Other pixels keep their alpha, and
        /// keycolor's own alpha is ignored. The input is disposed, so callers must go on with the
        /// returned bitmap only.
        /// </summary>
        public unsafe static Bitmap GeneralConvert(Bitmap mybm, Color keycolor)
        {
            System.Drawing.Imaging.BitmapData data = mybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );
            // Locking as Format32bppArgb gives rows of exactly Width * 4 bytes, so this array
            // holds the whole image, stored as B, G, R, A for each pixel.
            byte[] bytes = new byte[mybm.Width * mybm.Height * 4];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            fixed (byte* p = &(bytes[0]))
            {
                for (int i = 0; i < bytes.Length; i += 4)
                {
                    byte B = p[i];
                    byte G = p[i + 1];
                    byte R = p[i + 2];
                    byte A = p[i + 3];
                    bool clear = keycolor.R == R && keycolor.G == G && keycolor.B == B;
                    p[i + 3] = clear ? (byte)0 : p[i + 3];
                }
            }
            // The edits were made in the managed array, not at data.Scan0, so unlocking leaves
            // mybm's pixels as they were; the edited bytes go into a fresh bitmap instead.
            mybm.UnlockBits(data);

            // new Bitmap(width, height) defaults to 32bpp ARGB, which matches the locked layout,
            // so the bytes copy straight across.
            Bitmap newmybm = new Bitmap(mybm.Width, mybm.Height);
            data = newmybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            mybm.Dispose();
            newmybm.UnlockBits(data);
            return newmybm;
        }

        /// <summary>
        /// Works like GeneralConvert but keys by the blackExtent threshold described at
        /// WipeBlackImage2 instead of by one colour; it also disposes its input.
        /// </summary>
        public unsafe static Bitmap GeneralConvert2(Bitmap mybm, int blackExtent)
        {
            System.Drawing.Imaging.BitmapData data = mybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );
            byte[] bytes = new byte[mybm.Width * mybm.Height * 4];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            fixed (byte* p = &(bytes[0]))
            {
                for (int i = 0; i < bytes.Length; i += 4)
                {
                    byte B = p[i];
                    byte G = p[i + 1];
                    byte R = p[i + 2];
                    byte A = p[i + 3];
                    bool clear = false;
                    if (R <= blackExtent && G <= blackExtent && B <= blackExtent)
                    {
                        clear = true;
                    }
                    p[i + 3] = clear ? (byte)0 : p[i + 3];
                }
            }
            mybm.UnlockBits(data);

            Bitmap newmybm = new Bitmap(mybm.Width, mybm.Height);
            data = newmybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            mybm.Dispose();
            newmybm.UnlockBits(data);
            return newmybm;
        }

        //透明度
        public unsafe static Bitmap MagicConvert(Bitmap mybm, double thresholdvalue = 2)
        {
            // Sets each pixel's alpha to its HSL lightness, (max + min) / 2 of R, G and B scaled
            // to 0..255 and truncated, times thresholdvalue, capped at 255. The old alpha is
            // discarded and the colours are kept. For example, pure red gives 127.5, truncated to
            // 127, and with the default 2 an alpha of 254, while white is capped at 255 and black
            // stays 0.
            System.Drawing.Imaging.BitmapData data = mybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );

            byte[] bytes = new byte[mybm.Width * mybm.Height * 4];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);//复制至创建的空间byte[] 
            fixed (byte* p = &(bytes[0]))
            {
                //fixed锁定指针，然后对其进行操作,指针从第一个字节开始进行操作 
                for (int i = 0; i < bytes.Length; i += 4)
                {
                    byte B = p[i];//蓝色 
                    byte G = p[i + 1];//绿色 
                    byte R = p[i + 2];//红色 
                    byte A = p[i + 3];//透明 

                    float fr = R / 255.0F;
                    float fg = G / 255.0F;
                    float fb = B / 255.0F;

                    float max = fr;
                    float min = fr;
                    if (fg > max) max = fg;
                    if (fb > max) max = fb;
                    if (fg < min) min = fg;
                    if (fb < min) min = fb;

                    int v = (int)((max + min) / 2 * 255);
                    double v2 = v * thresholdvalue;
                    p[i + 3] = (byte)(v2 > 255 ? 255 : v2);
                }
            }
            mybm.UnlockBits(data);

            Bitmap newmybm = new Bitmap(mybm.Width, mybm.Height);
            data = newmybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            newmybm.UnlockBits(data);
            return newmybm;
        }

        /// <summary>
        /// Finds the bounding box of the pixels with nonzero alpha. idx counts pixels in row order,
        /// so idx % Width is the column and idx / Width is the row, despite the names y and x:
        /// columns set l and r, rows set t and b. The size is the gap between the extreme indices,
        /// so a single visible pixel at column 5, row 3 yields Rect(5, 3, 0, 0), and pixels
        /// spanning columns 2..6 give a width of 4.
        /// </summary>
        public unsafe static Rect GetRectInfo(Bitmap mybm)
        {
            System.Drawing.Imaging.BitmapData data = mybm.LockBits(
                    new Rectangle(new System.Drawing.Point(0, 0), mybm.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite
                     , System.Drawing.Imaging.PixelFormat.Format32bppArgb
                    );

            // This is the same full 32bpp copy as in GeneralConvert; here it is only read, so
            // unlocking changes nothing.
            byte[] bytes = new byte[mybm.Width * mybm.Height * 4];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);//复制至创建的空间byte[] 

            // These stay at their start values unless some pixel has a nonzero alpha; with no such
            // pixel the result is an empty rect at 0,0.
            int l = int.MaxValue;
            int r = 0;
            int t = int.MaxValue;
            int b = 0;
            fixed (byte* p = &(bytes[0]))
            {
                //fixed锁定指针，然后对其进行操作,指针从第一个字节开始进行操作
                double idx = 0;
                for (int i = 0; i < bytes.Length; i += 4)
                {
                    byte B = p[i];//蓝色
                    byte G = p[i + 1];//绿色
                    byte R = p[i + 2];//红色
                    byte A = p[i + 3];//透明

                    if (A != 0)
                    {
                        int y = (int)(idx % mybm.Width);
                        int x = (int)(idx / mybm.Width);
                        if (y < l) l = y;
                        if (y > r) r = y;
                        if (x < t) t = x;
                        if (x > b) b = x;
                    }
                    idx++;
                }
            }
            mybm.UnlockBits(data);
            if (l == int.MaxValue) l = t = 0;

            return new Rect(l, t, r-l, b-t);
        }
    }
}
