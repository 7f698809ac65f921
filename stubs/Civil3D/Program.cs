// Stand-in for Autodesk Civil 3D: the host's part only. It loads the subassembly beside it
// and calls the methods named on the command line, in that order.
namespace Civil3D
{
    using System;
    using System.IO;
    using System.Reflection;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Assembly subassembly = Assembly.LoadFrom(Path.Combine(exeFolder, "b9b99e38a18748298c50328ddffd6673.dll"));
            Type type = subassembly.GetType("Subassembly.RStO12_Tafel_1_Zeile_5_V2020", true);
            object instance = Activator.CreateInstance(type);
            foreach (string method in args)
            {
                type.GetMethod(method).Invoke(instance, null);
            }
        }
    }
}
