/*
 * Gives each test its own temporary folder, runs programs with it as working directory and reads
 * back the files they write there. Relative names returned by Write and passed as arguments
 * therefore resolve to the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace CrmTools.Tests
{
    // Runs a built program under mono, as a user would, in a fresh working directory.
    public class ProgramRun
    {
        /// <summary>
        /// A new GUID per instance keeps runs from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public int ExitCode;

        public ProgramRun()
        {
            Directory.CreateDirectory(Folder);
        }

        public string Start(string program, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program);
            // Arguments are joined with spaces unquoted, so callers quote any that contain spaces.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + String.Join(" ", args));
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // child while the test waits.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
                return output;
            }
        }

        public string Write(string fileName, string text)
        {
            File.WriteAllText(Path.Combine(Folder, fileName), text);
            return fileName;
        }

        public string Read(string fileName)
        {
            string path = Path.Combine(Folder, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public XmlDocument Organization(string name)
        {
            XmlDocument organization = new XmlDocument();
            // Load throws if the program wrote no such file.
            organization.Load(Path.Combine(Folder, name + ".xml"));
            return organization;
        }
    }
}
