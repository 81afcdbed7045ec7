using Microsoft.Win32;

namespace VideoOS.Mobile.Utilities
{
    /// <summary>
    /// The values of one registry key, named in full.
    /// </summary>
    public class ModifyRegistry
    {
        private readonly string _keyName;

        public ModifyRegistry(string keyName)
        {
            _keyName = keyName;
        }

        /// <summary>
        /// Returns the value as text, or null where the key or the value is missing.
        /// </summary>
        public string Read(string name)
        {
            object value = Registry.GetValue(_keyName, name, null);
            return value == null ? null : value.ToString();
        }
    }
}
