// Stands in for the FLIR Atlas SDK image classes (Flir.Atlas.Image): a blank thermal image at a fixed temperature.
using System;
using System.Collections.Generic;
using System.Drawing;
using Flir.Atlas.Image.Measurements;
using Flir.Atlas.Image.Palettes;

namespace Flir.Atlas.Image
{
    public class ImageChangedEventArgs : EventArgs { }

    public class ImageBase
    {
        private readonly object m_Lock = new object();
        public event EventHandler<ImageChangedEventArgs> Changed;
        public void EnterLock() { System.Threading.Monitor.Enter(m_Lock); }
        public void ExitLock() { System.Threading.Monitor.Exit(m_Lock); }
        protected void OnChanged() { Changed?.Invoke(this, new ImageChangedEventArgs()); }
        public void SaveSnapshot(string path)
        {
            using (Bitmap bmp = new Bitmap(160, 120))
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
    }

    public class ThermalImage : ImageBase
    {
        /// <summary>Temperature every pixel of the stand-in image reads, in degrees Celsius.</summary>
        public const double AmbientCelsius = 25.0;

        public ThermalImage(int width = 160, int height = 120)
        {
            Width = width;
            Height = height;
            Measurements = new MeasurementShapeCollection(this);
        }

        public int Width { get; }
        public int Height { get; }
        public MeasurementShapeCollection Measurements { get; }
        public Palette Palette { get; set; }
        public Bitmap Image => new Bitmap(Width, Height);

        public double GetValueAt(int x, int y) => AmbientCelsius;

        public void SaveSnapshot(string path)
        {
            using (Bitmap bmp = Image)
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
    }
}

namespace Flir.Atlas.Image.Palettes
{
    public class Palette
    {
        public Palette(string name) { Name = name; }
        public string Name { get; }
    }

    public static class PaletteManager
    {
        public static IList<Palette> Palettes { get; } = new List<Palette>
        {
            new Palette("Iron"), new Palette("Gray"), new Palette("Rainbow"), new Palette("Arctic"), new Palette("Lava")
        };
    }
}

namespace Flir.Atlas.Image.Measurements
{
    public class MeasurementValue
    {
        public MeasurementValue(double value) { Value = value; }
        public double Value { get; }
    }

    public abstract class MeasurementShape
    {
        protected MeasurementShape(ThermalImage image) { Image = image; }
        protected ThermalImage Image { get; }
        public abstract double[] GetValues();
    }

    public class MeasurementSpot : MeasurementShape
    {
        public MeasurementSpot(ThermalImage image, int x, int y) : base(image) { X = x; Y = y; }
        public int X { get; }
        public int Y { get; }
        public override double[] GetValues() => new[] { Image.GetValueAt(X, Y) };
    }

    public class MeasurementRectangle : MeasurementShape
    {
        public MeasurementRectangle(ThermalImage image, int x, int y, int width, int height) : base(image)
        {
            Location = new Point(x, y);
            Size = new Size(width, height);
        }
        public Point Location { get; }
        public Size Size { get; }
        public MeasurementValue Max => new MeasurementValue(Image.GetValueAt(HotSpot.X, HotSpot.Y));
        public MeasurementValue Min => new MeasurementValue(Image.GetValueAt(ColdSpot.X, ColdSpot.Y));
        public MeasurementValue Average => new MeasurementValue(Image.GetValueAt(Location.X, Location.Y));
        // The stand-in image is uniform: the first pixel is both the hottest and the coldest.
        public Point HotSpot => Location;
        public Point ColdSpot => Location;
        public override double[] GetValues() => new[] { Min.Value, Max.Value, Average.Value };
    }

    public class MeasurementShapeCollection : List<MeasurementShape>
    {
        private readonly ThermalImage m_Image;
        public MeasurementShapeCollection(ThermalImage image) { m_Image = image; }
        public List<MeasurementSpot> MeasurementSpots => FindAll(s => s is MeasurementSpot).ConvertAll(s => (MeasurementSpot)s);
        public MeasurementSpot AddSpot(int x, int y) { var s = new MeasurementSpot(m_Image, x, y); Add(s); return s; }
        public MeasurementRectangle AddRectangle(int x, int y, int width, int height)
        {
            var r = new MeasurementRectangle(m_Image, x, y, width, height); Add(r); return r;
        }
    }
}

namespace Flir.Atlas.Image
{
    /// <summary>A thermal image kept as a file: Save writes the given picture of it as JPEG.</summary>
    public class ThermalImageFile : ThermalImage
    {
        public void Save(string fileName, Bitmap picture)
        {
            using (Bitmap bmp = picture ?? Image)
                bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
    }

    /// <summary>Measurement overlay of an image; the stand-in image has no measurement graphics to draw.</summary>
    public class Overlay
    {
        public Overlay(ThermalImage image) { }
        public void Draw(Graphics graphics) { }
    }
}
