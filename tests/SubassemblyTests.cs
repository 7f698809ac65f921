/*
 * Runs the host program under mono in a fresh temporary folder for each test, then checks what the
 * subassembly prints and whether it builds its proxy DLL from the template. The constructor
 * creates and fills the folder, and Dispose deletes it, so no proxy is left over from an earlier
 * test.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test runs the Civil 3D stand-in in a new folder, as a user does.
public class SubassemblyTests : IDisposable
{
    /// <summary>
    /// Expected text after the method name; the leading space separates the two.
    /// </summary>
    private const string Line = " RStO12_Tafel_1_Zeile_5_V2020 b9b99e38a18748298c50328ddffd6673 13.0.613.0";
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private string Template => Path.Combine(folder, "ProxyDllTemplate.tpl");
    private string ProxyDll => Path.Combine(folder, "b9b99e38a18748298c50328ddffd6673_Proxy.dll");

    public SubassemblyTests()
    {
        // Copying into an empty folder means the first run has to build the proxy itself.
        Directory.CreateDirectory(folder);
        foreach (string file in new[] { "Civil3D.exe", "b9b99e38a18748298c50328ddffd6673.dll", "ProxyDllTemplate.tpl" })
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
        }
    }

    public void Dispose() => Directory.Delete(folder, true);

    private (int Exit, string Output, string Error) Run(string methods)
    {
        var start = new ProcessStartInfo("mono", "Civil3D.exe " + methods)
        {
            WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (Process process = Process.Start(start))
        {
            // Both streams are read to the end before WaitForExit, so ExitCode is read only after
            // the process has finished.
            string output = process.StandardOutput.ReadToEnd(), error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error);
        }
    }

    [Theory]
    [InlineData("Draw")]
    [InlineData("GetLogicalNames")]
    [InlineData("GetInputParameters")]
    [InlineData("GetOutputParameters")]
    public void MethodReachesProxy(string method)
    {
        // Each of these calls prints its name followed by Line, and each leaves the proxy on disk.
        Assert.Equal(method + Line + Environment.NewLine, Run(method).Output);
        Assert.True(File.Exists(ProxyDll));
    }

    [Fact]
    public void ProxyIsCompiledAgainOnlyWhenTemplateIsNewer()
    {
        Run("Draw");
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("%Version_Proxy%", "changed"));
        // A template older than the proxy must not trigger a rebuild, so the old output stays.
        File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDll).AddMinutes(-1));
        Assert.Equal("Draw" + Line, Run("Draw").Output.TrimEnd());
        File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDll).AddMinutes(1));
        Assert.EndsWith(" changed", Run("Draw").Output.TrimEnd());
        // With no template, the existing proxy is still used.
        File.Delete(Template);
        Assert.EndsWith(" changed", Run("Draw").Output.TrimEnd());
    }

    [Fact]
    public void BrokenTemplateStopsWithCompileError()
    {
        // Invalid source must fail the build, exit non-zero and leave no proxy behind.
        File.WriteAllText(Template, "not C#");
        var result = Run("Draw");
        Assert.NotEqual(0, result.Exit);
        Assert.Contains("Failed to compile assembly from source!", result.Error);
        Assert.False(File.Exists(ProxyDll));
    }
}
