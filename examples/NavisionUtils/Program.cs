/*
 * Runs one NavisionUtils operation picked by the first command-line argument and prints its
 * result, or runs the NavisionUtils installer for install and uninstall. Each verb matches only
 * with its exact argument count, the verb included. Any other input prints the usage text and
 * exits with 1. The process exits with 0 after a utility call, and with the installer's result for
 * install and uninstall.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Globalization;

namespace Alsavan.Navision.Example
{
    /// <summary>
    /// Does Navision's part: calls the NavisionUtils method named by the first argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            NavisionUtils.NavisionUtilsInterface utils = new NavisionUtils.NavisionUtils();
            // With no arguments the command is empty, matches no verb and falls through to the
            // usage text.
            string command = args.Length > 0 ? args[0] : "";

            if (command == "saveImageInNewFormat" && args.Length == 4)
                Console.WriteLine(utils.saveImageInNewFormat(args[1], args[2], int.Parse(args[3])));
            else if (command == "resizeImage" && args.Length == 5)
                Console.WriteLine(utils.resizeImage(args[1], args[2], int.Parse(args[3]), int.Parse(args[4])));
            else if (command == "resizeImagePercentage" && args.Length == 4)
                Console.WriteLine(utils.resizeImagePercentage(args[1], args[2], float.Parse(args[3], CultureInfo.InvariantCulture)));
            else if (command == "convertWordHTML" && args.Length == 3)
                Console.WriteLine(utils.convertWordHTML(args[1], args[2]));
            else if ((command == "install" || command == "uninstall") && args.Length == 2)
                return install(command == "install", args[1]);
            else
            {
                Console.WriteLine("usage: NavisionUtils.Example.exe saveImageInNewFormat <file> <destination> <quality> | resizeImage <file> <destination> <width> <height> | resizeImagePercentage <file> <destination> <percent> | convertWordHTML <wordFile> <htmlFile> | install <targetDir> | uninstall <targetDir>");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Does InstallUtil's part: hands the target folder to the installer and runs it.
        /// </summary>
        /// <param name="install">True to install, false to uninstall.</param>
        /// <param name="targetDir">Install folder, ending in a path separator.</param>
        /// <returns>Returns 0 if the installer succeeded, otherwise 1.</returns>
        private static int install(bool install, string targetDir)
        {
            NavisionUtils.NavisionUtilsInstaller installer = new NavisionUtils.NavisionUtilsInstaller();
            // A new InstallContext starts with empty Parameters, so the target folder is the only
            // parameter the installer receives.
            installer.Context = new InstallContext();
            installer.Context.Parameters["DP_TargetDir"] = targetDir;
            try
            {
                if (install)
                {
                    Hashtable state = new Hashtable();
                    installer.Install(state);
                    // A key the installer did not store reads as null from the Hashtable and
                    // prints as nothing after the text.
                    Console.WriteLine("Installed in " + state["TargetDir"]);
                }
                else
                {
                    // No saved state is passed, so uninstall has only the context's target folder
                    // to go on.
                    installer.Uninstall(null);
                    Console.WriteLine("Uninstalled");
                }
            }
            catch (InstallException ex)
            {
                // Only InstallException is caught and turned into exit code 1; other exceptions
                // end the process.
                Console.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
