// Stand-in for the Canon SDK wrapper's CameraValues (stubs/EDSDKLib): turns the texts of shutter
// speed, ISO and exposure compensation into the simulated camera's codes and back. A code is the
// text's place in its table.
using System;

namespace EDSDKLib
{
    public static class CameraValues
    {
        /// <summary>
        /// The code of a text the camera does not know.
        /// </summary>
        public const uint Unknown = 0xFFFFFFFF;

        internal static readonly string[] TvValues = { "30", "15", "8", "4", "2", "1", "1/2", "1/4", "1/8", "1/15", "1/30", "1/60", "1/125", "1/250", "1/500", "1/1000", "1/2000", "1/4000" };
        internal static readonly string[] ISOValues = { "100", "200", "400", "800", "1600", "3200", "6400" };
        internal static readonly string[] EVValues = { "-3", "-2 2/3", "-2 1/3", "-2", "-1 2/3", "-1 1/3", "-1", "-2/3", "-1/3", "0", "1/3", "2/3", "1", "1 1/3", "1 2/3", "2", "2 1/3", "2 2/3", "3" };

        public static uint TV(string text) { return Code(TvValues, text); }
        public static string TV(uint code) { return Text(TvValues, code); }
        public static uint ISO(string text) { return Code(ISOValues, text); }
        public static string ISO(uint code) { return Text(ISOValues, code); }
        public static uint EV(string text) { return Code(EVValues, text); }
        public static string EV(uint code) { return Text(EVValues, code); }

        static uint Code(string[] values, string text)
        {
            int index = Array.IndexOf(values, text);
            return index < 0 ? Unknown : (uint)index;
        }

        static string Text(string[] values, uint code)
        {
            return code < values.Length ? values[code] : "";
        }
    }
}
