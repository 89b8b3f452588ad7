// Stand-in for the profiling library.
using System;
using NiceIO;

namespace Unity.TinyProfiling
{
    /// <summary>
    /// Times sections of the run; a plain stand-in whose sections record nothing yet.
    /// </summary>
    public static class TinyProfiler
    {
        public static void Start(NPath output)
        {
        }

        public static IDisposable Section(string name) => null;
    }
}
