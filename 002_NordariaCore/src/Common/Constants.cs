/*
 * Holds process-wide values set once in the static constructor: the de-CH culture used for
 * formatting, and the first command-line argument.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Nordaria.Core.Common {
    public static class Constants {
        public static CultureInfo SwissGermanCulture { get; private set; }
        public static string SingleExecutableAssemblyPath { get; private set; }

        static Constants() {
            SwissGermanCulture = new CultureInfo("de-CH");
            SingleExecutableAssemblyPath = Environment.GetCommandLineArgs().First();
        }
    }
}
