// Update - a stand-in for the program's installer Update.exe, written for this project; the
// installer is a program of its own and is not rebuilt. The update window copies it to the
// temporary folder and starts it there, then ends the program:
//   zalnovel_update.exe -L "<downloaded package>"
// This one unpacks the zip package into its working folder, over what is there, and exits
// (0 done, 1 no package given or the package could not be read).
using System;
using System.IO;
using System.IO.Compression;

namespace ZalnoVel.Update
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "-L");
            if (at < 0 || at + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: Update -L <package>");
                return 1;
            }
            try
            {
                using (ZipArchive package = ZipFile.OpenRead(args[at + 1]))
                {
                    foreach (ZipArchiveEntry entry in package.Entries)
                    {
                        string target = Path.Combine(Directory.GetCurrentDirectory(), entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(target, true);
                        }
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
