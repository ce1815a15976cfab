/*
 * Reads, writes and deletes registry data below one subkey path in a root hive chosen at
 * construction. Each operation opens the path with CreateSubKey, which creates it when missing,
 * acts on it, and disposes it at the end of a using block. Reads hand back the value through an
 * out parameter, while writes and deletes return a bool, and every failure is logged with null or
 * false as the result. An unrecognised hive turns off all four operations for the object's
 * lifetime.
 */
using System;
using Microsoft.Win32;

namespace ViewerUI.Services.RegistryHandler
{
    public class RegistryHandler
    {
        #region Private Properties

        private string KeyPath { get; set; }
        private RegistryKey RegistryKey { get; set; }

        #endregion Private Properties

        #region Constructor

        /// <summary>
        /// Because the field is readonly, only the constructor can clear it. It is cleared just for
        /// an HKEY_MODES value with no case below, and every public method checks it first.
        /// </summary>
        private readonly bool CanWeDoRegistryOperations = true;

        public RegistryHandler(string KeyPath, HKEY_MODES HKEY_MODE)
        {
            try
            {
                this.KeyPath = KeyPath;
                // Picks one of the static root keys from Microsoft.Win32.Registry; these roots are
                // never disposed here, only the subkeys opened from them.
                switch (HKEY_MODE)
                {
                    case HKEY_MODES.HKEY_CLASSES_ROOT:
                        RegistryKey = Registry.ClassesRoot;
                        break;

                    case HKEY_MODES.HKEY_CURRENT_USER:
                        RegistryKey = Registry.CurrentUser;
                        break;

                    case HKEY_MODES.HKEY_LOCAL_MACHINE:
                        RegistryKey = Registry.LocalMachine;
                        break;

                    case HKEY_MODES.HKEY_USERS:
                        RegistryKey = Registry.Users;
                        break;

                    case HKEY_MODES.HKEY_CURRENT_CONFIG:
                        RegistryKey = Registry.CurrentConfig;
                        break;

                    // RegistryKey stays null in this branch, and the flag cleared here keeps every
                    // method from reaching it.
                    default:
                        CanWeDoRegistryOperations = false;
                        ViewerUI.Services.Logging.Logger.Error($"Invalid HKEY_MODE:{HKEY_MODE}");
                        break;
                }
            }
            catch (Exception ex)
            {
                ViewerUI.Services.Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        #endregion Constructor

        #region Public Methods

        public void GetDataFromRegistry(string DataName, out object? Data)
        {
            try
            {
                if (CanWeDoRegistryOperations)
                {
                    // CreateSubKey opens the key for writing and creates any missing part of the
                    // path. Even a read therefore needs write access and leaves the path behind;
                    // without access it throws and the catch gives null.
                    using (RegistryKey? registryKeyData = RegistryKey.CreateSubKey(KeyPath))
                    {
                        if (registryKeyData == null)
                        {
                            ViewerUI.Services.Logging.Logger.Fatal("Unable to create RegKey");
                            Data = null;
                            return;
                        }

                        // GetValue returns the stored type, such as an int for a DWORD or a string
                        // for a string value, and returns null when the name is missing. Here the
                        // value is read twice, once to test it and once to return it.
                        if (registryKeyData.GetValue(DataName) != null)
                            Data = registryKeyData.GetValue(DataName);
                        else
                        {
                            // A missing value, a disabled handler and an exception all give null,
                            // so callers cannot tell them apart from the result alone.
                            ViewerUI.Services.Logging.Logger.Error("No data in name:" + DataName + " in registry path:" + KeyPath);
                            Data = null;
                        }
                    }
                }
                else
                {
                    ViewerUI.Services.Logging.Logger.Error("CanWeDoRegistryOperations is false");
                    Data = null;
                }
            }
            catch (Exception ex)
            {
                ViewerUI.Services.Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                Data = null;
            }
        }

        public bool SetDataIntoRegistry(string DataName, object Data, RegistryValueKind RegistryValueKind)
        {
            try
            {
                
                if (CanWeDoRegistryOperations)
                {
                    using (RegistryKey? registryKeyData = RegistryKey.CreateSubKey(KeyPath))
                    {
                        if (registryKeyData == null)
                        {
                            ViewerUI.Services.Logging.Logger.Fatal("Unable to create RegKey");
                            return false;
                        }

                        // SetValue converts Data to the given kind and throws ArgumentException
                        // when it cannot, for example "abc" with RegistryValueKind.DWord; the
                        // catch turns that into false.
                        registryKeyData.SetValue(DataName, Data, RegistryValueKind);

                        return true;
                    }
                }
                else
                {
                    ViewerUI.Services.Logging.Logger.Error("CanWeDoRegistryOperations is false");
                    return false;
                }
            }
            catch (Exception ex)
            {
                ViewerUI.Services.Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            // Reached only after the catch has logged an exception.
            return false;
        }

        public bool DeleteNameAndDataFromRegistry(string DataName)
        {
            try
            {
                if (CanWeDoRegistryOperations)
                {
                    using (RegistryKey? registryKeyData = RegistryKey.CreateSubKey(KeyPath))
                    {
                        if (registryKeyData == null)
                        {
                            ViewerUI.Services.Logging.Logger.Fatal("Unable to create RegKey");
                            return false;
                        }
                        // DeleteValue throws when DataName does not exist, so deleting an absent
                        // value logs a fatal error and returns false rather than true.
                        registryKeyData.DeleteValue(DataName);

                        return true;
                    }
                }
                else
                {
                    ViewerUI.Services.Logging.Logger.Error("CanWeDoRegistryOperations is false");
                    return false;
                }
            }
            catch (Exception ex)
            {
                ViewerUI.Services.Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            return false;
        }

        public bool DeleteKeyTreeFromRegistry(string KeyName)
        {
            try
            {
                if (CanWeDoRegistryOperations)
                {
                    using (RegistryKey? registryKeyData = RegistryKey.CreateSubKey(KeyPath))
                    {
                        if (registryKeyData == null)
                        {
                            ViewerUI.Services.Logging.Logger.Fatal("Unable to create RegKey");
                            return false;
                        }
                        // KeyName is relative to KeyPath, so with KeyPath "A\B" and KeyName "C"
                        // the tree A\B\C and everything below it is removed. KeyPath itself stays,
                        // and a missing KeyName throws, which yields false.
                        registryKeyData.DeleteSubKeyTree(KeyName);

                        return true;
                    }
                }
                else
                {
                    ViewerUI.Services.Logging.Logger.Error("CanWeDoRegistryOperations is false");
                    return false;
                }
            }
            catch (Exception ex)
            {
                ViewerUI.Services.Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            return false;
        }

        #endregion Public Methods
    }
}
