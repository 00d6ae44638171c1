// Stand-in for the maker's Zensaro.Common.Data.Configurations library, which no registry serves:
// settings files in plain XML, <Configuration><Parameter key="..." value="..." />...</Configuration>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zensaro.Common.Data.Configurations
{
    public interface IConfigurationAccess
    {
        string GetValue(string key);
        void SetValue<T>(string key, T value);
        bool InsertParameter(string key, string value);
        void UpdateParameter(string key, string value);
    }

    /// <summary>
    /// One shared instance per file, loaded on first use. Values set on it are written when an
    /// instance is asked for with save set to true; InsertParameter and UpdateParameter write the
    /// file at once.
    /// </summary>
    public class ConfigurationAccess : IConfigurationAccess
    {
        private static readonly Dictionary<string, ConfigurationAccess> instances =
            new Dictionary<string, ConfigurationAccess>();

        private readonly string fileName;
        private readonly XDocument document;

        private ConfigurationAccess(string fileName)
        {
            this.fileName = fileName;
            document = XDocument.Load(fileName);
        }

        public static IConfigurationAccess GetConfigurationInstance(string fileName, bool save)
        {
            string fullName = Path.GetFullPath(fileName);
            ConfigurationAccess instance;
            if (!instances.TryGetValue(fullName, out instance))
            {
                instance = new ConfigurationAccess(fullName);
                instances.Add(fullName, instance);
            }
            if (save)
            {
                instance.Save();
            }
            return instance;
        }

        public string GetValue(string key)
        {
            XElement parameter = FindParameter(key);
            if (parameter == null)
            {
                throw new KeyNotFoundException(String.Format("The key {0} is not in {1}", key, fileName));
            }
            return (string)parameter.Attribute("value");
        }

        public void SetValue<T>(string key, T value)
        {
            XElement parameter = FindParameter(key);
            if (parameter == null)
            {
                parameter = new XElement("Parameter", new XAttribute("key", key));
                document.Root.Add(parameter);
            }
            parameter.SetAttributeValue("value", Convert.ToString(value));
        }

        public bool InsertParameter(string key, string value)
        {
            if (FindParameter(key) != null)
            {
                return false;
            }
            SetValue(key, value);
            Save();
            return true;
        }

        public void UpdateParameter(string key, string value)
        {
            if (FindParameter(key) == null)
            {
                throw new KeyNotFoundException(String.Format("The key {0} is not in {1}", key, fileName));
            }
            SetValue(key, value);
            Save();
        }

        private XElement FindParameter(string key)
        {
            return document.Root.Elements("Parameter").FirstOrDefault(
                parameter => (string)parameter.Attribute("key") == key);
        }

        private void Save()
        {
            document.Save(fileName);
        }
    }
}
