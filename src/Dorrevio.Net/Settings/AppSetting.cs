/*
 * Reads keys from the YAML appSetting section; YamlConfManager.LoadYamlConfiguration must run
 * first.
 */
using Dorrevio.Net.Utility;

namespace Dorrevio.Net.Settings
{
    public class AppSetting
    {
        public static readonly AppSetting Settings = new AppSetting();

        public string this[string name] => YamlConfManager.GetScalarValue("appSetting", name);
    }
}
