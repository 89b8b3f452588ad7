using System;
using System.IO;

namespace AlreTro.Logging
{
    /// <summary>
    /// Where the program's console output goes.
    /// </summary>
    public static class ConsoleOutput
    {
        public static TextWriter Info => Console.Out;
    }
}
