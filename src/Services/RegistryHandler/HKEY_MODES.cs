/*
 * Names the five registry root keys with its own numbers, 0 to 4, which differ from the values of
 * Microsoft.Win32.RegistryHive, so the two do not convert by a numeric cast.
 */
using Microsoft.Win32;

namespace ViewerUI.Services.RegistryHandler
{
    public enum HKEY_MODES
    {
        HKEY_CLASSES_ROOT = 0,
        HKEY_CURRENT_USER = 1,
        HKEY_LOCAL_MACHINE = 2,
        HKEY_USERS = 3,
        HKEY_CURRENT_CONFIG = 4,
    }
}
