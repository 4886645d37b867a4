/*
 * Lists the configuration actions None, Load, Store, Reload and Reset as byte-backed enum values.
 */
using System.Windows;

namespace dalnetix.Core
{
    public enum ConfigurationAction : byte
    {
        None,
        Load,
        Store,
        Reload,
        Reset
    }
}
