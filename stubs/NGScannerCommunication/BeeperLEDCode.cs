// Stands in for the scanner driver and the attached scanners: the beeper/LED codes the driver
// sends to a scanner, the per-model code tables and the model-prefix maps built from them.
using System;
using System.Collections.Generic;

namespace NGScannerCommunication
{
    /// <summary>
    /// Beeper/LED codes; (int)code is sent to a scanner that has no per-model code.
    /// </summary>
    public enum BeeperLEDCode
    {
        GreenLEDOn,
        GreenLEDOff,
        RedLEDOn,
        RedLEDOff,
        ShortLowHighHighBeepWithGreenLED,
        HighMedLowHighMedLowBeeps,
        RedLEDBlinkVeryFast,
        RedLEDBlinkSlow,
        RedLEDBlinkOff,
        GreenLEDBlinkVeryFast,
        GreenLEDBlinkFast,
        GreenLEDBlinkOff
    }

    /// <summary>
    /// Device codes of the LS3578 models, named like BeeperLEDCode.
    /// </summary>
    public enum BeeperLEDCodeLS3578
    {
        GreenLEDOn = 40,
        GreenLEDOff,
        RedLEDOn,
        RedLEDOff,
        ShortLowHighHighBeepWithGreenLED,
        HighMedLowHighMedLowBeeps,
        RedLEDBlinkVeryFast,
        RedLEDBlinkSlow,
        RedLEDBlinkOff,
        GreenLEDBlinkVeryFast,
        GreenLEDBlinkFast,
        GreenLEDBlinkOff
    }

    /// <summary>
    /// Device codes of the LS4278 and DS6878 models, named like BeeperLEDCode.
    /// </summary>
    public enum BeeperLEDCodeLS4278
    {
        GreenLEDOn = 60,
        GreenLEDOff,
        RedLEDOn,
        RedLEDOff,
        ShortLowHighHighBeepWithGreenLED,
        HighMedLowHighMedLowBeeps,
        RedLEDBlinkVeryFast,
        RedLEDBlinkSlow,
        RedLEDBlinkOff,
        GreenLEDBlinkVeryFast,
        GreenLEDBlinkFast,
        GreenLEDBlinkOff
    }

    /// <summary>
    /// Model prefix to device code, one map per BeeperLEDCode, built from the per-model tables.
    /// </summary>
    public static class LEDCodeMap
    {
        /// <summary>Device codes for GreenLEDOn.</summary>
        public static Dictionary<string, int> GreenLEDOn = Build(BeeperLEDCode.GreenLEDOn);
        /// <summary>Device codes for GreenLEDOff.</summary>
        public static Dictionary<string, int> GreenLEDOff = Build(BeeperLEDCode.GreenLEDOff);
        /// <summary>Device codes for RedLEDOn.</summary>
        public static Dictionary<string, int> RedLEDOn = Build(BeeperLEDCode.RedLEDOn);
        /// <summary>Device codes for RedLEDOff.</summary>
        public static Dictionary<string, int> RedLEDOff = Build(BeeperLEDCode.RedLEDOff);
        /// <summary>Device codes for ShortLowHighHighBeepWithGreenLED.</summary>
        public static Dictionary<string, int> ShortLowHighHighBeepWithGreenLED = Build(BeeperLEDCode.ShortLowHighHighBeepWithGreenLED);
        /// <summary>Device codes for HighMedLowHighMedLowBeeps.</summary>
        public static Dictionary<string, int> HighMedLowHighMedLowBeeps = Build(BeeperLEDCode.HighMedLowHighMedLowBeeps);
        /// <summary>Device codes for RedLEDBlinkVeryFast.</summary>
        public static Dictionary<string, int> RedLEDBlinkVeryFast = Build(BeeperLEDCode.RedLEDBlinkVeryFast);
        /// <summary>Device codes for RedLEDBlinkSlow.</summary>
        public static Dictionary<string, int> RedLEDBlinkSlow = Build(BeeperLEDCode.RedLEDBlinkSlow);
        /// <summary>Device codes for RedLEDBlinkOff.</summary>
        public static Dictionary<string, int> RedLEDBlinkOff = Build(BeeperLEDCode.RedLEDBlinkOff);
        /// <summary>Device codes for GreenLEDBlinkVeryFast.</summary>
        public static Dictionary<string, int> GreenLEDBlinkVeryFast = Build(BeeperLEDCode.GreenLEDBlinkVeryFast);
        /// <summary>Device codes for GreenLEDBlinkFast.</summary>
        public static Dictionary<string, int> GreenLEDBlinkFast = Build(BeeperLEDCode.GreenLEDBlinkFast);
        /// <summary>Device codes for GreenLEDBlinkOff.</summary>
        public static Dictionary<string, int> GreenLEDBlinkOff = Build(BeeperLEDCode.GreenLEDBlinkOff);

        private static Dictionary<string, int> Build(BeeperLEDCode code)
        {
            string name = code.ToString();
            Dictionary<string, int> map = new Dictionary<string, int>();
            map.Add("LS3578", (int)Enum.Parse(typeof(BeeperLEDCodeLS3578), name));
            map.Add("LS4278", (int)Enum.Parse(typeof(BeeperLEDCodeLS4278), name));
            map.Add("DS6878", (int)Enum.Parse(typeof(BeeperLEDCodeLS4278), name));
            return map;
        }
    }
}
