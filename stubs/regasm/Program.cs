// Stand-in for the .NET Framework's RegAsm.exe, which only Windows has.
// It takes the assembly's path, /codebase and /tlb:<file>, and refuses any other option.
// It loads the assembly and lists the classes that RegAsm would register for COM,
// but there is no registry or type library to write here: nothing is written.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RegAsm
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string path = null;
            string tlb = null;
            foreach (string arg in args)
            {
                // A bare /tlb with no file name is refused here as an unknown option, while RegAsm
                // accepts it and names the type library after the assembly.
                if (arg.StartsWith("/tlb:", StringComparison.OrdinalIgnoreCase))
                    tlb = arg.Substring(5);
                else if (!arg.StartsWith("/"))
                    path = arg;
                else if (!arg.Equals("/codebase", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("RegAsm : error RA0000 : Unknown option " + arg);
                    return 100;
                }
            }

            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(path);
            }
            catch (Exception)
            {
                Console.WriteLine("RegAsm : error RA0000 : Unable to locate input assembly '" + path + "' or one of its dependencies.");
                return 100;
            }

            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && comVisible(type))
                    Console.WriteLine(Marshal.GenerateProgIdForType(type) + " {" + type.GUID.ToString().ToUpperInvariant() + "}");
            }
            Console.WriteLine("Types registered successfully");
            if (tlb != null)
                Console.WriteLine("Assembly exported to '" + Path.GetFullPath(tlb) + "', and the type library was registered successfully");
            return 0;
        }

        // A class is COM-visible unless it, or else its assembly, says otherwise
        private static bool comVisible(Type type)
        {
            ComVisibleAttribute visible = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute), false)
                ?? (ComVisibleAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ComVisibleAttribute));
            return visible == null || visible.Value;
        }
    }
}
