/*
 * Turns the command-line arguments into a LinkRequest, whose public fields hold one value per
 * option. InitAndSetup rewrites the -d alias, hands the arguments to OptionsParser and turns the
 * result into a bool plus an exit code for the caller. Options that are not given keep their field
 * initialisers. That means empty arrays for DisableOptimization and EnableOptimization, "Skip" for
 * CoreAction, "Link" for UserAction, and null or false for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreTro.Api;
using Unity.Options;

namespace AlreTro
{
    /// <summary>
    /// Declares every command-line option, written as its kebab-case name (--include-assembly for IncludeAssembly).
    /// </summary>
    public class LinkerOptions
    {
        public string[] IncludeAssembly;
        public string[] IncludePublicAssembly;
        public string[] IncludeLinkXml;
        public string[] IncludeXApi;
        public string[] IncludeUnityRootAssembly;
        public string[] IncludeDirectory;
        public string[] IncludeSubstitution;
        public string[] IncludeLinkAttributes;
        public string[] SearchDirectory;
        public string[] DescriptorDirectory;
        public string[] AdditionalAction;
        public string[] EnableFeatureSetting;
        public string[] DisableFeatureSetting;
        public string[] DisablePreserveFeature;
        /// <summary>
        /// These two start as empty arrays rather than null, so they hold zero entries when the
        /// option is absent.
        /// </summary>
        public string[] DisableOptimization = new string[0];
        public string[] EnableOptimization = new string[0];
        public List<string> Substitutions;
        public List<string> CustomStep;
        public List<string> WarnaserrorDisableList;
        public List<string> WarnaserrorEnableList;
        public EngineStrippingFlags[] EngineStrippingFlag;
        public EditorSettingsFlags EditorSettingsFlag;
        public string Out;
        /// <summary>
        /// These are the assembly actions used when no option overrides them: "Skip" for core
        /// assemblies and "Link" for user assemblies.
        /// </summary>
        public string CoreAction = "Skip";
        public string UserAction = "Link";
        public string I18n;
        public string Warn;
        public string GenerateWarningsSuppressions;
        public string DependenciesFile;
        public string ProfilerOutputFile;
        public string Dotnetprofile;
        public string Dotnetruntime;
        public string Architecture;
        public string Platform;
        public string Parameter;
        public string RuleSet;
        public string SnapshotOut;
        public string UnityRootStrategy;
        public string EngineModulesAssetFile;
        public string EditorDataFile;
        public string OutputPinvokes;
        public bool Version;
        public bool Verbose;
        public bool Silent;
        public bool PrintCommandLine;
        public bool EnablePause;
        public bool EnableExitPause;
        public bool Warnaserror;
        public bool WarnaserrorDisableAll;
        public bool EnableReport;
        public bool UseEditorOptions;
        public bool DisableStripDescriptors;
        public bool DisableStripSubstitutions;
        public bool DisableStripLinkAttributes;
        public bool IgnoreDescriptors;
        public bool IgnoreSubstitutions;
        public bool IgnoreLinkAttributes;
        public bool NewMvid;
        public bool DeterministicMvid;
        public bool EnableSnapshot;
        public bool BuildTestBundle;
        public bool EnableIldump;
        public bool DumpDependencies;
        public bool ReducedTracing;
        public bool ProfilerReport;
        public bool NoSweep;
        public bool UsedAttrsOnly;
        public bool StripSecurity;
        public bool NoDefaultSearchDirs;
        public bool SkipUnresolved;
        public bool GeneratePreservations;
        public bool AllowVisibilityChanges;
        public bool SkipModificationExceptions;
        public bool LinkSymbols;
        public bool KeepDebugMembers;
        public bool KeepFacades;
        public bool ExplicitReflection;
        public bool KeepDepAttributes;
        public bool KeepLinkTimeAttributes;
        public bool EnableDebugger;
        public bool EnableEngineModuleStripping;
        public bool DisableEngineModuleSupport;
        public bool KeepOverloadsOfRequiredByNative;
        public bool DisableRequiredByNativeForFieldsAndProperties;
        public bool IncludeUnityEngine;
        public bool DoNotDeleteAssemblies;
        public bool EnablePredictableOutput;
        public bool TinyStandardGenMode;
        public bool EnableImprovedReflection;
        public bool EnableLegacyStructLayoutMarkingBehavior;

        /// <summary>
        /// Returns true only when parsing succeeded, with options filled in. It returns false in
        /// two cases. After printing help, exitCode stays 0. After a parse error, exitCode is 1.
        /// The caller must stop on false and can use exitCode as its result.
        /// </summary>
        public static bool InitAndSetup(string[] args, out LinkRequest options, out int exitCode)
        {
            // The request is created and exitCode is set before any check, so both out parameters
            // are assigned on every path, as C# requires.
            options = new LinkRequest();
            exitCode = 0;
            // Contains compares whole elements, so "--help" must be a separate argument. The check
            // runs before parsing, so help is shown even when other arguments would fail to parse.
            if (args.Contains("--help"))
            {
                // The help text is built from the options of this assembly, which are the fields
                // declared here.
                OptionsParser.DisplayHelp(typeof(LinkerOptions).Assembly);
                return false;
            }

            // -d is the short form of --search-directory.
            if (OptionsParser.Parse(options, args.Select(a => a == "-d" ? OptionsFormatter.NameFor<LinkerOptions>(nameof(SearchDirectory)) : a).ToArray(), out var error))
                return true;
            // The parser's error text goes to standard error, not to the Info writer. For example,
            // {"-d", "libs"} has already been rewritten to the search-directory option name before
            // any error here could arise.
            Console.Error.WriteLine(error);
            exitCode = 1;
            return false;
        }
    }
}
