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
            System.Console.WriteLine("Paused, output in " + output + ": press Enter to go on.");
            System.Console.ReadLine();
        }
    }
}
