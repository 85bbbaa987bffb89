/*
 * Runs the built GMWebServer.exe under mono with --help. It expects exit code 0 and every listed
 * option in the text printed to standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GMWebServer.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void HelpListsTheOptionsAndExits()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GMWebServer.exe") + "\" --help");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot hold the
                // child process open.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                Assert.Equal(0, process.ExitCode);
                foreach (string option in new[] { "-?, --help", "-c, --cidr=", "-p, --port=", "-r, --root=", "--min" })
                {
                    Assert.Contains(option, output);
                }
            }
        }
    }
}
