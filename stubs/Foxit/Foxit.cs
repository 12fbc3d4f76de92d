// Plain stand-in for the Foxit PDF SDK: NOT the real SDK. It has only the members that
// pdf-to-png-converter (RENRATODMSConverter) calls. There is no PDF engine here and no licence can be had:
// Library.Initialize refuses every key, so nothing past it runs.
using System;
using System.Drawing;
using foxit.common.fxcrt;
using foxit.pdf;

namespace foxit.common
{
    public enum ErrorCode
    {
        Success = 0,
        InvalidLicense = 7
    }

    public enum Rotation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3
    }

    public class PauseCallback
    {
    }

    public static class Library
    {
        /// <summary>The licence check: no key is valid for the stand-in.</summary>
        public static ErrorCode Initialize(string psKey, string psSerialNumber)
        {
            return ErrorCode.InvalidLicense;
        }

        public static void Release()
        {
        }
    }

    public class Renderer
    {
        public Renderer(Bitmap poBitmap, bool pbIsRGBOrder)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public void StartRender(PDFPage poPage, Matrix2D poMatrix, PauseCallback poPause)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }
    }
}

namespace foxit.common.fxcrt
{
    public class Matrix2D
    {
    }
}

namespace foxit.pdf
{
    using foxit.common;

    public class PDFDoc : IDisposable
    {
        public PDFDoc(string psPath)
        {
        }

        public ErrorCode Load(byte[] paPassword)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public int GetPageCount()
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public PDFPage GetPage(int piIndex)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public void Dispose()
        {
        }
    }

    public class PDFPage : IDisposable
    {
        public void StartParse(int piFlags, PauseCallback poPause, bool pbIsReparse)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public float GetWidth()
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public float GetHeight()
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public Rotation GetRotation()
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public Matrix2D GetDisplayMatrix(int piLeft, int piTop, int piWidth, int piHeight, Rotation peRotate)
        {
            throw new NotSupportedException("No PDF engine in the stand-in");
        }

        public void Dispose()
        {
        }
    }
}
