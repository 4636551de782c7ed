/*
 * Installs a SteamVR driver folder by copying it from beside the running executable into SteamVR's
 * drivers directory. Main runs one linear path: it confirms Windows, relaunches itself elevated if
 * it lacks administrator rights, finds the drivers directory in Program Files or through a folder
 * picker, removes any earlier copy of the driver, and then copies every file across. Each failure
 * prints a message, waits for a key and returns.
 */
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

class Program
{
    /// <summary>
    /// Used twice: as the source folder name under the executable's base directory and as the
    /// destination folder name under SteamVR's drivers directory.
    /// </summary>
    private const string driverFolderName = "WonderFitter_m9";
    /// <summary>
    /// WinForms dialogs such as the FolderBrowserDialog below need a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // Check if the OS is Windows
        if (!OperatingSystem.IsWindows())
        {
            Console.WriteLine("This method is only supported on Windows.");
            // Waiting for a key keeps the console window open so the message can be read before
            // the process exits; the other exit paths do the same.
            Console.ReadKey();
            return;
        }

        // Check if the program is running with administrative privileges
        using var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
        {
            Console.WriteLine("This program requires administrative privileges. Restarting with elevated privileges...");
            var exePath = AppContext.BaseDirectory + "installer.exe";
            var startInfo = new ProcessStartInfo
            {
                FileName = exePath,
                UseShellExecute = true,
                Verb = "runas"
            };
            // The "runas" verb with shell execute asks Windows for elevation; the elevated copy
            // runs Main again and passes the role check, while this copy returns at once.
            Process.Start(startInfo);
            return;
        }


        Console.WriteLine("Welcome to WonderFitter M9!");

        // Installation logic
        string steamVrDriverFolder = "";
        var found = false;

        // Look for the SteamVR driver folder in the default Steam locations
        foreach (var programFilesPath in new[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
        })
        {
            var path = Path.Combine(programFilesPath, "Steam", "steamapps", "common", "SteamVR", "drivers");
            if (Directory.Exists(path))
            {
                steamVrDriverFolder = path;
                found = true;
                Console.WriteLine("SteamVR driver folder found at: " + steamVrDriverFolder);
                break;
            }
        }

        if (!found)
        {
            // Ask the user to select the folder where SteamVR is installed
            Console.WriteLine("SteamVR driver folder not found in default locations. Select the SteamVR folder manually.");
            using var folderDialog = new FolderBrowserDialog
            {
                Description = "Select the SteamVR installation folder",
                ShowNewFolderButton = false
            };
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                var selectedPath = folderDialog.SelectedPath;
                Console.WriteLine("Selected folder: " + selectedPath);
                // The user picks the SteamVR folder itself, not its drivers subfolder; picking a
                // folder without a "drivers" child ends the install.
                if (Directory.Exists(Path.Combine(selectedPath, "drivers")))
                {
                    steamVrDriverFolder = Path.Combine(selectedPath, "drivers");
                    Console.WriteLine("SteamVR driver folder found at: " + steamVrDriverFolder);
                }
                else
                {
                    Console.WriteLine("The selected folder does not contain a SteamVR driver folder. Exiting...");
                    Console.ReadKey();
                    return;
                }
            }
            else
            {
                Console.WriteLine("No folder selected. Exiting...");
                Console.ReadKey();
                return;
            }
        }

        // Check if there is an existing driver folder
        var driverFolderPath = Path.Combine(steamVrDriverFolder, driverFolderName);
        // Deleting the old folder first means the result holds only the current source files, with
        // no leftovers from an earlier install.
        if (Directory.Exists(driverFolderPath))
        {
            Console.WriteLine("WonderFitter driver folder already exists at: " + driverFolderPath);
            Console.WriteLine("Deleting existing driver folder...");
            try
            {
                Directory.Delete(driverFolderPath, true);
                Console.WriteLine("Existing driver folder deleted successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to delete existing driver folder: " + ex.Message);
                Console.ReadKey();
                return;
            }
        }

        // Create the driver folder
        try
        {
            Directory.CreateDirectory(driverFolderPath);
            Console.WriteLine("Created driver folder at: " + driverFolderPath);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Failed to create driver folder: " + ex.Message);
            Console.ReadKey();
            return;
        }

        // Copy the driver files to the SteamVR driver folder
        var sourceFolder = Path.Combine(AppContext.BaseDirectory, driverFolderName);
        try
        {
            // A recursive search includes files in subfolders; a missing source folder makes this
            // call throw, which the catch below reports.
            foreach (var file in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
            {
                // Maps the source path onto the destination, e.g.
                // "<base>\WonderFitter_m9\bin\a.dll" becomes
                // "<drivers>\WonderFitter_m9\bin\a.dll".
                var destinationPath = file.Replace(sourceFolder, driverFolderPath);
                var fileName = Path.GetFileName(file);
                // Takes everything before the last separator, i.e. the file's parent directory, so
                // nested subfolders are created before copying.
                var directory = destinationPath.Substring(0, destinationPath.LastIndexOf(Path.DirectorySeparatorChar));
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // Overwrite is allowed.
                File.Copy(file, destinationPath, true);
                Console.WriteLine("File copied: " + fileName);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Failed to copy driver files: " + ex.Message);
            Console.ReadKey();
            return;
        }

        Console.ForegroundColor = ConsoleColor.Green;
        Console.WriteLine("WonderFitter driver installed successfully!");
        Console.WriteLine("Please restart SteamVR to apply the changes.");
        Console.WriteLine("Press any key to exit...");
        // Resetting the color restores the console's default after the green success messages.
        Console.ResetColor();
        Console.ReadKey();
    }
}
