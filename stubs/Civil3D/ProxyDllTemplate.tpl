// Stand-in for the ProxyDllTemplate.tpl that Autodesk Civil 3D keeps beside its program.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public %SubassemblyClassName_Proxy%()
        {
        }

        private static void Write(string method)
        {
            System.Console.WriteLine(method + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }

        public void Draw() { Write("Draw"); }
        public void GetLogicalNames() { Write("GetLogicalNames"); }
        public void GetInputParameters() { Write("GetInputParameters"); }
        public void GetOutputParameters() { Write("GetOutputParameters"); }
    }
}
