using System;
using NiceIO;

namespace AlreTro
{
    /// <summary>
    /// Holds the run until the user lets it go.
    /// </summary>
    public static class Pauser
    {
        public static void Pause(NPath output)
        {
            Console.WriteLine("Paused, output in " + output + ": press Enter to go on.");
            Console.ReadLine();
        }
    }
}
