/*
 * Groups the measurement defaults (scaling, colour, font and font size), each kept as a string.
 */
namespace MicroViewer
{
    class ConfigMeasure
    {
        public string Scaling { get; set; }
        public string DefaultColor { get; set; }
        public string DefaultFont { get; set; }
        public string DefaultFontSize { get; set; }
    }
}
