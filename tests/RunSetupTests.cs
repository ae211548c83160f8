/*
 * Runs runSetup.exe under mono as a separate process, with the environment variables REGISTRY (a
 * new temporary folder) and SETUP_EXIT. The tests check which registry values it writes, as files
 * under that folder, and what it prints. A version and a bitness of 64 or 32 select the CLSID or
 * Wow6432Node/CLSID key; bad arguments or a failing setup must write nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class RunSetupTests
{
    private static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    private string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private string output;

    // Runs runSetup.exe as a user does: under mono, from stubs/, with a fresh registry folder.
    private int run(string arguments, string setupExit = "0")
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "runSetup.exe") + "\" " + arguments);
        start.WorkingDirectory = Path.Combine(bin, "../../../../stubs");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.EnvironmentVariables["REGISTRY"] = this.registry;
        start.EnvironmentVariables["SETUP_EXIT"] = setupExit;
        using (Process process = Process.Start(start))
        {
            // Standard output is read to the end before WaitForExit, so a full pipe cannot block
            // the child.
            this.output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    private string version(string clsid)
    {
        // Each key is a folder and the default value is a file named "(Default)".
        return File.ReadAllText(Path.Combine(this.registry, "HKEY_CLASSES_ROOT", clsid, "{683E61D3-F14E-48DB-B63B-F15814659377}", "InstalledVersion", "(Default)"));
    }

    [Fact]
    public void writesVersionUnderClsid()
    {
        Assert.Equal(0, this.run("1.0.0.2 64"));
        Assert.Equal("1.0.0.2", this.version("CLSID"));
    }

    [Fact]
    public void writesCleanedVersionUnderWow6432NodeAfterSetup()
    {
        // The process receives 1.0"2\ and must strip the quote and the backslash, writing 1.02
        // under the 32-bit key.
        Assert.Equal(0, this.run("\"1.0\\\"2\\\\\" 32"));
        Assert.Equal("1.02", this.version("Wow6432Node/CLSID"));
        int setup = this.output.IndexOf("setup.exe ran /qn /passive /norestart");
        // The setup line must come after "deleted" and before "added" in the output.
        Assert.InRange(setup, this.output.IndexOf("deleted") + 1, this.output.IndexOf("added") - 1);
    }

    /// <summary>
    /// No bitness, a bitness that is not a number, or setup exiting with 2 must all end in a
    /// nonzero exit code and leave no registry folder.
    /// </summary>
    [Theory]
    [InlineData("1.0.0.2", "0")]
    [InlineData("1.0.0.2 x", "0")]
    [InlineData("1.0.0.2 64", "2")]
    public void failsWithoutANumberOrSetupAndWritesNothing(string arguments, string setupExit)
    {
        Assert.NotEqual(0, this.run(arguments, setupExit));
        Assert.False(Directory.Exists(this.registry));
    }
}
