/*
 * Reads a registry root key and an output file path from the command line, then passes both to
 * RegistryToXmlConverter and runs CreateVersion2Xml. If no path is given, it prints usage and
 * exits. WriteEntry and WriteResult build one console status line: WriteEntry writes padded text
 * without a newline, and WriteResult ends that line with a colored bracketed tag.
 */
using System;
using System.Linq;

namespace VFRegistryToXml2Converter
{
    class Program
    {
        public enum EntryE
        {
            Ok,
            Fail
        }

        static void Main(string[] args)
        {
            Console.ForegroundColor = ConsoleColor.Blue;
            Console.WriteLine("==================================================");
            Console.WriteLine("|TelbeRen Registry to XML2 setting file converter|");
            Console.WriteLine("|------------------------------------------------|");
            Console.WriteLine("|            Version: 1.0 (2010-07-07)           |");
            Console.WriteLine("==================================================");
            Console.ResetColor();

            string rootRegistryKey = @"SOFTWARE\TelbeRen\ValiFrame";
            string xmlFilePath = "";

            for(int i=0;i<args.Length;i++)
            {
                // Matching is case-insensitive and by substring, so "-rk" or "/RK" both work. The
                // "rk" test runs first, so an argument containing both words counts as the key. A
                // flag given as the last argument has no value and is ignored, and i++ skips the
                // value just consumed.
                if(args[i].ToLower().Contains("rk") && i+1 != args.Length)
                {
                    rootRegistryKey = args[i+1];
                    i++;
                }
                else if(args[i].ToLower().Contains("path") && i+1 != args.Length)
                {
                    xmlFilePath = args[i+1];
                    i++;
                }
            }

            // Only the path is required, because the registry key has a default.
            if(xmlFilePath == "")
            {
                DisplayUsage();
                return;
            }
            RegistryToXmlConverter converter = new RegistryToXmlConverter(rootRegistryKey, xmlFilePath);
            converter.CreateVersion2Xml();
        }

        static void DisplayUsage()
        {
            Console.WriteLine("Use VFRegistryToXml2Converter.exe with the following paramters:");
            Console.WriteLine("[-rk RegistryRootKey (e.g. 'Software\\TelbeRen\\ValiFrame')]");
            Console.WriteLine("-path pathToSettingFile (e.g. 'C:\\Program Data\\TelbeRen\\ValiFrame\\Settings\\Hdmi.vset')");
        }

        public static void WriteEntry(string entry)
        {
            // The padding leaves 10 columns for the result tag, and Math.Max keeps it at zero or
            // more in narrow windows. Redirected output is not padded and does not read the window
            // width.
            Console.Write(entry.PadRight(Console.IsOutputRedirected ? 0 : Math.Max(Console.WindowWidth-10, 0), ' '));
        }

        public static void WriteResult(EntryE type)
        {
            Console.Write("[");
            switch(type)
            {
                case EntryE.Ok:
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.Write("OK");
                    break;
                case EntryE.Fail:
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Write("FAIL");
                    break;
            }
            // The color is reset before the closing bracket, so only OK or FAIL is colored.
            Console.ResetColor();
            Console.WriteLine("]");
        }
    }
}
