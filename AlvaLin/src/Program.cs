/*
 * Updates and relaunches HAN.Win. It ends any running HAN.Win process, then handles five fixed
 * file names one at a time: it downloads SourcePath from the app settings plus the name into the
 * current directory and swaps the download in for the old copy. Last, it starts HAN.Win.exe. A
 * failed download leaves that file's old copy in place and moves on to the next name.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace AlvaLin
{
    class Program
    {
        static void Main(string[] args)
        {
            /* Kill process */
            foreach (var process in Process.GetProcessesByName("HAN.Win")) {
                process.Kill();
                // Waiting for exit means the process is gone before the loop below deletes and
                // replaces its files.
                process.WaitForExit();
            }
            Console.WriteLine (@"
                $$\   $$\  $$$$$$\  $$\   $$\ 
                $$ |  $$ |$$  __$$\ $$$\  $$ |
                $$ |  $$ |$$ /  $$ |$$$$\ $$ |
                $$$$$$$$ |$$$$$$$$ |$$ $$\$$ |
                $$  __$$ |$$  __$$ |$$ \$$$$ |
                $$ |  $$ |$$ |  $$ |$$ |\$$$ |
                $$ |  $$ |$$ |  $$ |$$ | \$$ |
                \__|  \__|\__|  \__|\__|  \__|
            ");
            System.Threading.Thread.Sleep(1000);

            /* Sourcepath */
            string sourcepath = ConfigurationManager.AppSettings["SourcePath"];
            // Each name is appended directly to SourcePath, so the setting must end with a
            // separator. With a SourcePath ending in '/', the second URL ends in '/HAN.Win.exe'.
            string[] listFiles = new string[] { "MELNERAUtilities.dll", "HAN.Win.exe", "HAN.Module.dll", "HAN.Module.Win.dll", "Model.xafml" };
            foreach (string filename in listFiles)
            {
                string destinationpath = Environment.CurrentDirectory;
                string destinationfile = destinationpath + String.Format(@"\{0}", filename);

                /* Download new file */
                string url = sourcepath + filename;

                try
                {
                    
                    Console.WriteLine("Bat dau tai file " + filename);
                    Uri uri = new Uri(url);
                    using (WebClient client = new WebClient())
                    {
                        // Both settings are process-wide ServicePointManager state, so they hold
                        // for every later request, not only for this client.
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                        client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/46.0.2490.33 Safari/537.36");
                        // Downloading to a '.new' file first keeps the existing copy intact when
                        // the download throws, because the delete and move below are then skipped.
                        client.DownloadFile(uri, destinationfile + ".new");
                    }

                    /* Remove file, once the new one has come */
                    if (File.Exists(destinationfile))
                    {
                        File.Delete(destinationfile);
                    }
                    // File.Move does not overwrite an existing target, which is why the old file
                    // is deleted first.
                    File.Move(destinationfile + ".new", destinationfile);
                    Console.WriteLine("Hoan thanh tai file: " + filename);
                    Console.WriteLine("-------------------------------");
                    
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Phat sinh loi! Hay kiem tra ket noi internet.");
                    Console.WriteLine(ex);
                    Console.ReadKey();
                }
            }

            System.Threading.Thread.Sleep(3000);

            Process.Start("HAN.Win.exe");
        }
    }
}
