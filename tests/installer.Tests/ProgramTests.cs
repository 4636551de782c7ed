/*
 * Runs the built installer under mono with piped console streams, and checks that it prints only
 * the Windows-only line and exits with code zero.
 */
using System.Diagnostics;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void OffWindowsPrintsTheWindowsOnlyLineAndStops()
    {
        var startInfo = new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, "installer.exe"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var process = Process.Start(startInfo)!;
        // Closing input gives the child end-of-file, so any console read returns instead of
        // blocking the test.
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        Assert.Equal("This method is only supported on Windows." + Environment.NewLine, output);
        Assert.Equal(0, process.ExitCode);
    }
}
