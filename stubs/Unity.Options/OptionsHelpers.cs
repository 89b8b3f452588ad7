// Stand-in for the options library.
using System;
using Unity.IL2CPP.Common;

namespace Unity.Options
{
    /// <summary>
    /// Turns the --architecture and --platform values into their enums, by name in any case.
    /// </summary>
    public static class OptionsHelpers
    {
        public static Architecture? ParseArchitecture(string value) => Enum.Parse<Architecture>(value, true);

        public static RuntimePlatform? ParseRuntimePlatform(string value) => Enum.Parse<RuntimePlatform>(value, true);
    }
}
