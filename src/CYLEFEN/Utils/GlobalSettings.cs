/*
 * Keeps app-wide settings for the user, the server address and device-sized icons. The username,
 * full username, encrypted password and save flag live in the application's isolated storage
 * settings, and everything else lives in static properties. The static constructor builds a
 * device-derived passphrase, then Load restores the full username, which picks RESTURL and
 * Username, and decrypts the stored password. For icons, CalculateIconSize picks a size tier,
 * GetIconName builds a path under Home, and CreateIcon caches one BitmapImage per name. Stored
 * changes persist only when Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;
using Microsoft.Phone.Info;

namespace CYLEFEN.Utils
{
    public static class GlobalSettings
    {
        private const string USERNAME = "username";
        private const string FULLUSERNAME = "fullusername";
        private const string PASSWORD = "password";
        private const string SAVE = "savesettings";
        private const string ICON_DIR = @"{0}\Resources\{1}\{1}_{2}.png";
        private static Dictionary<string, BitmapImage> icons = new Dictionary<string,BitmapImage>();
        private static string password = null;
        /// <summary>
        /// Passphrase for the password cipher, filled from the device's unique ID bytes in the
        /// static constructor; Load depends on it.
        /// </summary>
        private static string DEVICE_ID = "";
        private const string SEED = "SALT_PLACEHOLDER";
        private const string PUBLIC_REST_URL = "https://storage.example/pssi/";
        private const string VTU0_REST_URL = "https://staging.example:44300/pssi/";
        private const string VTU2_REST_URL = "https://staging.example:44302/pssi/";
        private const string VTUS_REST_URL = "https://sandbox.example/mobile/pssi/";
        private const string FAQ_URL = "http://www.portal.example/service/redir/app_faq.htm";
        private const string REGISTER_URL = "https://register.example/service/mail/bookmail_secure.html";
        public static long LowerLimitCacheSize { get; set; }

        public static long UpperLimitCacheSize { get; set; }

        private static readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public static string Version { get; set; }

        public static string UserID { get; set; }

        public static Size IconSize { get; private set; }

        public static string RESTURL { get; set; }

        public static int DefaultThumbnailWidth { get; set; }

        public static int DefaultThumbnailHeight { get; set; }

        public static string STSURL { get; set; }

        private static string IconPrefix{ get; set; }

        /// <summary>
        /// Setting stores the value unchanged, then picks RESTURL from its suffix: "name@VTU2"
        /// selects the VTU2 URL and makes Username "name", while any other value, even one
        /// containing '@', selects the public URL and becomes Username as it is. Null is ignored.
        /// </summary>
        public static string FullUsername
        {
            get
            {
                if (!settings.Contains(FULLUSERNAME))
                {
                    return null;
                }
                return (string)settings[FULLUSERNAME];
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                settings[FULLUSERNAME] = value;
                if (value.EndsWith("@VTU") || value.EndsWith("@VTU0"))
                {
                    value = value.Substring(0, value.LastIndexOf('@'));
                    RESTURL = VTU0_REST_URL;
                }
                else if (value.EndsWith("@VTU2"))
                {
                    value = value.Substring(0, value.LastIndexOf('@'));
                    RESTURL = VTU2_REST_URL;
                }
                else if (value.EndsWith("@VTUS"))
                {
                    value = value.Substring(0, value.LastIndexOf('@'));
                    RESTURL = VTUS_REST_URL;
                }
                else
                {
                    RESTURL = PUBLIC_REST_URL;
                }
                Username = value;
            }
        }

        public static string Username
        {
            get
            {
                if (!settings.Contains(USERNAME))
                {
                    return null;
                }
                return (string)settings[USERNAME];
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                settings[USERNAME] = value;
            }
        }

        /// <summary>
        /// Reading an empty cached value calls Load to decrypt the stored one, so it stays null
        /// when nothing is stored. Setting stores the value encrypted with DEVICE_ID and caches the
        /// plain text.
        /// </summary>
        public static string Password
        {
            get
            {
                if (string.IsNullOrEmpty(password))
                {
                    Load();
                }
                return password;
            }
            set
            {
                settings[PASSWORD] = Encrypt(value, DEVICE_ID);
                password = value;
            }
        }

        public static string STSSecurityToken { get; set; }

        public static string FaqUrl
        {
            get
            {
                return FAQ_URL;
            }
        }

        public static Uri RegisterUrl 
        {
            get
            {
                return new Uri(REGISTER_URL);
            }
        }

        /// <summary>
        /// Defaults to true when no flag has been stored.
        /// </summary>
        public static bool SaveSettings
        {
            get
            {
                if (!settings.Contains(SAVE))
                {
                    return true;
                }
                return (bool)settings[SAVE];
            }
            set
            {
                settings[SAVE] = value;
            }
        }

        public static string Home { get; set; }

        public static System.Reflection.Assembly RootAssembly { get; set; }

        public static bool IgnoreSupportedFileTypes { get; set; }

        static GlobalSettings()
        {
            // Each byte is appended as decimal text with no separator, so bytes 1, 23 and 4 give
            // "1234".
            byte[] uniqueIDBytes = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
            foreach (var b in uniqueIDBytes)
            {
                DEVICE_ID += b;
            }
            // Load decrypts with DEVICE_ID, so it must follow the loop.
            Load();
            // Byte limits of 50 MiB (upper) and 10 MiB (lower).
            UpperLimitCacheSize = 52428800;
            LowerLimitCacheSize = 10485760;
            DefaultThumbnailHeight = DefaultThumbnailWidth = 150;
            // An 800-pixel long side falls in the largest tier: 100 by 100 icons with prefix
            // "wvga".
            CalculateIconSize(new Size(480, 800));
        }

        /// <summary>
        /// Home fills slot 0, the tier prefix fills slot 1 (used twice) and name fills slot 2, so
        /// Home "X", prefix "vga" and "folder" give X\Resources\vga\vga_folder.png.
        /// </summary>
        public static string GetIconName(string name)
        {
            return string.Format(ICON_DIR, Home, IconPrefix, name);
        }

        /// <summary>
        /// The tier follows the longer screen side: up to 400 gives 40-pixel icons, up to 640 gives
        /// 80, and larger gives 100. The prefix changes with the tier, so GetIconName points into
        /// the matching folder.
        /// </summary>
        public static void CalculateIconSize(Size screenSize)
        {
            var size = Math.Max(screenSize.Width, screenSize.Height);
            if (size <= 400)
            {
                IconSize = new Size(40, 40);
                IconPrefix = "qvga";
            }
            else if (size <= 640)
            {
                IconSize = new Size(80, 80);
                IconPrefix = "vga";
            }
            else
            {
                IconSize = new Size(100, 100);
                IconPrefix = "wvga";
            }
        }

        /// <summary>
        /// The Uri is absolute, so Home must hold a rooted path or the constructor throws.
        /// </summary>
        public static Uri GetIcon(string name)
        {
            return new Uri(GetIconName(name), UriKind.Absolute);
        }

        public static void Save()
        {
            settings.Save();
        }

        /// <summary>
        /// Only the stored username and encrypted password are removed; the full username and save
        /// flag remain, and nothing persists until Save.
        /// </summary>
        public static void Delete()
        {
            settings.Remove(USERNAME);
            settings.Remove(PASSWORD);
        }

        private static void Load()
        {
            // Assigning the stored full username to itself reruns the setter to recompute RESTURL
            // and Username. If none is stored, the setter receives null and leaves RESTURL
            // unchanged.
            FullUsername = FullUsername;
            if (settings.Contains(PASSWORD))
            {
                password = Decrypt(Convert.ToString(settings[PASSWORD]), DEVICE_ID);
            }
        }
        /// <summary>
        /// The first call for a name builds its BitmapImage; later calls return that same instance.
        /// </summary>
        public static BitmapImage CreateIcon(string iconName)
        {
            if (icons.ContainsKey(iconName))
            {
                return icons[iconName];
            }
            var icon = new BitmapImage(GetIcon(iconName));
            icons.Add(iconName, icon);
            return icon;
        }

        private static string Encrypt(string dataToEncrypt,string password)
        {
            AesManaged AES = null;
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                // Key and IV come from one PBKDF2 stream: with AesManaged defaults, the first 32
                // bytes become the key and the next 16 the IV. Decrypt derives them in the same
                // order, so the pair matches.
                var rfc = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(SEED));
                AES = new AesManaged();
                AES.Key = rfc.GetBytes(AES.KeySize / 8);
                AES.IV = rfc.GetBytes(AES.BlockSize / 8);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write);
                var toEncryptBytes = Encoding.UTF8.GetBytes(dataToEncrypt);
                cs.Write(toEncryptBytes, 0, toEncryptBytes.Length);
                // Writes the final padded block so ms holds the whole ciphertext before it is
                // read.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            finally
            {
                if (cs != null)
                {
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (AES != null)
                {
                    AES.Clear();
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt with the same passphrase and derivation. It pushes the Base64-decoded
        /// ciphertext through a decryptor into ms and reads the result back as UTF-8.
        /// </summary>
        private static string Decrypt(string dataToDecrypt, string password)
        {
            AesManaged AES = null;
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                var rfc = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(SEED));
                AES = new AesManaged();
                AES.Key = rfc.GetBytes(AES.KeySize / 8);
                AES.IV = rfc.GetBytes(AES.BlockSize / 8);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write);
                var toDecryptBytes = Convert.FromBase64String(dataToDecrypt);
                cs.Write(toDecryptBytes, 0, toDecryptBytes.Length);
                // Strips the padding and writes the last plain bytes into ms.
                cs.FlushFinalBlock();
                var decryptBytes = ms.ToArray();
                return Encoding.UTF8.GetString(decryptBytes, 0, decryptBytes.Length);
            }
            finally
            {
                if (cs != null)
                {
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (AES != null)
                {
                    AES.Clear();
                }
            }
        }
    }
}
