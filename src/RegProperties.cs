/*
 * Stores application settings as named registry values under the single subkey in RegistryFullKey,
 * through typed static properties. Each getter calls GetRegStringValue or GetRegIntValue, both of
 * which go through GetRegValue. Each setter calls SetRegValue. GetRegistryRootKey turns the hive
 * choice into a root key and defaults to the current user's hive. The URL properties keep their
 * values in the local machine hive, passing them through Encryption.Encrypt before writing and
 * Encryption.Decrypt after reading. Nothing is cached, so every property access opens and closes
 * the key again.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace AlriNo
{
    using static AppHelper;

    public class RegProperties
    {
        //
        // Summary:
        //     Specifies the destination Registry hive for a registry change.
        public enum RegistryKeyType
        {
            ClassesRoot,
            CurrentConfig,
            CurrentUser,
            LocalMachine,
            PerformanceData,
            Users
        }

        /// <summary>
        /// Every read and write in this class uses this path. It is assignable, so changing it
        /// redirects all later accesses. When it is empty or null, SetRegValue does nothing and
        /// every getter returns its fallback: an empty string, or the int default passed to
        /// GetRegIntValue.
        /// </summary>
        public static string RegistryFullKey = @"Software\TelteLix\AlriNo";

        /// <summary>
        /// Reads as an empty string when the value is missing, because GetRegStringValue starts
        /// from "".
        /// </summary>
        public static string AudioPresets
        {
            get { return RegProperties.GetRegStringValue("AudioPresets"); }
            set { RegProperties.SetRegValue("AudioPresets", value); }
        }
        /// <summary>
        /// These preset getters pass -1 as the fallback, so a value that was never written reads as
        /// -1 rather than 0.
        /// </summary>
        public static int AudioLastSpeakersPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastSpeakersPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastSpeakersPreset", value); }
        }
        public static int AudioLastEQProfilePreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastEQProfilePreset", -1); }
            set { RegProperties.SetRegValue("AudioLastEQProfilePreset", value); }
        }
        public static int AudioLastHeadphonesPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastHeadphonesPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastHeadphonesPreset", value); }
        }
        public static int AudioLastExternalSpkrsPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastExternalSpkrsPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastExternalSpkrsPreset", value); }
        }
        public static int AudioLastTorritixSpeakersPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastTorritixSpeakersPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastTorritixSpeakersPreset", value); }
        }
        public static int AudioLastHeadsetPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastHeadsetPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastHeadsetPreset", value); }
        }
        public static int AudioLastSurroundSpeakersPreset
        {
            get { return RegProperties.GetRegIntValue("AudioLastSurroundSpeakersPreset", -1); }
            set { RegProperties.SetRegValue("AudioLastSurroundSpeakersPreset", value); }
        }
        /// <summary>
        /// MetersProcessInterval and AppResolutionDpi fall back to 0 when no value is stored.
        /// </summary>
        public static int MetersProcessInterval
        {
            get { return RegProperties.GetRegIntValue("MetersProcessInterval", 0); }
            set { RegProperties.SetRegValue("MetersProcessInterval", value); }
        }


        public static int AppResolutionDpi
        {
            get { return RegProperties.GetRegIntValue("AppResolutionDpi", 0); }
            set { RegProperties.SetRegValue("AppResolutionDpi", value); }
        }
        /// <summary>
        /// The dashboard, movie, website and notification URL properties use the local machine hive
        /// instead of the current user's. The stored text is the output of Encryption.Encrypt, and
        /// a missing value reaches Encryption.Decrypt as an empty string.
        /// </summary>
        public static string AppPrimaryDashboardUrl
        {
            get { return Encryption.Decrypt(RegProperties.GetRegStringValue("PrimaryDashboard", RegistryKeyType.LocalMachine)); }
            set { RegProperties.SetRegValue("PrimaryDashboard", Encryption.Encrypt(value), RegistryKeyType.LocalMachine); }
        }
        public static string AppSecondaryDashboardUrl
        {
            get { return Encryption.Decrypt(RegProperties.GetRegStringValue("SecondaryDashboard", RegistryKeyType.LocalMachine)); }
            set { RegProperties.SetRegValue("SecondaryDashboard", Encryption.Encrypt(value), RegistryKeyType.LocalMachine); }
        }
        public static string AppNXMovieUrl
        {
            get { return Encryption.Decrypt(RegProperties.GetRegStringValue("NXmov", RegistryKeyType.LocalMachine)); }
            set { RegProperties.SetRegValue("NXmov", Encryption.Encrypt(value), RegistryKeyType.LocalMachine); }
        }
        public static string AppNXWebsiteUrl
        {
            get { return Encryption.Decrypt(RegProperties.GetRegStringValue("NXWebsite", RegistryKeyType.LocalMachine)); }
            set { RegProperties.SetRegValue("NXWebsite", Encryption.Encrypt(value), RegistryKeyType.LocalMachine); }
        }

        /// <summary>
        /// These int settings rely on GetRegIntValue's own default, so an absent value reads as 0.
        /// </summary>
        public static int AppNXEnabled
        {
            get { return RegProperties.GetRegIntValue("AppNXEnabled"); }
            set { RegProperties.SetRegValue("AppNXEnabled", value); }
        }

        public static string RecordLastSavedFolder
        {
            get { return RegProperties.GetRegStringValue("RecordLastSavedFolder"); }
            set { RegProperties.SetRegValue("RecordLastSavedFolder", value); }
        }
        public static string UserNotificationUrl
        {
            get { return Encryption.Decrypt(RegProperties.GetRegStringValue("UserNotificationUrl", RegistryKeyType.LocalMachine)); }
            set { RegProperties.SetRegValue("UserNotificationUrl", Encryption.Encrypt(value), RegistryKeyType.LocalMachine); }
        }
        public static int UserNotificationVersion
        {
            get { return RegProperties.GetRegIntValue("UserNotificationVersion"); }
            set { RegProperties.SetRegValue("UserNotificationVersion", value); }
        }

        public static int AppTestApi
        {
            get { return RegProperties.GetRegIntValue("AppTestApi"); }
            set { RegProperties.SetRegValue("AppTestApi", value); }
        }
        public static string AppTestCulture
        {
            get { return RegProperties.GetRegStringValue("AppTestCulture"); }
            set { RegProperties.SetRegValue("AppTestCulture", value); }
        }
        public static string AppTestJsonFile
        {
            get { return RegProperties.GetRegStringValue("AppTestJsonFile"); }
            set { RegProperties.SetRegValue("AppTestJsonFile", value); }
        }
        public static string AppTestSurroundChannels
        {
            get { return RegProperties.GetRegStringValue("AppTestSurroundChannels"); }
            set { RegProperties.SetRegValue("AppTestSurroundChannels", value); }
        }

        public static int IsJackChangedByUser
        {
            get { return RegProperties.GetRegIntValue("IsJackChangedByUser"); }
            set { RegProperties.SetRegValue("IsJackChangedByUser", value); }
        }
        #region HELPERS

        /// <summary>
        /// Every value is stored as RegistryValueKind.String whatever its type, e.g. 70 becomes
        /// "70". The key is created on first write, and closed after each write or read.
        /// </summary>
        public static void SetRegValue(string key, object value, RegistryKeyType type = RegistryKeyType.CurrentUser)
        {
            string fKey = RegProperties.RegistryFullKey;
            if (!string.IsNullOrEmpty(fKey)) {
                // The key is opened for writing first and created only when that open returns
                // null, which keeps an existing key and its other values intact. CreateSubKey also
                // builds any missing intermediate keys of the path.
                RegistryKey regroot = GetRegistryRootKey(type);
                RegistryKey regkey = regroot.OpenSubKey(fKey, writable: true);
                if (regkey == null) {
                    regkey = regroot.CreateSubKey(fKey);
                }
                // Because value.ToString() is stored, callers can pass ints and strings alike.
                // Reading back then yields a string object, which is why GetRegIntValue parses it.
                regkey.SetValue(key, value.ToString(), RegistryValueKind.String);
                regkey.Close();
            }
        }
        /// <summary>
        /// Returns the raw stored object, or null when the key path is empty, the subkey does not
        /// exist or the named value is missing. The key is opened read-only and disposed by the
        /// using block, which also accepts a null key.
        /// </summary>
        public static object GetRegValue(string key, RegistryKeyType type = RegistryKeyType.CurrentUser)
        {
            string fKey = RegProperties.RegistryFullKey;
            if (!string.IsNullOrEmpty(fKey)) {
                RegistryKey regroot = GetRegistryRootKey(type);
                RegistryKey regkey = regroot.OpenSubKey(fKey, writable: false);
                using (regkey) {
                    if (regkey != null) {
                        return regkey.GetValue(key);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Converts whatever GetRegValue found with ToString, so a value stored as another kind
        /// still comes back as text. A null result becomes an empty string.
        /// </summary>
        public static string GetRegStringValue(string key, RegistryKeyType type = RegistryKeyType.CurrentUser)
        {
            string val = "";
            object keyval = GetRegValue(key, type);
            if (keyval != null) {
                val = keyval.ToString();
            }
            return val;
        }

        /// <summary>
        /// The default applies only when the value is absent. A stored "70" yields 70 whatever
        /// default is passed.
        /// </summary>
        public static int GetRegIntValue(string key, int defval = 0, RegistryKeyType type = RegistryKeyType.CurrentUser)
        {
            int val = defval;
            object keyval = GetRegValue(key, type);
            if (keyval != null) {
                int.TryParse(keyval.ToString(), out val);
            }
            return val;
        }
        /// <summary>
        /// Maps the enum to a predefined root key. CurrentUser has no case of its own, and like any
        /// value outside the listed cases it keeps the initial Registry.CurrentUser.
        /// </summary>
        private static RegistryKey GetRegistryRootKey(RegistryKeyType keyType)
        {
            RegistryKey root = Registry.CurrentUser;
            switch (keyType) {
            case RegistryKeyType.ClassesRoot:
                root = Registry.ClassesRoot;
                break;
            case RegistryKeyType.CurrentConfig:
                root = Registry.CurrentConfig;
                break;
            case RegistryKeyType.LocalMachine:
                root = Registry.LocalMachine;
                break;
            case RegistryKeyType.PerformanceData:
                root = Registry.PerformanceData;
                break;
            case RegistryKeyType.Users:
                root = Registry.Users;
                break;
            }
            return root;
        }
        #endregion 
    }

}
