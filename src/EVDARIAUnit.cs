/*
 * Maps the meter's one-byte unit and symbol codes to display text through two static dictionaries.
 * InitEVDARIAUnit must run before any lookup; until then both lookups return "" for every code.
 * Calling it again rewrites the same entries.
 */
using System.Collections.Generic;

namespace DT_195
{
    /// <summary>
    /// The meter's unit and symbol codes and their texts.
    /// </summary>
    public static class EVDARIAUnit
    {
        private static Dictionary<byte, string> units = new Dictionary<byte, string>();
        private static Dictionary<byte, string> symbols = new Dictionary<byte, string>();

        public static void InitEVDARIAUnit()
        {
            units[0x08] = "V~";
            units[0x0A] = "A~";
            units[21] = "Hz";
            units[55] = "kWh";
            units[56] = "PF";
            units[59] = "kW";
            units[60] = "kVA";

            symbols[0x00] = "";
            symbols[0x05] = "Pmax";
        }

        /// <summary>
        /// "" for a code not in the table.
        /// </summary>
        public static string GetUnit(byte code)
        {
            string unit;
            return units.TryGetValue(code, out unit) ? unit : "";
        }

        public static string GetSymbol(byte code)
        {
            string symbol;
            // Code 0x00 maps to "" on purpose, so an empty result cannot tell 0x00 from an unknown
            // code.
            return symbols.TryGetValue(code, out symbol) ? symbol : "";
        }
    }
}
