/*
 * Runs as a setup custom action. On install it registers the library for COM along with its type
 * library, then adds it to the global assembly cache; it does this by launching two command-line
 * tools from the target directory and checking what they print. On uninstall it removes the COM
 * registration of the assembly that contains this class. Any failure in either direction surfaces
 * as an InstallException, which makes the setup roll back.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;

namespace NavisionUtils
{
    /// <summary>
    /// Installer class
    /// </summary>
    [RunInstaller(true)]
    public class NavisionUtilsInstaller : Installer
    {
        private IContainer components;

        public NavisionUtilsInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Installs the assembly in GAC
        /// </summary>
        /// <param name="stateSaver">State saver</param>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Installation logic
                base.Install(stateSaver);

                // Save target directory
                string targetDir = Context.Parameters["DP_TargetDir"].ToString();
                // The target directory goes into the saved state so that later uninstall or
                // rollback calls receive the same value.
                stateSaver.Add("TargetDir", targetDir);

                /* Commands */
                // Regasm
                string cmd1 = targetDir + "regasm.exe";
                // Paths are built by plain concatenation, so DP_TargetDir must end with a
                // separator: "C:\Tools\" gives "C:\Tools\regasm.exe". The DLL and TLB names here
                // are relative, which is why the working directory below is set to the target
                // directory.
                string args1 = "\"" + "Alsavan.Navision.Utils.dll" + "\" /codebase /tlb:\"" + "Alsavan.Navision.Utils.tlb" + "\"";
                ProcessStartInfo startinfo = new ProcessStartInfo(cmd1, args1);
                startinfo.WorkingDirectory = targetDir;
                // Output is redirected so the success text can be checked, and UseShellExecute has
                // to be false for redirection to work.
                startinfo.RedirectStandardOutput = true;
                startinfo.UseShellExecute = false;
                startinfo.CreateNoWindow = true;
                Process prc = new Process();
                prc.StartInfo = startinfo;
                prc.Start();
                // The output is read to its end before WaitForExit, so the tool cannot block on a
                // full output pipe while this process waits for it to exit.
                string result1 = prc.StandardOutput.ReadToEnd();
                prc.WaitForExit();
                prc.Dispose();

                /* Validate result */
                if (!result1.Contains("type library was registered successfully"))
                    throw new InstallException("Failed registering the Alsavan Navision Utils DLL in the Assembly");
                
                // Gacutil
                string cmd2 = targetDir + "gacutil.exe";
                // Unlike the regasm call, this one passes the full DLL path and sets no working
                // directory.
                string args2 = "/i \"" + targetDir + "Alsavan.Navision.Utils.dll" + "\"";
                ProcessStartInfo startinfo2 = new ProcessStartInfo(cmd2, args2);
                startinfo2.RedirectStandardOutput = true;
                startinfo2.UseShellExecute = false;
                startinfo2.CreateNoWindow = true;
                Process prc2 = new Process();
                prc2.StartInfo = startinfo2;
                prc2.Start();
                string result2 = prc2.StandardOutput.ReadToEnd();
                prc2.WaitForExit();
                prc2.Dispose();

                /* Validate result */
                if (!result2.Contains("Assembly successfully added to the cache"))
                    throw new InstallException("Failed installing the Alsavan Navision Utils DLL in the GAC");
            }
            catch
            {
                // Every exception from the try block is replaced by this single message. That
                // includes the two specific InstallExceptions above and the NullReferenceException
                // from a missing DP_TargetDir parameter.
                throw new InstallException("Failed to install the Alsavan Navision Utils DLL");
            }
        }

        /// <summary>
        /// Unregisters the assembly
        /// </summary>
        /// <param name="savedState">Saved state values</param>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // Unintallation logic
                base.Uninstall(savedState);

                // Unregister assembly
                RegistrationServices rs = new RegistrationServices();
                // Removes the COM registration of the assembly that defines this installer class,
                // using in-process registration services rather than a command-line tool.
                rs.UnregisterAssembly(this.GetType().Assembly);
            }
            catch
            {
                throw new InstallException("Failed to uninstall the Alsavan Navision Utils DLL");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases when disposing is true.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
