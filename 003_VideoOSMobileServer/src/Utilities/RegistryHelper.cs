namespace VideoOS.Mobile.Utilities
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Gives access to the values of a key named in full, hive included, such as
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Product".
        /// </summary>
        public static ModifyRegistry GetExplicitRegistryEntry(string keyName)
        {
            return new ModifyRegistry(keyName);
        }
    }
}
