/*
 * Stores typed values in Unity's PlayerPrefs as Base64 strings that carry an integrity hash and,
 * unless the security type is ExternalOnly, the device identifier. Each setter turns its value
 * into bytes using BitConverter, UTF-16 text or decimal bits, encodes them with
 * GetEncryptedByteString, and writes the result under the storage name that GetHashedKey derives
 * from the plain key. Each getter reverses this through GetDecryptedBytes and falls back to its
 * default when the key is absent or the stored data fails a check. All methods share static state:
 * a cache of key hashes, cached forms of the device ID, and the global security and hash type
 * settings. Failed checks are reported to CheatDetector when it is detecting forging; otherwise a
 * warning is logged when sDebugging is on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AntiCheatTools.Utils;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Static and unsynchronised, so every caller shares one key-hash cache, one device ID and one
    /// pair of security and hash settings.
    /// </summary>
    public static class PlayerPrefsProtected
    {

        #region Private fields
        
        /// <summary>
        /// Payload bytes are XORed with this table cyclically: byte i uses KEYS[i % KEYS.Length],
        /// so with 20 entries byte 20 reuses KEYS[0]. Encoding and decoding index it the same way,
        /// so any change to the table makes earlier stored values fail the hash check.
        /// </summary>
        private static readonly byte[] KEYS = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        #endregion

        #region Public fields

        /// <summary>
        /// Defines which security type will be used for the PlayerPrefs.
        /// Option 1 - InternalAndExternal: All saved keys will be bound to the device's unique identifier and therefore cannot be shifted onto another device.
        /// Option 2 - InternalOnly: All saved keys will be checked when gaining later.
        /// Option 3 - ExternalOnly: Identical to Unity3D's PlayerPrefs except that they will be encrypted.
        /// Don't change this when already using the Protected PlayerPrefs, or the saved preferences won't load anymore!
        /// </summary>
        public static SecurityType sCurrentSecurityType = SecurityType.InternalAndExternal;

        /// <summary>
        /// Defines which hash type will be used to check against forging.
        /// Don't change this when already using the Protected PlayerPrefs, or the saved preferences won't load anymore!
        /// </summary>
        public static HashType sCurrentHashType = HashType.MD5;

        /// <summary>
        /// Toggle the debugging mode of the PlayerPrefsProtected
        /// </summary>
        public static bool sDebugging = true;
        #endregion

        #region Private variables
        /// <summary>
        /// Maps a plain key to its hashed storage name. GetHashedKey fills it on first use, and
        /// DeleteKey and DeleteAll remove entries. Each entry keeps the hash computed with the
        /// sCurrentHashType in force when it was added.
        /// </summary>
        private static Dictionary<string, string> sHashTable = new Dictionary<string, string>();
        /// <summary>
        /// Read once when the type initialises; only SetCustomDeviceID replaces it.
        /// </summary>
        private static string sDeviceID = SystemInfo.deviceUniqueIdentifier;
        /// <summary>
        /// Base64 of the UTF-8 bytes of sDeviceID. Null means not yet built; GetBase64DeviceID
        /// fills it on demand.
        /// </summary>
        private static string sDeviceID64 = null;
        /// <summary>
        /// Bytes decoded back from sDeviceID64, i.e. the UTF-8 bytes of the ID. GetDeviceBytes
        /// fills it on demand, or SetCustomDeviceID sets it directly.
        /// </summary>
        private static byte[] sDeviceIDBytes = null;
        #endregion

        #region Public enums
        /// <summary>
        /// The numeric value is written as the last byte of every stored value. GetDecryptedBytes
        /// picks the layout from that byte, not from sCurrentSecurityType. Only ExternalOnly leaves
        /// out the device ID; the other two values produce the same layout and the same checks in
        /// this class.
        /// </summary>
        public enum SecurityType
        {
            /// <summary>
            /// Stored as byte 0.
            /// </summary>
            InternalAndExternal,
            /// <summary>
            /// Stored as byte 1.
            /// </summary>
            InternalOnly,
            /// <summary>
            /// Stored as byte 2. This is the only value whose stored data has no device ID block
            /// and no device length byte.
            /// </summary>
            ExternalOnly
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Removes all keys and values from the preferences. Use with caution.
        /// </summary>
        public static void DeleteAll()
        {
            // Removes every PlayerPrefs entry, including ones written with Unity's own API and not
            // through this class.
            PlayerPrefs.DeleteAll();
            // With the cache empty, the next GetHashedKey call rehashes each key with the current
            // sCurrentHashType.
            sHashTable.Clear();
        }

        /// <summary>
        /// Writes all modified preferences to disk.
        /// </summary>
        public static void Save()
        {
            // Protected values live in ordinary PlayerPrefs entries, so Unity's own Save flushes
            // them.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes key and its corresponding value from the preferences.
        /// </summary>
        public static void DeleteKey(string key)
        {
            // Runs before the cache removal because GetHashedKey adds the entry back if it is
            // missing. Removing it afterwards leaves the cache without the key.
            PlayerPrefs.DeleteKey(GetHashedKey(key));
            sHashTable.Remove(key);
        }

        /// <summary>
        /// Returns true if key exists in the preferences.
        /// </summary>
        public static bool HasKey(string key)
        {
            // Checks only the hashed storage name. A value stored under the plain key through
            // PlayerPrefs does not count here.
            return PlayerPrefs.HasKey(GetHashedKey(key));
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return false.
        /// </summary>
        public static bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue)
        {
            // HasKey and the read below both go through GetHashedKey, so the key is hashed at most
            // once and later calls hit the cache.
            if (HasKey(key))
            {
                // A null result means the data failed decoding, the device check or the hash
                // check. In every such case the default is returned.
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // SetBool writes 234 for true and 159 for false. Any first byte other than 234
                // reads as false.
                return value[0] == 234;
            }
            else
            {
                // The plain key exists in PlayerPrefs while the hashed one does not, so the value
                // was written with Unity's API and cannot be decoded here. Only a warning is
                // logged and the default is returned.
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a bool of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetBool(string key, bool value)
        {
            // A one-byte payload: 234 for true, 159 for false.
            byte[] data = new byte[] { (value ? (byte)234 : (byte)159) };

            // The hashed key is the storage name and the encoded string is the value. Every setter
            // ends with this same call.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(data));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return '\0'.
        /// </summary>
        public static char GetChar(string key)
        {
            return GetChar(key, '\0');
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static char GetChar(string key, char defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Reads the first two bytes, so the key must have been written by SetChar.
                return BitConverter.ToChar(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a char of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetChar(string key, char value)
        {
            // BitConverter turns a char into its two-byte UTF-16 code unit.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return string.Empty.
        /// </summary>
        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static string GetString(string key, string defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Encoding.Unicode is UTF-16 little-endian, the same encoding SetString uses. "hi"
                // is stored as a 4-byte payload.
                return System.Text.Encoding.Unicode.GetString(value);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a string of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetString(string key, string value)
        {
            // A null value throws inside Encoding.GetBytes before anything is written.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(System.Text.Encoding.Unicode.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return null.
        /// </summary>
        public static sbyte[] GetSByteArray(string key)
        {
            return GetSByteArray(key, null);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static sbyte[] GetSByteArray(string key, sbyte[] defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Reinterprets each byte as a signed value: 255 becomes -1 and 128 becomes -128.
                // An empty payload gives an empty array.
                return Enumerable.Range(0, value.Length).Select(x => (sbyte)value[x]).ToArray();
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a sbyte[] of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetSByteArray(string key, sbyte[] value)
        {
            // The reverse of the getter's cast: -1 is stored as 255. A null value throws at
            // value.Length before anything is written.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(Enumerable.Range(0, value.Length).Select(x => (byte)value[x]).ToArray()));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static short GetShort(string key)
        {
            return GetShort(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static short GetShort(string key, short defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs at least 2 payload bytes starting at offset 0, as written by SetShort.
                return BitConverter.ToInt16(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a short of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetShort(string key, short value)
        {
            // BitConverter uses the platform's byte order, and the getter reads with the same
            // order.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static int GetInt(string key, int defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs a payload of at least 4 bytes, as written by SetInt.
                return BitConverter.ToInt32(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a int of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            // The payload is 4 bytes. With a 16-byte hash and a 10-byte device ID, the stored
            // array is 33 bytes before Base64.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static long GetLong(string key)
        {
            return GetLong(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static long GetLong(string key, long defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs 8 payload bytes, as written by SetLong.
                return BitConverter.ToInt64(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a long of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it should return null
        /// </summary>
        public static byte[] GetByteArray(string key)
        {
            return GetByteArray(key, null);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it should return defaultValue
        /// </summary>
        public static byte[] GetByteArray(string key, byte[] defaultValue)
        {
            // Unlike the other getters, this returns GetDecryptedBytes' result as it is. If the
            // stored data fails decoding or a check, the caller gets null even when it passed a
            // non-null default.
            if (HasKey(key))
                return GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a byte[] of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetByteArray(string key, byte[] value)
        {
            // The bytes go to the encoder with no conversion, so the payload length equals
            // value.Length.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(value));
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static ushort GetUShort(string key)
        {
            return GetUShort(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static ushort GetUShort(string key, ushort defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs 2 payload bytes, as written by SetUShort.
                return BitConverter.ToUInt16(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a ushort of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetUShort(string key, ushort value)
        {
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static uint GetUInt(string key)
        {
            return GetUInt(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static uint GetUInt(string key, uint defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs 4 payload bytes, as written by SetUInt.
                return BitConverter.ToUInt32(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a uint of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetUInt(string key, uint value)
        {
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.
        /// </summary>
        public static ulong GetULong(string key)
        {
            return GetULong(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static ulong GetULong(string key, ulong defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs 8 payload bytes, as written by SetULong.
                return BitConverter.ToUInt64(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a ulong of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetULong(string key, ulong value)
        {
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.0F.
        /// </summary>
        public static float GetFloat(string key)
        {
            return GetFloat(key, 0.0F);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static float GetFloat(string key, float defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Reads the 4 bytes SetFloat wrote, so the float comes back bit for bit.
                return BitConverter.ToSingle(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a float of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            // Stores the raw 4-byte float, not a text form, so no precision is lost.
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.0.
        /// </summary>
        public static double GetDouble(string key)
        {
            return GetDouble(key, 0);
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static double GetDouble(string key, double defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Needs 8 payload bytes, as written by SetDouble.
                return BitConverter.ToDouble(value, 0);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a double of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetDouble(string key, double value)
        {
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(BitConverter.GetBytes(value)));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return 0.0M.
        /// </summary>
        public static decimal GetDecimal(string key)
        {
            // new decimal(0) is zero with scale 0.
            return GetDecimal(key, new decimal(0));
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static decimal GetDecimal(string key, decimal defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Rebuilds the four ints from the 16-byte payload at offsets 0, 4, 8 and 12, in
                // the order SetDecimal wrote them from decimal.GetBits.
                int[] bits = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    bits[i] = BitConverter.ToInt32(value, i * 4);
                }
                // The decimal(int[]) constructor takes the flags word from bits[3]. It throws if
                // that word has invalid scale or reserved bits.
                return new decimal(bits);
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a decimal of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetDecimal(string key, decimal value)
        {
            // GetBits returns the low, middle and high 32-bit parts of the 96-bit integer, then a
            // flags word holding scale and sign. For example, 1.5m gives {15, 0, 0, 0x00010000}.
            int[] bits = decimal.GetBits(value);
            // Capacity 16 is four ints of 4 bytes each.
            List<byte> saveBytes = new List<byte>(16);
            for (int i = 0; i < 4; i++)
            {
                saveBytes.AddRange(BitConverter.GetBytes(bits[i]));
            }
            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(saveBytes.ToArray()));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return a new <see cref="Vector2"/>.
        /// </summary>
        public static Vector2 GetVector2(string key)
        {
            return GetVector2(key, new Vector2());
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static Vector2 GetVector2(string key, Vector2 defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // x is read from offset 0 and y from offset 4, the order SetVector2 writes them.
                return new Vector2(BitConverter.ToSingle(value, 0), BitConverter.ToSingle(value, 4));
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector2 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetVector2(string key, Vector2 value)
        {
            // Builds an 8-byte payload: x, then y.
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(value.x));
            data.AddRange(BitConverter.GetBytes(value.y));

            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(data.ToArray()));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return a new <see cref="Vector3"/>.
        /// </summary>
        public static Vector3 GetVector3(string key)
        {
            return GetVector3(key, new Vector3());
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Reads three floats at offsets 0, 4 and 8 from the 12-byte payload of SetVector3.
                return new Vector3(BitConverter.ToSingle(value, 0), BitConverter.ToSingle(value, 4), BitConverter.ToSingle(value, 8));
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector3 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetVector3(string key, Vector3 value)
        {
            // Builds a 12-byte payload: x, y, z.
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(value.x));
            data.AddRange(BitConverter.GetBytes(value.y));
            data.AddRange(BitConverter.GetBytes(value.z));

            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(data.ToArray()));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return a new <see cref="Vector4"/>.
        /// </summary>
        public static Vector4 GetVector4(string key)
        {
            return GetVector4(key, new Vector4());
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static Vector4 GetVector4(string key, Vector4 defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // Reads four floats at offsets 0, 4, 8 and 12, the order SetVector4 writes them.
                return new Vector4(BitConverter.ToSingle(value, 0), BitConverter.ToSingle(value, 4), BitConverter.ToSingle(value, 8), BitConverter.ToSingle(value, 12));
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector4 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetVector4(string key, Vector4 value)
        {
            // Builds a 16-byte payload: x, y, z, w.
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(value.x));
            data.AddRange(BitConverter.GetBytes(value.y));
            data.AddRange(BitConverter.GetBytes(value.z));
            data.AddRange(BitConverter.GetBytes(value.w));

            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(data.ToArray()));
        }


        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return a new <see cref="Quaternion"/>.
        /// </summary>
        public static Quaternion GetQuaternion(string key)
        {
            // new Quaternion() is all zeros, including w, so this default is not the identity
            // rotation.
            return GetQuaternion(key, new Quaternion());
        }

        /// <summary>
        /// Returns the value corresponding to key in the preference file if it exists.
        /// If it doesn't exist, it will return defaultValue.
        /// </summary>
        public static Quaternion GetQuaternion(string key, Quaternion defaultValue)
        {
            if (HasKey(key))
            {
                var value = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey(key)));
                if (value == null) return defaultValue;
                // The Quaternion constructor takes x, y, z, w, the same order SetQuaternion writes
                // them.
                return new Quaternion(BitConverter.ToSingle(value, 0), BitConverter.ToSingle(value, 4), BitConverter.ToSingle(value, 8), BitConverter.ToSingle(value, 12));
            }
            else
            {
                if (sDebugging && PlayerPrefs.HasKey(key))
                    Debug.LogWarning("PlayerPrefsProtected: You try to gain a Quaternion of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value of the preference identified by key.
        /// </summary>
        public static void SetQuaternion(string key, Quaternion value)
        {
            // Builds a 16-byte payload: x, y, z, w. The components are stored as they are, with no
            // normalisation.
            List<byte> data = new List<byte>();
            data.AddRange(BitConverter.GetBytes(value.x));
            data.AddRange(BitConverter.GetBytes(value.y));
            data.AddRange(BitConverter.GetBytes(value.z));
            data.AddRange(BitConverter.GetBytes(value.w));

            PlayerPrefs.SetString(GetHashedKey(key), GetEncryptedByteString(data.ToArray()));
        }


        #endregion


        #region Private methods

        /// <summary>
        /// Builds [payload XOR KEYS][hash][device ID][device ID length][hash length][security
        /// type], leaving out the device parts for ExternalOnly, and returns it as Base64. The
        /// sizes and the type sit at the end so GetDecryptedBytes can read them from the tail
        /// without knowing the payload length.
        /// </summary>
        private static string GetEncryptedByteString(byte[] input)
        {
            // Reads the global setting at write time. The type is then stored in the data, so a
            // later change to the setting does not affect how this value is read back.
            bool useDeviceCheck = sCurrentSecurityType != SecurityType.ExternalOnly;
            int inputLength = input.Length;
            int keyLength = KEYS.Length;
            // The hash is taken before the XOR loop, so it covers the plain payload.
            // GetDecryptedBytes verifies the hash against the un-XORed bytes, so swapping these
            // steps would make every read fail.
            byte[] hashBytes = Hash.GetHashBytes(input, sCurrentHashType);
            // The hash length is kept in a single byte of the output.
            byte hashBytesLength = (byte)hashBytes.Length;
            for (int i = 0; i < inputLength; i++)
            {
                // Applies the same cyclic table index that GetDecryptedBytes uses to undo it.
                input[i] ^= KEYS[i % keyLength];
            }
            byte[] bytes;
            if (useDeviceCheck)
            {
                // The UTF-8 bytes of the current sDeviceID. The length is stored in one byte.
                byte deviceIDLength = (byte)GetDeviceBytes.Length;
                // Example: a 4-byte payload, a 16-byte hash and a 10-byte ID give 4+16+10+3 = 33
                // bytes. The payload is at 0–3, the hash at 4–19, the ID at 20–29, then the ID
                // length at 30, the hash length at 31 and the type at 32.
                bytes = new byte[inputLength + hashBytesLength + deviceIDLength + 3];	// + 1 for SecurityType + 1 for hashLength + 1 for deviceIDLength
                for (int i = 0; i < deviceIDLength; i++)
                {
                    // The device block starts right after the payload and the hash.
                    bytes[inputLength + hashBytesLength + i] = GetDeviceBytes[i];
                }
                bytes[bytes.Length - 3] = deviceIDLength;
            }
            else
            {
                // Example: a 4-byte payload and a 16-byte hash give 22 bytes. There is no device
                // length byte, so the reader must branch on the type byte first.
                bytes = new byte[inputLength + hashBytesLength + 2]; // + 1 for SecurityType + 1 for hashLength
            }

            for (int i = 0; i < inputLength; ++i)
            {
                bytes[i] = input[i];
            }

            for (int i = 0; i < hashBytesLength; i++)
            {
                bytes[inputLength + i] = hashBytes[i];
            }
            // The last byte is the layout selector that GetDecryptedBytes reads first.
            bytes[bytes.Length - 1] = (byte)sCurrentSecurityType;
            // The hash length goes second to last in both layouts, so the reader always finds it
            // at the same place.
            bytes[bytes.Length - 2] = hashBytesLength;

            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Reverses GetEncryptedByteString. It returns the plain payload, or null on a device
        /// mismatch, a hash mismatch or malformed data. Every getter relies on null meaning "use
        /// the default".
        /// </summary>
        private static byte[] GetDecryptedBytes(string input)
        {
            try
            {
                // An empty string decodes to an empty array, so the next line indexes -1 and
                // throws into the catch. Invalid Base64 throws FormatException. A computed length
                // that turns negative makes new byte[] throw OverflowException or makes
                // Enumerable.Range throw ArgumentOutOfRangeException.
                byte[] _encrypted = Convert.FromBase64String(input);
                int encryptedLength = _encrypted.Length;
                // The type is taken from the stored data, not from sCurrentSecurityType. The cast
                // is unchecked, so any byte other than 2 follows the device-ID branch.
                SecurityType secType = (SecurityType)_encrypted[encryptedLength - 1];
                // The hash length sits second to last, matching where the encoder put it.
                int hashLength = _encrypted[encryptedLength - 2];

                int decryptedLength;
                if (secType != SecurityType.ExternalOnly)
                {
                    int deviceIDLength = _encrypted[encryptedLength - 3];
                    // For the 33-byte example: 33 - 10 - 16 - 3 = 4 payload bytes.
                    decryptedLength = encryptedLength - deviceIDLength - hashLength - 3;

                    byte[] deviceBytes = new byte[deviceIDLength];

                    for (int i = 0; i < deviceIDLength; ++i)
                    {
                        // The device block starts after the payload and the hash, at offset 20 in
                        // the example.
                        deviceBytes[i] = _encrypted[decryptedLength + hashLength + i];
                    }
                    // Compares Base64 strings. Because GetDeviceBytes is decoded from the same
                    // string, this equals a byte-by-byte comparison with the current ID. A
                    // mismatch returns null before the hash is checked.
                    if (Convert.ToBase64String(deviceBytes) != GetBase64DeviceID)
                    {
                        if (sDebugging)
                            Debug.LogWarning("PlayerPrefsProtected: The associated deviceID is not equal to the one of this device!");
                        return null;
                    }
                }
                else
                {
                    // For the 22-byte example: 22 - 16 - 2 = 4 payload bytes.
                    decryptedLength = encryptedLength - hashLength - 2;
                }
                byte[] decrypted = new byte[decryptedLength];
                int keysLength = KEYS.Length;
                for (int i = 0; i < decryptedLength; ++i)
                {
                    // Uses the same cyclic index as the encoder, so XOR restores the original
                    // bytes.
                    decrypted[i] = (byte)(_encrypted[i] ^ KEYS[i % keysLength]);
                }
                // The hash bytes run from decryptedLength to decryptedLength + hashLength - 1,
                // right after the payload.
                byte[] currentHashBytes = Enumerable.Range(decryptedLength, hashLength).Select(x => _encrypted[x]).ToArray();

                // Uses the current sCurrentHashType, not anything stored. A value written under
                // another hash type fails here.
                bool hashesAreEqual = Hash.VerifyHashBytes(decrypted, currentHashBytes, sCurrentHashType);

                // On a mismatch, the forging report takes priority over the debug warning. Either
                // way null is returned, so typed getters fall back to their default.
                if (hashesAreEqual)
                    return decrypted;
                else if (CheatDetector.IsDetectingPreferencesForging)
                    CheatDetector.DetectPreferencesForging(input);
                else if (sDebugging)
                    Debug.LogWarning("PlayerPrefsProtected: A value change of the key " + input + " has been spotted!");
                return null;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
            {
                // Not the layout GetEncryptedByteString writes: the stored string was edited.
                if (CheatDetector.IsDetectingPreferencesForging)
                    CheatDetector.DetectPreferencesForging(input);
                else if (sDebugging)
                    Debug.LogWarning("PlayerPrefsProtected: A value change of the key " + input + " has been spotted!");
                // Returns null in the same way as a failed hash check, so callers cannot tell
                // malformed data from a changed value.
                return null;
            }
        }

        /// <summary>
        /// Caches the hash of each key. The hash becomes the PlayerPrefs entry name, so the plain
        /// key never appears there. While the entry is cached, the key keeps its storage name even
        /// if sCurrentHashType changes.
        /// </summary>
        private static string GetHashedKey(string key)
        {
            // Hashes only on first use for each key name.
            if (!sHashTable.ContainsKey(key))
                sHashTable.Add(key, Hash.GetHash(key, sCurrentHashType));
            return sHashTable[key];
        }

        /// <summary>
        /// Built on demand from the Base64 form. The round trip yields the UTF-8 bytes of
        /// sDeviceID.
        /// </summary>
        private static byte[] GetDeviceBytes
        {
            get
            {
                if (sDeviceIDBytes == null)
                    sDeviceIDBytes = Convert.FromBase64String(GetBase64DeviceID);
                return sDeviceIDBytes;
            }
        }

        /// <summary>
        /// Acts only when the ID actually differs, and then rebuilds both cached forms at once so
        /// no stale one is reused. Values written under the previous ID fail the device check
        /// afterwards and read as their defaults.
        /// </summary>
        public static void SetCustomDeviceID(string newID)
        {
            if (sDeviceID != newID)
            {
                sDeviceID = newID;
                // Uses the same UTF-8 then Base64 steps as GetBase64DeviceID, so both paths
                // produce identical cached forms.
                var bytes = System.Text.Encoding.UTF8.GetBytes(sDeviceID);
                sDeviceID64 = Convert.ToBase64String(bytes);
                sDeviceIDBytes = Convert.FromBase64String(sDeviceID64);
            }
        }

        /// <summary>
        /// Built on demand from sDeviceID. This string is what the decoder compares stored device
        /// bytes against.
        /// </summary>
        private static string GetBase64DeviceID
        {
            get
            {
                if (sDeviceID64 == null)
                {
                    var bytes = System.Text.Encoding.UTF8.GetBytes(sDeviceID);
                    sDeviceID64 = Convert.ToBase64String(bytes);
                }
                return sDeviceID64;
            }
        }

        #endregion
    }
}
