/*
 * Holds one named calibration as four strings. Its static methods build a key string for each
 * value by appending a calibration name to a fixed prefix.
 */
using System.Windows.Forms;

namespace MicroViewer
{
    class ConfigCalibration
    {
        public string Name { get; set; }
        public string LengthPixels { get; set; }
        public string Unit { get; set; }
        public string PixelSize { get; set; }


        /// <summary>
        /// For example, the name Lens1 gives Calibration_Name_Lens1. A null name gives the bare
        /// prefix, because string concatenation treats null as empty.
        /// </summary>
        public static string NameKey(string name)
        {
            return "Calibration_Name_" + name;
        }

        public static string LengthPixelsKey(string name)
        {
            return "Calibration_LengthPixels_" + name;
        }

        public static string UnitKey(string name)
        {
            return "Calibration_Unit_" + name;
        }

        public static string PixelSizeKey(string name)
        {
            return "Calibration_PixelSize_" + name;
        }
    }
}
