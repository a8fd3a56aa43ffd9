// Stand-in for the .NET Framework SDK's gacutil.exe, which only Windows has.
// It hands "/i <path>" to Mono's gacutil, into the GAC of the first MONO_GAC_PREFIX entry when that is set.
using System;
using System.Diagnostics;

namespace GacUtil
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || args[0] != "/i")
            {
                Console.WriteLine("Usage: gacutil.exe /i <assembly_path>");
                return 1;
            }

            string arguments = "-i \"" + args[1] + "\"";
            string prefix = Environment.GetEnvironmentVariable("MONO_GAC_PREFIX");
            if (!string.IsNullOrEmpty(prefix))
                arguments += " -root \"" + prefix.Split(':')[0] + "/lib\"";

            ProcessStartInfo startInfo = new ProcessStartInfo("gacutil", arguments);
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            Process gacutil = Process.Start(startInfo);
            string output = gacutil.StandardOutput.ReadToEnd() + gacutil.StandardError.ReadToEnd();
            gacutil.WaitForExit();

            Console.Write(gacutil.ExitCode == 0 ? "Assembly successfully added to the cache" + Environment.NewLine : output);
            return gacutil.ExitCode;
        }
    }
}
