namespace AlreTro
{
    /// <summary>
    /// Entry point: runs the driver on the command-line arguments.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return new UnityDriver(args).RunDriver();
        }
    }
}
