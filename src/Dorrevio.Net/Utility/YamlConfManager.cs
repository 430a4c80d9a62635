/*
 * Loads the first YAML document of a file as a mapping into a static root, which GetScalarValue
 * then reads by section and key; loading must come first.
 */
using System.IO;
using YamlDotNet.RepresentationModel;

namespace Dorrevio.Net.Utility
{
    public static class YamlConfManager
    {
        private static YamlMappingNode _mRoot;

        public static YamlMappingNode LoadYamlConfiguration(string path)
        {
            using var reader = new StreamReader(path);
            var yaml = new YamlStream();
            yaml.Load(reader);
            _mRoot = (YamlMappingNode)yaml.Documents[0].RootNode;
            return _mRoot;
        }

        public static string GetScalarValue(string section, string key)
        {
            // A missing section or key, or a value that isn't a scalar, throws.
            return ((YamlScalarNode)_mRoot[section][key]).Value;
        }
    }
}
