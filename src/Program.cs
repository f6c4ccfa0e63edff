/*
 * Converts a PNG into a BMP whose pixels take their colour from a fixed-size WPF render and their
 * alpha from the source file. WPF decodes the PNG at W by H and draws it over black. The render is
 * re-encoded as PNG into memory and reloaded as a GDI+ bitmap. Each pixel's alpha is then replaced
 * from the source read through GDI+.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.IO;

namespace Png2AlphaBmp
{
    class Program
    {
        static void Main(string[] args)
        {
            MakeAlphaBMP("StartMenuButtonTemp.png", "StartMenuButtonTemp.bmp");
        }

        public static void MakeAlphaBMP(string Source, string Destination)
        {
            BitmapImage Bmp = new BitmapImage();
            // H = 162 and W = 54; the PNG is decoded and rendered at this
            // size.
            int H = 162;
            int W = 54;
            DrawingVisual Drw = new DrawingVisual();
            RenderTargetBitmap Rtb = new RenderTargetBitmap(W, H, 96.0, 96.0, PixelFormats.Pbgra32);
            MemoryStream Str = new MemoryStream();
            System.Drawing.Bitmap Bmp1 = null;     

            Bmp.BeginInit();
            Bmp.StreamSource = MemoryStream(Source);
            // OnLoad decodes the whole stream during EndInit, so the stream is not needed
            // afterwards.
            Bmp.CacheOption = BitmapCacheOption.OnLoad;
            Bmp.DecodePixelWidth = W;
            Bmp.DecodePixelHeight = H;
            Bmp.EndInit();

            using (var dc = Drw.RenderOpen())
            {
                Rect Rct = new Rect(0, 0, W, H);
                // The black fill makes every rendered pixel opaque, so colours come out blended
                // over black; alpha is restored below.
                dc.DrawRectangle(System.Windows.Media.Brushes.Black, null, Rct);
                dc.DrawImage(Bmp, Rct);
            }
            Rtb.Render(Drw);

            {
                PngBitmapEncoder PngEncoder = new PngBitmapEncoder();
                PngEncoder.Frames.Add(BitmapFrame.Create(Rtb));
                PngEncoder.Save(Str); Str.Position = 0;
                System.Drawing.Bitmap Bmp2 = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(Str);
                Bmp1 = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(Source);
                for (int X = Bmp2.Width - 1; X >= 0; X--)
                {
                    for (int Y = Bmp2.Height - 1; Y >= 0; Y--)
                    {
                        // Integer division picks the sampled source pixel: for a 108 by 324
                        // source, X = 0 gives column 1*108/108 = 1 and X = 53 gives 107*108/108 =
                        // 107.
                        System.Drawing.Color BitmapPixA;
                        System.Drawing.Color BitmapPixB;
                        BitmapPixA = Bmp2.GetPixel(X, Y);
                        // Alpha is read from the source file's pixel under the centre of X,Y once
                        // the source is scaled to W by H, as its colours were.
                        BitmapPixB = System.Drawing.Color.FromArgb(
                            Bmp1.GetPixel((2 * X + 1) * Bmp1.Width / (2 * W), (2 * Y + 1) * Bmp1.Height / (2 * H)).A, 
                            BitmapPixA.R, 
                            BitmapPixA.G, 
                            BitmapPixA.B);
                        Bmp2.SetPixel(X, Y, BitmapPixB);
                    }
                }
                Bmp1.Dispose();
                Bmp2.Save(Destination, System.Drawing.Imaging.ImageFormat.Bmp);
                // Str is disposed only after Bmp2, because a GDI+ image loaded from a stream needs
                // that stream open while it is used.
                Bmp2.Dispose(); Str.Dispose();
            }
        }

        /// <summary>
        /// Copies the whole file into memory and closes the file; returns null when the file does
        /// not exist.
        /// </summary>
        public static MemoryStream MemoryStream(string F)
        {
            if (!File.Exists(F)) { return null; };
            FileStream FS = new FileStream(F, FileMode.Open, FileAccess.Read);
            BinaryReader BR = new BinaryReader(FS);
            MemoryStream MS = new MemoryStream(BR.ReadBytes((int)FS.Length));
            BR.Close();
            FS.Close();
            return MS;
        }
    }
}
