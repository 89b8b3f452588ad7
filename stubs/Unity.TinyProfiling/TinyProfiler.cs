// Stand-in for the profiling library.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NiceIO;

namespace Unity.TinyProfiling
{
    /// <summary>
    /// Times sections of the run; when the outermost section ends, writes them to the file given
    /// to Start.
    /// </summary>
    public static class TinyProfiler
    {
        static NPath _output;
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static readonly List<string> Events = new List<string>();
        static int _depth;

        public static void Start(NPath output)
        {
            _output = output;
        }

        public static IDisposable Section(string name)
        {
            var start = Clock.Elapsed.TotalMicroseconds;
            _depth++;
            return new SectionEnd(() =>
            {
                Events.Add($"{{\"name\":\"{name}\",\"ph\":\"X\",\"pid\":1,\"tid\":1,\"ts\":{start:F0},\"dur\":{Clock.Elapsed.TotalMicroseconds - start:F0}}}");
                if (--_depth == 0 && _output != null)
                {
                    _output.EnsureParentDirectoryExists();
                    File.WriteAllText(_output, "{\"traceEvents\":[" + string.Join(",", Events.AsEnumerable().Reverse()) + "]}");
                }
            });
        }

        sealed class SectionEnd : IDisposable
        {
            readonly Action _end;

            public SectionEnd(Action end)
            {
                _end = end;
            }

            public void Dispose() => _end();
        }
    }
}
