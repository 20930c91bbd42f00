using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The tests that read errorLog.txt share the program's folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace smc.Tests
{
    // Runs the built program as a user does, in a fresh HOME holding the folders that the game makes.
    class SmcRun
    {
        public static string ProgramFolder = AppContext.BaseDirectory;
        public static string ErrorLog = Path.Combine(ProgramFolder, "errorLog.txt");

        public string Home = Directory.CreateTempSubdirectory("smc").FullName;
        public string Sprocket;

        public SmcRun()
        {
            Sprocket = Path.Combine(Home, "Documents", "My Games", "Sprocket");
            Directory.CreateDirectory(Path.Combine(Sprocket, "Factions", "Default", "Blueprints"));
            // It is deleted before each run so that a test reads only the log of its own run.
            File.Delete(ErrorLog);
        }

        public string Start(params string[] answers)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "SMC.dll")
            {
                WorkingDirectory = ProgramFolder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // The tests expect the program's Documents paths to resolve under this HOME.
            info.Environment["HOME"] = Home;
            info.Environment["TERM"] = "xterm";//as in a terminal: the title is centred on its width
            // Folder opening goes to a stub script. The relative path climbs out of the build
            // output folder.
            info.Environment["BROWSER"] = Path.GetFullPath(Path.Combine(ProgramFolder, "../../../../../stubs/open-folder"));

            using (Process process = Process.Start(info))
            {
                // All answers go in at once and input is closed, so a prompt past the last answer
                // reads end of input instead of waiting.
                process.StandardInput.Write(string.Join("\n", answers) + "\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                // A waiting program would hang the test, so after 60 s the process and its
                // children are killed.
                if (!output.Wait(TimeSpan.FromSeconds(60)))
                {
                    process.Kill(true);
                    Assert.Fail("The program did not end.");
                }
                return output.Result;
            }
        }

        public static int Count(string text, string part)
        {
            // Counts occurrences that do not overlap: n matches split the text into n+1 pieces.
            return text.Split(part).Length - 1;
        }
    }
}
