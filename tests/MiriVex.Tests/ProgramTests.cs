/*
 * Runs the built MiriVex as a separate dotnet process and checks its exit code, the files it
 * leaves and what it prints or logs. Each test gets its own temp folder as the working directory,
 * so relative arguments such as "pkg.yxzp" or "/Dir=out" resolve there. Dispose deletes the folder
 * afterwards. The log is read as UTF-16 because that is how MiriVex appends to it.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using Xunit;

namespace MiriVex.Tests
{
    /// <summary>
    /// Runs the built MiriVex.dll as a process in a fresh temp folder, since Main ends in
    /// Environment.Exit.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this initializer gives each test an empty
        /// folder.
        /// </summary>
        private string m_strDir = Directory.CreateTempSubdirectory("mirivex").FullName;

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        // Starts MiriVex in the temp folder and returns its exit code and standard output.
        private int Run(out string strOutput, params string[] args)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo("dotnet") { WorkingDirectory = m_strDir, RedirectStandardOutput = true };
            oInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MiriVex.dll"));
            foreach (string strArg in args)
                oInfo.ArgumentList.Add(strArg);

            using (Process oProcess = Process.Start(oInfo))
            {
                // Reading all output before WaitForExit keeps a full output pipe from blocking the
                // child while the test waits on it.
                strOutput = oProcess.StandardOutput.ReadToEnd();
                oProcess.WaitForExit();
                return oProcess.ExitCode;
            }
        }

        private string ReadLog()
        {
            return File.ReadAllText(Path.Combine(m_strDir, "run.log"), Encoding.Unicode);
        }

        [Fact]
        public void ImportExtractsPackageAndReplacesFilesOnlyWithOverwrite()
        {
            Directory.CreateDirectory(Path.Combine(m_strDir, "pkg", "sub"));
            File.WriteAllText(Path.Combine(m_strDir, "pkg", "a.txt"), "first");
            File.WriteAllText(Path.Combine(m_strDir, "pkg", "sub", "b.txt"), "second");
            ZipFile.CreateFromDirectory(Path.Combine(m_strDir, "pkg"), Path.Combine(m_strDir, "pkg.yxzp"));
            string strA = Path.Combine(m_strDir, "out", "a.txt");

            // The out folder does not exist yet, so this also checks that the import creates it.
            Assert.Equal(0, Run(out _, "/Import", "pkg.yxzp", "/Dir=out"));
            Assert.Equal("first", File.ReadAllText(strA));
            Assert.Equal("second", File.ReadAllText(Path.Combine(m_strDir, "out", "sub", "b.txt")));

            // Only a.txt is left in the way, so the failed import must name it.
            File.Delete(Path.Combine(m_strDir, "out", "sub", "b.txt"));
            File.WriteAllText(strA, "changed");
            // Without /Overwrite, exit code 1 and the unchanged "changed" text show that nothing
            // in the way was replaced.
            Assert.Equal(1, Run(out _, "/Import", "pkg.yxzp", "/Dir=out", "/Log=run.log"));
            Assert.Contains(strA, ReadLog());
            Assert.Equal("changed", File.ReadAllText(strA));

            // With /Overwrite the same import succeeds and a.txt holds "first" again.
            Assert.Equal(0, Run(out _, "/Import", "pkg.yxzp", "/Dir=out", "/Overwrite"));
            Assert.Equal("first", File.ReadAllText(strA));
        }

        [Fact]
        public void TestPassesOnlyWellFormedModule()
        {
            File.WriteAllText(Path.Combine(m_strDir, "good.yxmd"), "<Module><Node /></Module>");
            // The Node element is never closed, so loading this file as XML fails and the test
            // must exit with 1.
            File.WriteAllText(Path.Combine(m_strDir, "bad.yxmd"), "<Module><Node></Module>");

            Assert.Equal(0, Run(out _, "/Test", "good.yxmd", "/verbose"));
            Assert.Equal(1, Run(out _, "/Test", "bad.yxmd"));
        }

        [Fact]
        public void UsageIsAppendedToLogOrPrinted()
        {
            string strOutput;

            // With /Log given, the usage text is expected in the log file.
            Assert.Equal(1, Run(out _, "/Import", "pkg.yxzp", "/Log=run.log"));
            Assert.Contains("MiriVex.exe /Import FILE.yxzp", ReadLog());

            // With no arguments at all, the usage text is expected on standard output and lists
            // both commands.
            Assert.Equal(1, Run(out strOutput));
            Assert.Contains("MiriVex.exe /Import FILE.yxzp", strOutput);
            Assert.Contains("MiriVex.exe /Test moduleName.yxmd", strOutput);
        }
    }
}
