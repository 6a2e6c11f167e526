/*
 * Defines measurements drawn on an image and the label each shows, plus the Annotation text box
 * that ImageData stores. Each Measure subclass keeps its defining points. Label scales a pixel
 * value by the calibration's pixel size, once for lengths and twice for areas, while angles are
 * shown unscaled in degrees. LabelPos, MeasuredValue and Color are shared by all subclasses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MicroViewer
{
    abstract class Measure
    {
        abstract internal String Label(ConfigCalibration configCalibration);

        internal PointF LabelPos { get; set; }
        internal Double MeasuredValue { get; set; }
        internal Color Color { get; set; }
    }

    class Distance : Measure
    {
        internal PointF Start { get; set; }
        internal PointF End { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            Double pixelSize;
            // PixelSize is text; if it does not parse in the current culture, TryParse leaves 0
            // and the label reads 0.
            double.TryParse(configCalibration.PixelSize, out pixelSize);

            // The Start–End distance from Utils.Distance is scaled once by pixel size, and F0
            // rounds it to a whole number.
            return String.Format("{0:F0} {1}", Utils.Distance(this.Start, this.End) * pixelSize, configCalibration.Unit);
        }
    }

    class Angle : Measure
    {
        internal PointF Pt1 { get; set; }
        internal PointF Pt2 { get; set; }
        internal PointF Pt3 { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            // MeasuredValue is shown as degrees; the calibration is not used.
            return String.Format("{0:F0}°", this.MeasuredValue);
        }
    }

    class CircleArea : Measure
    {
        internal PointF Pt1 { get; set; }
        internal PointF Pt2 { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            Double pixelSize;
            double.TryParse(configCalibration.PixelSize, out pixelSize);

            // An area in pixels² is scaled by the pixel size squared.
            return String.Format("{0:F0} {1}²", this.MeasuredValue * pixelSize * pixelSize, configCalibration.Unit);
        }
    }

    class RectArea : Measure
    {
        internal PointF Pt1 { get; set; }
        internal PointF Pt2 { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            Double pixelSize;
            double.TryParse(configCalibration.PixelSize, out pixelSize);

            // Example: 1000 pixels² with pixel size 0.5 gives 1000 × 0.25 = 250, shown as "250"
            // followed by the unit and ².
            return String.Format("{0:F0} {1}²", this.MeasuredValue * pixelSize * pixelSize, configCalibration.Unit);
        }
    }

    /// <summary>
    /// Text box placed on an image; ImageData stores a list of these, and on load drops entries
    /// without positive Size and fills an empty FontName and a FontSize below 4.
    /// </summary>
    public class Annotation
    {
        public Point Location { get; set; }
        public Size Size { get; set; } 
        public String Text { get; set; }
        public String FontName { get; set; }
        public float FontSize { get; set; }
    }

    class LineDist : Measure
    {
        internal PointF Pt1 { get; set; }
        internal PointF Pt2 { get; set; }
        internal PointF Pt3 { get; set; }
        internal PointF ClosestPt { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            Double pixelSize;
            double.TryParse(configCalibration.PixelSize, out pixelSize);

            // Length from ClosestPt to Pt3, scaled once by pixel size; Pt1 and Pt2 are not read
            // here.
            return String.Format("{0:F0} {1}", Utils.Distance(this.ClosestPt, this.Pt3) * pixelSize, configCalibration.Unit);
        }
    }

    class PolygonArea : Measure
    {
        internal IList<PointF> Points { get; set; }

        internal override String Label(ConfigCalibration configCalibration)
        {
            Double pixelSize;
            double.TryParse(configCalibration.PixelSize, out pixelSize);

            // Points is not read here; only MeasuredValue, taken as pixels², is scaled.
            return String.Format("{0:F0} {1}²", this.MeasuredValue * pixelSize * pixelSize, configCalibration.Unit);
        }
    }
}
