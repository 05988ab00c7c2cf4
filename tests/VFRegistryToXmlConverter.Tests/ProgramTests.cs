/*
 * Tests the converter by running its entry point in-process and capturing console output. One test
 * checks that the usage text appears, and no conversion starts, when the setting file path is
 * absent. The other builds a uniquely named key tree under HKLM, converts it and checks the XML
 * with XPath. It then checks that a run on a missing key prints a failure, sets exit code 1 and
 * leaves the file unchanged.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace VFRegistryToXml2Converter.Tests
{
    // One class: the tests swap Console.Out and must not run in parallel.
    public class ProgramTests
    {
        /// <summary>
        /// Runs the program with args and returns everything it printed; Console.Out is restored in
        /// finally even if the entry point throws.
        /// </summary>
        private static string Run(params string[] args)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Wrapping args in object[] makes it the single string[] parameter; passed bare,
                // the array would be spread into separate arguments.
                typeof(RegistryToXmlConverter).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        [Fact]
        public void MissingPathPrintsUsage()
        {
            // The second case gives "-path" as the last token with no value after it.
            foreach (string output in new[] { Run(), Run("-rk", @"SOFTWARE\TelbeRen\ValiFrame", "-path") })
            {
                Assert.Contains("-path pathToSettingFile", output);
                Assert.DoesNotContain("Converting", output);
            }
        }

        [Fact]
        public void ConvertWritesTheKeyTreeToTheSettingFile()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run uses a fresh key.
            string key = @"SOFTWARE\TelbeRen\Test" + Guid.NewGuid().ToString("N");
            string file = Path.GetTempFileName();
            try
            {
                using (RegistryKey rootKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    rootKey.SetValue("Version", "2.1");
                    using (RegistryKey hdmi = rootKey.CreateSubKey("hdmi"))
                    {
                        hdmi.SetValue("Channels", 4, RegistryValueKind.DWord);
                        hdmi.SetValue("Modes", new[] { "720p", "1080i" }, RegistryValueKind.MultiString);
                        hdmi.SetValue("Key", new byte[] { 1, 0xAB }, RegistryValueKind.Binary);
                        using (RegistryKey limits = hdmi.CreateSubKey("limits"))
                        {
                            limits.SetValue("Rule", "a<b & c");
                        }
                    }
                }

                string output = Run("-rk", key, "-path", file);

                XmlDocument document = new XmlDocument();
                document.Load(file);
                XmlElement root = document.DocumentElement;
                Assert.Equal("ValiFrame", root.GetAttribute("name"));
                // Properties are matched by the text of their Name child, and the value is read
                // from the Value child.
                Assert.Equal("2.1", root.SelectSingleNode("Property[Name='Version']/Value").InnerText);
                Assert.Equal("4", root.SelectSingleNode("Folder[@name='hdmi']/Property[Name='Channels']/Value").InnerText);
                // InnerText returns the unescaped text, so this checks that '<' and '&' round-trip
                // through the XML.
                Assert.Equal("a<b & c", root.SelectSingleNode("Folder[@name='hdmi']/Folder[@name='limits']/Property[Name='Rule']/Value").InnerText);
                // Multi-string values are expected joined with "\n".
                Assert.Equal("720p\n1080i", root.SelectSingleNode("Folder[@name='hdmi']/Property[Name='Modes']/Value").InnerText);
                // Bytes 1 and 0xAB are expected as uppercase hex pairs joined by '-', giving
                // "01-AB".
                Assert.Equal("01-AB", root.SelectSingleNode("Folder[@name='hdmi']/Property[Name='Key']/Value").InnerText);
                Assert.Contains("Finished!", output);

                // A missing root key fails and leaves the setting file as it was.
                string written = File.ReadAllText(file);
                Assert.Contains("[FAIL]", Run("-rk", key + @"\Missing", "-path", file));
                Assert.Equal(1, Environment.ExitCode);
                Assert.Equal(written, File.ReadAllText(file));
            }
            finally
            {
                // ExitCode is process-wide, so it is reset to keep the failing run from affecting
                // the test host; false lets the delete skip a missing key.
                Environment.ExitCode = 0;
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
                File.Delete(file);
            }
        }
    }
}
