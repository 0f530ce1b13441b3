// Stand-in for Windows' named shared memory between processes. Mono keeps a named mapping inside
// the process that made it, so the server stand-in publishes the memory named N as the file
// /dev/shm/N, and this host runs the tray in its own process (a new AppDomain, so the tray's
// entry assembly stays PriraRo.exe) and holds that file open as the named mapping N while it
// exists. Usage: SharedMemory.exe path/to/PriraRo.exe [tray]
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;

namespace SharedMemory
{
    public static class Host
    {
        public const string Name = "{DALMETORSERVER-MAPFILE-4FDE-0575-51D5AEB5BBBF}";

        private static void Main(string[] args)
        {
            HoldInBackground();
            string exe = Path.GetFullPath(args[0]);
            AppDomain domain = AppDomain.CreateDomain("PriraRo", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe) });
            domain.ExecuteAssembly(exe, args.Skip(1).ToArray());
        }

        /// <summary>
        /// Holds /dev/shm/Name as the named mapping Name while the file exists, checked every
        /// 100 ms, and lets the mapping go when the file goes.
        /// </summary>
        public static void HoldInBackground()
        {
            new Thread(Hold) { IsBackground = true }.Start();
        }

        private static void Hold()
        {
            string path = "/dev/shm/" + Name;
            MemoryMappedFile map = null;
            while (true)
            {
                bool exists = File.Exists(path);
                if (exists && map == null)
                {
                    try
                    {
                        FileStream file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                        map = MemoryMappedFile.CreateFromFile(file, Name, 4096, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, false);
                    }
                    catch (IOException)
                    {
                        // gone again before it could be opened
                    }
                }
                else if (!exists && map != null)
                {
                    map.Dispose();
                    map = null;
                }

                Thread.Sleep(100);
            }
        }
    }
}
