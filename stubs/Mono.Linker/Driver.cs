// Stand-in for the linker engine.
using System;
using System.IO;
using System.Reflection;
using Mono.Linker.Steps;

namespace Mono.Linker
{
    /// <summary>
    /// Creates the link context and parses the option values shared by every driver.
    /// </summary>
    public class Driver
    {
        /// <summary>
        /// This stub drops the arguments, while the linker's driver keeps them for later option
        /// parsing.
        /// </summary>
        public Driver(string[] args)
        {
        }

        protected virtual LinkContext GetDefaultContext(Pipeline pipeline) => new LinkContext(pipeline, new AnnotationStore());

        protected static void AddCustomStep(Pipeline pipeline, string arg)
        {
            var parts = arg.Split(',', 2);
            var assembly = File.Exists(parts[1]) ? Assembly.LoadFrom(Path.GetFullPath(parts[1])) : Assembly.Load(parts[1]);
            var type = assembly.GetType(parts[0], true);
            pipeline.AppendStep((IStep)Activator.CreateInstance(type));
        }

        protected static I18nAssemblies ParseI18n(string value) => Enum.Parse<I18nAssemblies>(value, true);

        protected static bool GetWarningSuppressionWriterFileOutputKind(string text, out WarningSuppressionWriter.FileOutputKind kind)
        {
            kind = text.ToLowerInvariant() == "xml" ? WarningSuppressionWriter.FileOutputKind.Xml : WarningSuppressionWriter.FileOutputKind.CSharp;
            return text.ToLowerInvariant() == "xml" || text.ToLowerInvariant() == "cs";
        }
    }
}
