/*
 * Builds, loads and forwards calls to a proxy assembly compiled at run time from a text template.
 * The static constructor runs once before the class is first used. It recompiles the proxy dll
 * next to this assembly when the dll is missing or older than the template. It then loads the dll
 * and stores a proxy instance and four of its methods in static fields. Each public instance
 * method forwards its call to the matching proxy method.
 */
namespace Subassembly
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using Exception = System.Exception;

    internal class RStO12_Tafel_1_Zeile_5_V2020
    {
        /// <summary>
        /// These static fields are filled only by InitializeMethods and are shared by every
        /// instance of this class.
        /// </summary>
        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;

        static RStO12_Tafel_1_Zeile_5_V2020()
        {
            // Check whether the proxy dll is out of date; if yes, generate one new proxy dll.
            // Load the proxy dll.
            string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string proxyDllFile = Path.Combine(assemblyFolder, "b9b99e38a18748298c50328ddffd6673_Proxy.dll");

            string proxyDllTemplateFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string proxyDllTemplate = Path.Combine(proxyDllTemplateFolder, "ProxyDllTemplate.tpl");

            // A rebuild happens when the dll is absent, or when both files exist and the dll was
            // last written before the template; if the template is absent but the dll exists, the
            // existing dll is kept.
            bool rebuild = false;
            if (!File.Exists(proxyDllFile))
            {
                rebuild = true;
            }
            else if (File.Exists(proxyDllTemplate))
            {
                DateTime dllWriteTime = File.GetLastWriteTime(proxyDllFile);
                DateTime templateWriteTime = File.GetLastWriteTime(proxyDllTemplate);
                if (dllWriteTime < templateWriteTime)
                {
                    rebuild = true;
                }
            }

            if (rebuild)
            {
                // Each placeholder is replaced with this class name, the file identifier or the
                // version, so the compiled type matches the name InitializeMethods looks up.
                string sourceCodes = File.ReadAllText(proxyDllTemplate);
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_1_Zeile_5_V2020");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "b9b99e38a18748298c50328ddffd6673");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.613.0");

                string[] assembliesReferenced = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

                // The old dll is deleted before compiling because the compiler writes the new dll
                // to the same path.
                if (File.Exists(proxyDllFile))
                {
                    File.Delete(proxyDllFile);
                }
                CompileCodes(sourceCodes, assembliesReferenced, proxyDllFile);
            }

            // This runs whether or not a rebuild happened, so a dll that is still current is
            // reused.
            InitializeMethods(proxyDllFile);
        }

        private static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly dllAssembly = Assembly.LoadFrom(dllFile);
                // Passing true makes GetType throw when the type is absent; the catch below
                // absorbs that, and any other load failure.
                Type proxyType = dllAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_1_Zeile_5_V2020", true);

                _DrawMethod = proxyType.GetMethod("Draw");
                _GetLogicalNamesMethod = proxyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = proxyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = proxyType.GetMethod("GetOutputParameters");
                // GetMethod returns null for a name the proxy type lacks; the instance is created
                // only after all four lookups.
                _subassemblyProxy = Activator.CreateInstance(proxyType);
            }
            catch (Exception)
            {
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument turns on debug information, and GenerateExecutable set to false
            // produces a dll.
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false;

            using (Microsoft.CSharp.CSharpCodeProvider csc = new Microsoft.CSharp.CSharpCodeProvider())
            {
                CompilerResults cr = csc.CompileAssemblyFromSource(cp, sourceCodes);
                if (cr.Errors.HasErrors)
                {
                    // This throw happens inside the static constructor, so it reaches callers
                    // wrapped in a TypeInitializationException.
                    throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
                }
            }
        }

        /// <summary>
        /// Each public method passes no arguments to its proxy method on the shared instance and
        /// discards any return value.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
