/*
 * Lists the direct entries of one folder through the Win32 FindFirstFile and FindNextFile calls,
 * splitting them into file names and subdirectory names.
 */
using System;
using System.Windows;
using System.Windows.Interop;
namespace ZalnoVel.Common.Utils
{
    public class FileFind
    {
        /// <summary>
        /// FindFirstFile returns this sentinel when it cannot open a search, and the loop stops on
        /// it.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        public static readonly uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        /// <summary>
        /// Returns bare names rather than full paths, and drops "." and "..". A folder that cannot
        /// be searched yields two empty arrays.
        /// </summary>
        public static void GetFiles(string folderPath, out string[] outFiles, out string[] outDirs)
        {
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> dirs = new System.Collections.Generic.List<string>();

            bool found = true;
            IntPtr findHandle;

            FindData findData = new FindData();
            // The "\\*" suffix matches every entry, and findData is filled in place with the first
            // one.
            findHandle = NativeMethods.FindFirstFile(folderPath + "\\*", findData);
            while (findHandle != FileFind.INVALID_HANDLE_VALUE && found != false)
            {
                if ((findData.fileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
                {
                    if ((findData.fileName != ".") && (findData.fileName != ".."))
                    {
                        dirs.Add(findData.fileName);
                    }
                }
                else
                {
                    files.Add((findData.fileName));
                }
                // Returns false once no entries remain, which ends the loop.
                found = NativeMethods.FindNextFile(findHandle, findData);
            }

            NativeMethods.FindClose(findHandle);

            outFiles = files.ToArray();
            outDirs = dirs.ToArray();

            files.Clear();
            dirs.Clear();
        }
    }
}
