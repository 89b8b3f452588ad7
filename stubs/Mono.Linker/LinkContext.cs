// Stand-in for the linker engine.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace Mono.Linker
{
    /// <summary>
    /// The assemblies, actions, annotations, resolver, tracer and warnings of one link.
    /// </summary>
    public class LinkContext
    {
        readonly List<AssemblyDefinition> _assemblies = new List<AssemblyDefinition>();
        readonly List<(int Code, string Text)> _cachedWarnings = new List<(int, string)>();
        WarningSuppressionWriter _suppressionWriter;

        public LinkContext(Pipeline pipeline, AnnotationStore annotations)
        {
            Pipeline = pipeline;
            Annotations = annotations;
            Resolver = new AssemblyResolver(this);
        }

        public Pipeline Pipeline { get; }

        public AnnotationStore Annotations { get; }

        public AssemblyResolver Resolver { get; }

        public Tracer Tracer { get; } = new Tracer();

        public OptimizationsSettings Optimizations { get; } = new OptimizationsSettings();

        public Dictionary<string, AssemblyAction> Actions { get; } = new Dictionary<string, AssemblyAction>();

        public AssemblyAction CoreAction { get; set; }

        public AssemblyAction UserAction { get; set; }

        public string OutputDirectory { get; set; }

        public bool GeneralWarnAsError { get; set; }

        public Dictionary<int, bool> WarnAsError { get; } = new Dictionary<int, bool>();

        public WarnVersion WarnVersion { get; set; } = WarnVersion.Latest;

        public bool LogMessages { get; set; }

        public bool OutputWarningSuppressions { get; set; }

        public bool EnableReducedTracing { get; set; }

        public bool KeepUsedAttributeTypesOnly { get; set; }

        public bool DeterministicOutput { get; set; }

        public bool NoSweepMode { get; set; }

        public int ErrorCount { get; private set; }

        public IEnumerable<AssemblyDefinition> GetAssemblies() => _assemblies;

        public AssemblyDefinition GetAssembly(string name) => _assemblies.FirstOrDefault(a => a.Name.Name == name);

        public AssemblyDefinition Register(AssemblyDefinition assembly)
        {
            if (assembly != null && !_assemblies.Contains(assembly))
            {
                _assemblies.Add(assembly);
                var name = assembly.Name.Name;
                var isCore = name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Microsoft.");
                Annotations.SetAction(assembly, Actions.TryGetValue(name, out var action) ? action : isCore ? CoreAction : UserAction);
            }
            return assembly;
        }

        public void SetWarningSuppressionWriter(WarningSuppressionWriter.FileOutputKind kind) => _suppressionWriter = new WarningSuppressionWriter(kind);

        public virtual void Log(MessageCategory category, string text) => Console.WriteLine(text);

        public void LogMessage(string text)
        {
            if (LogMessages)
                Log(MessageCategory.Info, text);
        }

        public void LogWarning(string text, int code)
        {
            if (WarnAsError.TryGetValue(code, out var asError) ? asError : GeneralWarnAsError)
            {
                LogError(text, code);
                return;
            }
            _cachedWarnings.Add((code, text));
            _suppressionWriter?.AddWarning(code);
        }

        public void LogError(string text, int code)
        {
            ErrorCount++;
            Log(MessageCategory.Error, $"error IL{code}: {text}");
        }

        public void FlushCachedWarnings()
        {
            foreach (var warning in _cachedWarnings.OrderBy(w => w.Code))
                Log(MessageCategory.Warning, $"warning IL{warning.Code}: {warning.Text}");
            _cachedWarnings.Clear();
            if (OutputWarningSuppressions)
                _suppressionWriter?.OutputSuppressions(OutputDirectory);
        }
    }
}
