using System;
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
            string command = args.Length > 0 ? args[0] : "";

            if (command == "saveImageInNewFormat" && args.Length == 4)
                Console.WriteLine(utils.saveImageInNewFormat(args[1], args[2], int.Parse(args[3])));
            else if (command == "resizeImage" && args.Length == 5)
                Console.WriteLine(utils.resizeImage(args[1], args[2], int.Parse(args[3]), int.Parse(args[4])));
            else if (command == "resizeImagePercentage" && args.Length == 4)
                Console.WriteLine(utils.resizeImagePercentage(args[1], args[2], float.Parse(args[3], CultureInfo.InvariantCulture)));
            else if (command == "convertWordHTML" && args.Length == 3)
                Console.WriteLine(utils.convertWordHTML(args[1], args[2]));
            else
            {
                Console.WriteLine("usage: NavisionUtils.Example.exe saveImageInNewFormat <file> <destination> <quality> | resizeImage <file> <destination> <width> <height> | resizeImagePercentage <file> <destination> <percent> | convertWordHTML <wordFile> <htmlFile>");
                return 1;
            }
            return 0;
        }
    }
}
