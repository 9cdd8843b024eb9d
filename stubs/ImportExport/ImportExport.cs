// Stand-in for ImportExport.exe, the outside program that Export.ExportToFile runs for a ".db" export:
//     ImportExport.exe "<database of the program>" "<SQLite file>" "<program subtitle>"
// The real program writes the program's database (of any engine) to the SQLite file. This stand-in handles the
// engine used here, SQLite: it copies the database file to the given file. A database of another engine is refused.
// Exit code 0 when written, -1 on error (255 on Linux; Export treats an exit code other than 0 as an error).
// The build puts ImportExport.exe next to each program (001_GalnevexWinForms/Program.targets), where Export starts it.
using System;
using System.IO;
using System.Text;

namespace ImportExport
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                byte[] header = new byte[15];
                using (FileStream fileStream = new FileStream(args[0], FileMode.Open, FileAccess.Read))
                {
                    fileStream.Read(header, 0, header.Length);
                }
                if (Encoding.ASCII.GetString(header) != "SQLite format 3")
                {
                    Console.Error.WriteLine("ImportExport: " + args[0] + " is not an SQLite database.");
                    return -1;
                }

                File.Copy(args[0], args[1], true);
                return 0;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("ImportExport: " + exception.Message);
                return -1;
            }
        }
    }
}
