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
        }
    }
}
