// ZalnoVelHelper - a stand-in for the program's helper ZalnoVelHelper.exe, written for this
// project. It does the job SnbConvertManager.StartConvert starts it for:
//   ZalnoVelHelper -bookconv <pipe handle> <window handle> <pdf way>
// It reads one line, the book paths each ended by ';', and "converts" the books in turn into
// privatebooks\<name>[<ext>].snb beside this exe, where UploadPrivateBook takes them from.
// Nothing is really converted: a TXT book is wrapped unchanged as the one unkeyed entry (named by
// the book's file name) of the plain package format described at the top of
// stubs/native/SnbDecoder.c; a book of any other type fails. The pdf way is not used.
// It reports as the manager expects, with messages 2034 start (wParam = book index), 2033
// progress (index, percent), 2032 done (index, 0 done or 1 failed) and 2031 all done: posted to
// the window, as on Windows; with window handle 0 it reads the list on its standard input instead
// of the pipe (Mono does not hand the pipe on to a child) and writes each message to its standard
// output as a line "msg wParam lParam", which the manager reads.
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalnoVel.Helper
{
    public static class Program
    {
        private static IntPtr window;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static int Main(string[] args)
        {
            if (args.Length < 3 || args[0] != "-bookconv")
            {
                Console.Error.WriteLine("usage: ZalnoVelHelper -bookconv <pipe handle> <window handle> <pdf way>");
                return 2;
            }
            window = new IntPtr(long.Parse(args[2]));
            Stream input = window == IntPtr.Zero ? Console.OpenStandardInput() : new AnonymousPipeClientStream(PipeDirection.In, args[1]);
            string list;
            using (StreamReader reader = new StreamReader(input))
            {
                list = reader.ReadLine() ?? string.Empty;
            }
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "privatebooks");
            Directory.CreateDirectory(folder);
            string[] books = list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < books.Length; i++)
            {
                Report(2034, i, 0);
                Report(2032, i, Convert(books[i], folder, i));
            }
            Report(2031, 0, 0);
            return 0;
        }

        /// <summary>
        /// Wraps a TXT book into its package; 0 when done, 1 when it is no TXT or cannot be read.
        /// </summary>
        private static int Convert(string book, string folder, int index)
        {
            string ext = Path.GetExtension(book);
            if (!string.Equals(ext, ".txt", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            try
            {
                string target = Path.Combine(folder, string.Format("{0}[{1}].snb", Path.GetFileNameWithoutExtension(book), ext.Trim('.')));
                byte[] name = Encoding.UTF8.GetBytes(Path.GetFileName(book));
                using (FileStream text = File.OpenRead(book))
                using (BinaryWriter package = new BinaryWriter(File.Create(target)))
                {
                    // magic, version 1, one entry: name length, name, flags 0, data length, check 0
                    package.Write(Encoding.ASCII.GetBytes("ZSNB"));
                    package.Write(1);
                    package.Write(1);
                    package.Write((ushort)name.Length);
                    package.Write(name);
                    package.Write(0);
                    package.Write((int)text.Length);
                    package.Write(0L);
                    byte[] buffer = new byte[64 * 1024];
                    int read;
                    while ((read = text.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        package.Write(buffer, 0, read);
                        Report(2033, index, (int)(text.Position * 100 / text.Length));
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private static void Report(int msg, int wParam, int lParam)
        {
            if (window == IntPtr.Zero)
            {
                Console.WriteLine("{0} {1} {2}", msg, wParam, lParam);
            }
            else
            {
                PostMessage(window, msg, new IntPtr(wParam), new IntPtr(lParam));
            }
        }
    }
}
