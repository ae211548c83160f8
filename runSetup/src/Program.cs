/*
 * Clears a stored version marker under a COM class key in the registry, runs an installer
 * silently, and writes the version given on the command line back only if the installer succeeds.
 * The three child processes run strictly in sequence, each waited on before the next starts. The
 * arguments supply the version text and choose whether the 32-bit registry path is used.
 */
using System;
using System.Diagnostics;

namespace runSetup
{
    class Program
    {
        static void Main(string[] args)
        {
            // Two arguments are required; fewer makes the array access throw before any process
            // starts, and a non-numeric second argument makes int.Parse throw.
            String latestInstalledVersion = args[0];
            // Any value other than 32, such as 64, selects the path without Wow6432Node.
            bool is32bit = int.Parse(args[1]) == 32;

            // Executing the reg command
            var delete = new ProcessStartInfo();
            delete.FileName = "Reg.exe";
            if (is32bit)
            {
                delete.Arguments =
                    "delete \"HKEY_CLASSES_ROOT\\Wow6432Node\\CLSID\\{683E61D3-F14E-48DB-B63B-F15814659377}\\InstalledVersion\" /f";
            }
            else
            {
                delete.Arguments =
                "delete \"HKEY_CLASSES_ROOT\\CLSID\\{683E61D3-F14E-48DB-B63B-F15814659377}\\InstalledVersion\" /f";
            }
            delete.WindowStyle = ProcessWindowStyle.Hidden;
            var deleteExe = new Process();
            deleteExe.StartInfo = delete;
            deleteExe.Start();
            // The delete's exit code is not checked, so a key that does not exist yet does not
            // stop the run.
            deleteExe.WaitForExit();

            // Executing the setup command
            var setup = new ProcessStartInfo();
            setup.FileName = "setup.exe";
            setup.Arguments = "/qn /passive /norestart";
            setup.WindowStyle = ProcessWindowStyle.Hidden;
            var setupExe = new Process();
            setupExe.StartInfo = setup;
            // Blocks until the installer exits. If setup fails or is cancelled, its exit code is
            // passed on and the version is not written back.
            setupExe.Start();
            setupExe.WaitForExit();
            if (setupExe.ExitCode != 0)
            {
                Environment.Exit(setupExe.ExitCode);
            }

            // Executing the reg command
            var add = new ProcessStartInfo();
            add.FileName = "Reg.exe";
            if (is32bit)
            {
                // /ve targets the key's default value and /d supplies its data.
                add.Arguments = ("add \"HKEY_CLASSES_ROOT\\Wow6432Node\\CLSID\\{683E61D3-F14E-48DB-B63B-F15814659377}\\InstalledVersion\" /ve /d " + QuoteArgument(latestInstalledVersion) + " /f");
            }
            else
            {
                add.Arguments = "add \"HKEY_CLASSES_ROOT\\CLSID\\{683E61D3-F14E-48DB-B63B-F15814659377}\\InstalledVersion\" /ve /d " + QuoteArgument(latestInstalledVersion) + " /f";
            }
            add.WindowStyle = ProcessWindowStyle.Hidden;
            var addExe = new Process();
            addExe.StartInfo = add;
            addExe.Start();
            addExe.WaitForExit();
                     
        }

        // Wraps a value in quotes so it is passed as a single argument
        static string QuoteArgument(string value)
        {
            // Removing quotes and trailing backslashes stops a final backslash from escaping the
            // closing quote; for example, 1.2"3\ becomes "1.23", and null becomes "".
            string cleaned = (value ?? String.Empty).Replace("\"", String.Empty).TrimEnd('\\');
            return "\"" + cleaned + "\"";
        }
    }
}
