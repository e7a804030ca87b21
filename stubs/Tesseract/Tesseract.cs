// Stands in for the Tesseract OCR wrapper (Tesseract.dll): no OCR engine, every page reads as empty text.
using System;
using System.Drawing;

namespace Tesseract
{
    public enum EngineMode { Default }

    public struct Rect
    {
        public Rect(int x, int y, int width, int height) { X1 = x; Y1 = y; Width = width; Height = height; }
        public int X1 { get; }
        public int Y1 { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public class Pix : IDisposable
    {
        public Pix ConvertRGBToGray() { return new Pix(); }
        public void Dispose() { }
    }

    public class BitmapToPixConverter
    {
        public Pix Convert(Bitmap img) { return new Pix(); }
    }

    public class Page : IDisposable
    {
        public string GetText() { return ""; }
        public void Dispose() { }
    }

    public class TesseractEngine : IDisposable
    {
        public TesseractEngine(string datapath, string language, EngineMode engineMode) { }
        public Page Process(Pix image, Rect region) { return new Page(); }
        public bool SetVariable(string name, string value) { return true; }
        public void Dispose() { }
    }
}
