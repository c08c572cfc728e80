/*
 * Acts as the command-line entry point: the first argument selects /Test or /Import mode, the
 * remaining arguments are scanned for switches and one file name, and a ModuleImport is
 * constructed with what was collected. Its m_bSuccess field, read right after construction,
 * decides the process exit code, which starts at 1 and becomes 0 only on success. When required
 * inputs are missing, usage text is appended to the log file if one was named, otherwise printed
 * to the console. Either way the process waits one second and ends through Environment.Exit.
 */
using System;
using System.Text;
using System.IO;
using DalladexGuiToolkit.Utility;

namespace MiriVex
{
    class Program
    {
        static void Main(string[] args)
        {
            // Stays 1 on every path that does not build a ModuleImport reporting success,
            // including every path that prints usage.
            int exitCode = 1;
            string strUsage = "Usage:";
            string strTestLine = "  MiriVex.exe /Test moduleName.yxmd /verbose /Log=\"c:\\temp\\temp.log\"";
            string strImportLine = "  MiriVex.exe /Import FILE.yxzp /Dir=\"c:\\destination\" /Overwrite /verbose /Log=\"c:\\temp\\temp.log\"";
            string strExitCode = "Returns: 0 - Success, 1 - Errors";

            // Shared by both modes; set by /verbose and /wizard, which are matched ignoring case.
            bool bVerbose = false;
            bool bIsWizard = false;

            // The mode switch must be the very first argument; a mode word in any other position
            // falls through to the general usage branch at the end.
            if (args.Length >= 1 && String.Compare(args[0], "/Test", true) == 0)
            {
                string strFileToTest = null;
                string strLogFile = null;

                // Scans from index 0, so the mode switch itself is seen again and skipped. Any
                // argument not starting with '/' is taken as the file, so with several such
                // arguments the last one wins; unrecognized switches, such as /Dir= or /Overwrite
                // in this mode, are ignored.
                for (int i = 0; i < args.Length; i++)
                {
                    // Empty arguments are skipped so the args[i][0] check below never indexes an
                    // empty string.
                    if (String.IsNullOrEmpty(args[i]))
                        continue;

                    if (args[i][0] == '/')
                    {
                        if (String.Compare(args[i], "/Test", true) == 0)
                            continue;
                        else if (String.Compare(args[i], 0, "/Log=", 0, 5, true) == 0)
                        {
                            // The prefix test compares only the first five characters ignoring
                            // case, so /LOG=c:\a.log yields the path c:\a.log, while a bare /Log=
                            // yields an empty path.
                            strLogFile = args[i].Substring(5);
                        }
                        else if (String.Compare(args[i], "/verbose", true) == 0)
                            bVerbose = true;
                        else if (String.Compare(args[i], "/wizard", true) == 0)
                            bIsWizard = true;
                    }
                    else
                    {
                        strFileToTest = args[i];
                    }
                }

                if (strFileToTest != null)
                {
                    ModuleImport module = new ModuleImport(strFileToTest, strLogFile, bVerbose, Environment.CurrentDirectory, bIsWizard);

                    if (module.m_bSuccess)
                        exitCode = 0;
                }
                else if (strLogFile != null)
                {
                    // The true argument appends to an existing log instead of replacing it, and
                    // the text is written as UTF-16.
                    using (StreamWriter oWriter = new StreamWriter(strLogFile, true, UnicodeEncoding.Unicode))
                    {
                        oWriter.WriteLine(strUsage);
                        oWriter.WriteLine(strTestLine);
                        oWriter.WriteLine(strExitCode);
                    }
                }
                else
                {
                    Console.WriteLine(strUsage);
                    Console.WriteLine(strTestLine);
                    Console.WriteLine(strExitCode);
                }
            }
            else if (args.Length >= 1 && String.Compare(args[0], "/Import", true) == 0)
            {
                string strFileToImport = null;
                string strDestinationDir = null;
                string strLogFile = null;

                bool bOverwrite = false;

                for (int i = 0; i < args.Length; i++)
                {
                    if (String.IsNullOrEmpty(args[i]))
                        continue;

                    if (args[i][0] == '/')
                    {
                        if (String.Compare(args[i], "/Import", true) == 0)
                            continue;
                        else if (String.Compare(args[i], 0, "/Dir=", 0, 5, true) == 0)
                        {
                            strDestinationDir = args[i].Substring(5);
                        }
                        else if (String.Compare(args[i], 0, "/Log=", 0, 5, true) == 0)
                        {
                            strLogFile = args[i].Substring(5);
                        }
                        else if (String.Compare(args[i], "/Overwrite", true) == 0)
                            bOverwrite = true;
                        else if (String.Compare(args[i], "/verbose", true) == 0)
                            bVerbose = true;
                        else if (String.Compare(args[i], "/wizard", true) == 0)
                            bIsWizard = true;
                    }
                    else
                    {
                        strFileToImport = args[i];
                    }
                }

                // Both a package file and a /Dir= destination are required; missing either one
                // leads to usage output and keeps exit code 1.
                if (strFileToImport != null && strDestinationDir != null)
                {
                    ModuleImport module = new ModuleImport(strFileToImport, strDestinationDir, strLogFile, bOverwrite, bVerbose, Environment.CurrentDirectory, bIsWizard);

                    if (module.m_bSuccess)
                        exitCode = 0;
                }
                else if (strLogFile != null)
                {
                    using (StreamWriter oWriter = new StreamWriter(strLogFile, true, UnicodeEncoding.Unicode))
                    {
                        oWriter.WriteLine(strUsage);
                        oWriter.WriteLine(strImportLine);
                        oWriter.WriteLine(strExitCode);
                    }
                }
                else
                {
                    Console.WriteLine(strUsage);
                    Console.WriteLine(strImportLine);
                    Console.WriteLine(strExitCode);
                }
            }
            else
            {
                // Reached with no arguments or an unrecognized first argument, so both usage lines
                // are shown.
                Console.WriteLine(strUsage);
                Console.WriteLine(strImportLine);
                Console.WriteLine(strTestLine);
                Console.WriteLine(strExitCode);
            }

            // Delays exit by one second, then Environment.Exit ends the process with the chosen
            // exit code.
            System.Threading.Thread.Sleep(1000);
            Environment.Exit(exitCode);

            return;
        }
    }
}
