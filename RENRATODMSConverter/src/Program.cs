/*
 * Renders one page of a PDF to a PNG file and returns a process exit code. Main reads the input
 * path, the output path and a 1-based page number from the arguments, then initialises the PDF
 * library, loads the document, parses the page and renders it into a bitmap. If initialisation or
 * loading fails, GetErrorImage builds a page-sized PNG showing the error in red, and that image is
 * written to the output path instead. The library is released in the finally block on every path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using foxit;
using foxit.common;
using foxit.common.fxcrt;
using foxit.pdf;

namespace RENRATO.DMS.Converter
{
    internal class Program
    {
        /// <summary>
        /// These values become the process exit code that Main returns.
        /// </summary>
        enum ExitCode
        {
            Success = 0,
            InvalidArgs = 1,
            Failure = 99
        }

        private static int Main(string[] args)
        {
            // The exit code starts as Failure and becomes Success only after the page image is
            // saved, so every early return or unexpected exception reports 99.
            int _OutputCode = (int)ExitCode.Failure;

            try
            {
                if (args.Length < 3)
                {
                    // With fewer than three arguments, this exception carries the argument count
                    // as its message, and the catch block maps it to InvalidArgs.
                    throw (new ArgumentNullException(args.Length.ToString()));
                }

                var _FileName = args[0];
                var _OutPutFile = args[1];
                // The page number is 1-based. Text that is not a number throws FormatException,
                // which leaves the exit code at Failure.
                int _PageNumber = int.Parse(args[2]);
                // The count stays 1 on the error-image paths, because the document's real count is
                // not known there.
                int _TotalPages = 1;

                string _Data = string.Empty;
                if (args.Length > 3)
                    _Data = args[3];

                string key = "YOUR_FOXIT_LICENSE_KEY";
                String sn = "YOUR_FOXIT_SERIAL_NUMBER";

                ErrorCode err = Library.Initialize(key, sn);
                if (err != ErrorCode.Success)
                {
                    Bitmap _ErrorImage = GetErrorImage($"PDF library initialize error: {err}");
                    _OutPutFile = _OutPutFile.Replace("[totalpages]", _TotalPages.ToString());
                    _ErrorImage.Save(_OutPutFile, ImageFormat.Png);
                    _ErrorImage.Dispose();
                    return _OutputCode;
                }

                using (PDFDoc doc = new PDFDoc(_FileName))
                {
                    err = doc.Load(null);
                    if (err != ErrorCode.Success)
                    {
                        Bitmap _ErrorImage = GetErrorImage($"PDF document loading error: {err}");
                        _OutPutFile = _OutPutFile.Replace("[totalpages]", _TotalPages.ToString());
                        _ErrorImage.Save(_OutPutFile, ImageFormat.Png);
                        _ErrorImage.Dispose();
                        return _OutputCode;
                    }

                    _TotalPages = doc.GetPageCount();
                    // The library indexes pages from zero, so page 1 on the command line is index
                    // 0.
                    using (PDFPage page = doc.GetPage(_PageNumber - 1))
                    {
                        // The page is parsed before its size is read and before it is rendered.
                        page.StartParse(0, null, false);

                        // Get page width and height
                        int _PageWidth = (int)page.GetWidth();
                        int _PageHeight = (int)page.GetHeight();

                        // Page sizes are in points at 72 per inch, so scaling by 110/72 renders at
                        // 110 DPI. For example, a 612 x 792 page becomes 935 x 1210 pixels.
                        float _Width = _PageWidth / (float)72 * 110; // This could be a value between 72 to 300, higher value will generate the image in higher resolution - Its highly recommended not to change 72 value, that's the standard PDF resolution or DPI
                        float _Height = _PageHeight / (float)72 * 110;

                        // Keep Aspect Ratio
                        float ratioWidth = _Width / _PageWidth;
                        float ratioHeight = _Height / _PageHeight;

                        float origoXOffset = 0;
                        float origoYOffset = 0;

                        // Both ratios come out at about 110/72, so the offsets stay near zero and
                        // the sizes barely change.
                        if (ratioWidth < ratioHeight) // Calculate offset to center items
                        {
                            float ratio = ratioWidth;
                            origoYOffset = (_Height - (ratio * _PageHeight)) / (float)2;
                            _Height = ratio * _PageHeight;
                        }
                        else
                        {
                            float ratio = ratioHeight;
                            origoXOffset = (_Width - (ratio * _PageWidth)) / (float)2;
                            _Width = ratio * _PageWidth;
                        }

                        // Get page rotation
                        Rotation _Rotation = page.GetRotation();

                        // The matrix maps the whole page onto the bitmap's pixel rectangle,
                        // starting at 0,0.
                        Matrix2D matrix = page.GetDisplayMatrix(0, 0, (int)_Width, (int)_Height, 0);
                        // Create the image to render the page to:
                        Bitmap _PageImage = new Bitmap((int)_Width, (int)_Height, PixelFormat.Format32bppArgb);
                        _PageImage.SetResolution(110, 110);
                        Graphics g = Graphics.FromImage(_PageImage); // Create the drawing board on which the whole rendered image will be drawn
                        // A new 32bpp ARGB bitmap starts transparent, so it is filled with white
                        // first and the page is drawn on top.
                        g.Clear(Color.White); // Fill background to white

                        Renderer renderer = new Renderer(_PageImage, false);
                        renderer.StartRender(page, matrix, null); // Render the page

                        // For example, "out_[totalpages].png" for a five-page document becomes
                        // "out_5.png".
                        _OutPutFile = _OutPutFile.Replace("[totalpages]", _TotalPages.ToString());
                        _PageImage.Save(_OutPutFile, ImageFormat.Png); // Save the drawing to a png file for future uses

                        _PageImage.Dispose();
                        g.Dispose();

                        _OutputCode = (int)ExitCode.Success;
                    }
                }
            }
            catch (Exception _E)
            {
                // Only ArgumentNullException maps to InvalidArgs. Any other exception keeps
                // Failure, and its message is still printed.
                switch (_E)
                {
                    case ArgumentNullException _:
                        _OutputCode = (int)ExitCode.InvalidArgs;
                        break;
                }
                Console.WriteLine(_E.Message);
            }
            finally
            {
                // This also runs after the early returns inside try.
                Library.Release();
            }

            return _OutputCode;
        }

        private static Bitmap GetErrorImage(string pErrMsg)
        {
            // These are A4 inches at 72 DPI: 597.6 x 842.4, truncated to a 597 x 842 pixel bitmap.
            float _Width = (float)72.0 * 8.3f;
            float _Height = (float)72.0 * 11.7f;

            Bitmap _Bitmap = new Bitmap((int)_Width, (int)_Height);
            // This changes only the resolution metadata, not the pixel size.
            _Bitmap.SetResolution(200, 200);
            using (Graphics graphics = Graphics.FromImage(_Bitmap))
            {
                graphics.FillRectangle(Brushes.White, 0, 0, _Width, _Height);

                var format = new StringFormat
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Near
                };
                var _Font = new System.Drawing.Font(SystemFonts.DefaultFont.FontFamily, 8);
                // The default StringFormat clips to this layout box, so text taller than 100
                // pixels is cut off.
                graphics.DrawString(pErrMsg, _Font, Brushes.Red, new RectangleF(25, 50, _Width - 35, 100), format);
                _Font.Dispose();
            }

            return _Bitmap;
        }
    }
}
