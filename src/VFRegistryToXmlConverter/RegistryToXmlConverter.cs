using System;
using System.Xml;
using Microsoft.Win32;

namespace VFRegistryToXml2Converter
{
    public class RegistryToXmlConverter
    {
        private XmlTextWriter m_XmlWriter;
        private string m_RegistryRootKey = "";
        private string m_XmlFilePath = "";

        public RegistryToXmlConverter(string registryRootKey, string xmlFilePath)
        {
            m_RegistryRootKey = registryRootKey;
            m_XmlFilePath = xmlFilePath;
            Console.WriteLine(string.Format("Converting content of '{0}' to file '{1}' ...", registryRootKey, xmlFilePath));
        }

        public void CreateVersion2Xml()
        {
            // Opened read-only under HKEY_LOCAL_MACHINE; null means the key does not exist.
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(m_RegistryRootKey);
            if(rootKey == null)
            {
                Program.WriteEntry("Opening registry key '" + m_RegistryRootKey + "'");
                Program.WriteResult(Program.EntryE.Fail);
                // Fails before the writer is created, so no file is written.
                Environment.ExitCode = 1;
                return;
            }
            // A null encoding writes UTF-8, and an existing file is overwritten.
            m_XmlWriter = new XmlTextWriter(m_XmlFilePath, null);
            m_XmlWriter.Formatting = Formatting.Indented;
            m_XmlWriter.WriteStartDocument();
            m_XmlWriter.WriteComment("Setting file created with RegistryToXmlConverter " + DateTime.Now);

            // The top folder is always named "ValiFrame", whatever root key was given.
            ConvertRegistryToXml2(rootKey, "ValiFrame");

            m_XmlWriter.WriteEndDocument();
            m_XmlWriter.Close();
            Console.WriteLine("Finished!");
        }

        /// <summary>
        /// Recursive: each key becomes a Folder holding its values first, then its subkeys, closed
        /// at the end.
        /// </summary>
        private void ConvertRegistryToXml2(RegistryKey key, string currentKeyName)
        {
            m_XmlWriter.WriteStartElement("Folder");
            m_XmlWriter.WriteAttributeString("name", currentKeyName);
            Program.WriteEntry("Converting folder '" + currentKeyName + "'");
            Program.WriteResult(Program.EntryE.Ok);

            string[] propertyNames = key.GetValueNames();
            foreach (string propertyName in propertyNames)
            {
                Program.WriteEntry("Converting property '" + propertyName + "'");
                m_XmlWriter.WriteStartElement("Property");
                m_XmlWriter.WriteElementString("Name", propertyName);
                object value = key.GetValue(propertyName);
                if(value is string[])
                {
                    // Multi-string values become one line per entry.
                    value = string.Join(Environment.NewLine, (string[])value);
                }
                else if(value is byte[])
                {
                    // Binary values become dash-separated hex pairs, e.g. {0x0A, 0xFF} gives
                    // "0A-FF".
                    value = BitConverter.ToString((byte[])value);
                }
                m_XmlWriter.WriteElementString("Value", value.ToString());
                m_XmlWriter.WriteEndElement();
                Program.WriteResult(Program.EntryE.Ok);
            }

            string[] keyNames = key.GetSubKeyNames();
            foreach (string keyName in keyNames)
            {
                ConvertRegistryToXml2(key.OpenSubKey(keyName), keyName);
            }

            m_XmlWriter.WriteEndElement();
        }
    }
}
