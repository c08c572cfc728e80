// Stand-in for the host toolkit's ModuleImport class, which can't be had here: a module is tested
// by loading it as XML, and a package is imported by extracting it as a zip archive.
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace DalladexGuiToolkit.Utility
{
    /// <summary>
    /// Tests a module or imports a package, and tells the caller whether it succeeded.
    /// </summary>
    public class ModuleImport
    {
        public bool m_bSuccess = false;

        private string m_strLogFile;
        private bool m_bVerbose;

        // Tests a module: it passes when the file exists and loads as an XML document. The wizard
        // flag is taken and changes nothing, as the host's wizard has no stand-in here.
        public ModuleImport(string strFileToTest, string strLogFile, bool bVerbose, string strCurrentDir, bool bIsWizard)
        {
            m_strLogFile = strLogFile;
            m_bVerbose = bVerbose;

            string strPath = Path.Combine(strCurrentDir, strFileToTest);
            try
            {
                Report("Testing " + strPath, false);
                XmlDocument oDocument = new XmlDocument();
                oDocument.Load(strPath);
                Report("Module is sound: " + strPath, false);
                m_bSuccess = true;
            }
            catch (Exception e)
            {
                Report("Error testing " + strPath + ": " + e.Message, true);
            }
        }

        // Imports a package: every entry of the zip archive is extracted under the destination,
        // which is created where missing. A file already there is replaced only when overwrite is
        // set; otherwise the import fails and the error names that file.
        public ModuleImport(string strFileToImport, string strDestinationDir, string strLogFile, bool bOverwrite, bool bVerbose, string strCurrentDir, bool bIsWizard)
        {
            m_strLogFile = strLogFile;
            m_bVerbose = bVerbose;

            string strPath = Path.Combine(strCurrentDir, strFileToImport);
            string strDestination = Path.Combine(strCurrentDir, strDestinationDir);
            try
            {
                Report("Importing " + strPath + " into " + strDestination, false);
                ZipFile.ExtractToDirectory(strPath, strDestination, bOverwrite);
                Report("Package imported: " + strPath, false);
                m_bSuccess = true;
            }
            catch (Exception e)
            {
                Report("Error importing " + strPath + ": " + e.Message, true);
            }
        }

        // Errors are always written and progress only when verbose: appended in UTF-16 to the log
        // file when one is given, as Program writes its usage there, else to the console.
        private void Report(string strLine, bool bError)
        {
            if (!bError && !m_bVerbose)
                return;

            if (m_strLogFile != null)
            {
                using (StreamWriter oWriter = new StreamWriter(m_strLogFile, true, UnicodeEncoding.Unicode))
                {
                    oWriter.WriteLine(strLine);
                }
            }
            else
                Console.WriteLine(strLine);
        }
    }
}
