// Stand-in for the options library.
using System;

namespace Unity.Options
{
    /// <summary>
    /// Marks the class whose public instance fields are the options.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProgramOptionsAttribute : Attribute
    {
    }
}
