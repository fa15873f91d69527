using System;
using System.Globalization;
using System.Security.Cryptography;
using AntiCheatTools.CheatDetection;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// A value type that keeps an unsigned integer XOR-encrypted with a rotating key, next to a
    /// plain decoy that every read checks.
    /// </summary>
    [Serializable]
    public struct uintProtected : IComparable, IFormattable,
        IComparable<uintProtected>, IEquatable<uintProtected>
    {
        #region STATIC
        //! Default keys, replaced on initialization when sOverrideKeysAutomatically is set
        private static readonly UInt32[] KEYS = { 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000,
                                                   0x00000000, 0x00000000 };
        //! Current index
        private static int sIndex = 0;
        //! Should the keys be overwritten automatically on initialization? Affects next instances.
        private static bool sOverrideKeysAutomatically = true;
        //! Keys shall be updated between individual instances?
        private static bool sAllowRuntimeKeysUpdate = false;

        static uintProtected()
        {
            if (sOverrideKeysAutomatically) PrivateUpdateKeys();
        }
        #endregion

        /// <summary>
        /// Being a struct, every copy carries its own mIndex, so a key rotated on one copy does not
        /// affect the others.
        /// </summary>
        private UInt32[] mKeys;
        //! Which key will be used on next access? Serialized with the value, so a copy reads it with the same key
        [SerializeField]
        private int mIndex;

        //! Real, encrypted value
        [SerializeField]
        private UInt32 mValue;
        //! Fake value, has to match the decrypted value. If not, a cheat alert will be launched
        [SerializeField]
        private UInt32 mFake;

        /// <summary>
        /// The value is stored as value XOR key, and the same XOR restores it.
        /// </summary>
        private uintProtected(uint value)
        {
            mKeys = sAllowRuntimeKeysUpdate ? (UInt32[])KEYS.Clone() : null;
            mIndex = ((sIndex += 1) % ( sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
            mFake = value;
            mValue = (value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        //! Update keys manually
        public static void UpdateKeys()
        {
            if (sAllowRuntimeKeysUpdate) PrivateUpdateKeys();
            else Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(uintProtected));
        }
        //! Update keys privately
        private static void PrivateUpdateKeys()
        {
            // Each key takes its 4 bytes from the start of its own 128-byte block. With 10 keys,
            // 1280 bytes are filled and keys are read at offsets 0, 128, …, 1152.
            var bytes = new byte[128 * KEYS.Length];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(bytes);

            for (int i = 0; i < KEYS.Length; ++i)
                KEYS[i] = BitConverter.ToUInt32(bytes, i * 128);
        }

        private UInt32[] Keys { get { return sAllowRuntimeKeysUpdate ? mKeys : KEYS; } }

        /*! Check whether the Unprotected fake during access does not match. If not, the memory was deliberatly changed!
            \param key The key used for object initialization, this one will be used! */
        private void CheckFakeChange(UInt32 key)
        {
            // A default instance, which no constructor encrypted, holds zero in both fields: it is an encrypted zero from now on
            if (mValue == 0 && mFake == 0) mValue = mFake ^ key;
            if (mFake != (mValue ^ key) && CheatDetector.IsDetectingMemoryModification) CheatDetector.DetectMemoryModification(GetType());
        }
        //! Get key, if onSet is called, a new key is selected for payload calculation
        private UInt32 GetKey(bool onSet = false)
        {
            if (onSet) mIndex = (mIndex + 1) % Keys.Length;
            return Keys[mIndex];
        }

        private uint Unprotected
        {
            get
            {
                CheckFakeChange(GetKey());
                return (mValue ^ GetKey());
            }
            set
            {
                mFake = value;
                mValue = (value ^ GetKey(true));
            }
        }

        /*! A value accessor which decrypts constantly changing encryption on mValue.
            \note In Debug Mode, there is a missinformation on the decrypted value. Do not be confused by that, its just Debug Mode! */
        public uint Value
        {
            get
            {
                return Unprotected;
            }
            set
            {
                mIndex = 0;
                mFake = value;
                mValue = (value ^ Keys[0]);
            }
        }

        // Object interface
        public int CompareTo(uintProtected obj) { return Unprotected.CompareTo(obj.Unprotected); }
        public int CompareTo(object obj)
        {
            if (obj is uintProtected) return CompareTo((uintProtected)obj);
            throw new ArgumentException("obj is not an uintProtected");
        }
        public bool Equals(uintProtected obj) { return Unprotected == obj.Unprotected; }
        public override bool Equals(object obj) { return obj is uintProtected ? Unprotected == ((uintProtected)obj).Unprotected : false; }
        /// <summary>
        /// The hash is taken from the decrypted value.
        /// </summary>
        public override int GetHashCode() { return Unprotected.GetHashCode(); }
        public static uintProtected Parse(string s) { return new uintProtected(uint.Parse(s)); }
        public static uintProtected Parse(string s, IFormatProvider provider) { return new uintProtected(uint.Parse(s, provider)); }
        public static uintProtected Parse(string s, NumberStyles style) { return new uintProtected(uint.Parse(s, style)); }
        public static uintProtected Parse(string s, NumberStyles style, IFormatProvider provider) { return new uintProtected(uint.Parse(s, style, provider)); }
        public override string ToString() { return Unprotected.ToString(); }
        public string ToString(IFormatProvider provider) { return Unprotected.ToString(provider); }
        public string ToString(string format) { return Unprotected.ToString(format); }
        public string ToString(string format, IFormatProvider provider) { return Unprotected.ToString(format, provider); }

        #region OPERATORS
        public static implicit operator uintProtected(UInt32 obj) { return new uintProtected(obj); }
        public static implicit operator UInt32(uintProtected obj) { return obj.Unprotected; }
        /// <summary>
        /// obj is a copy. The increment reads through the getter and writes through the setter,
        /// which rotates the key, and the changed copy is returned. In an unchecked context,
        /// incrementing MaxValue wraps to 0.
        /// </summary>
        public static uintProtected operator ++(uintProtected obj) { obj.Unprotected++; return obj; }
        public static uintProtected operator --(uintProtected obj) { obj.Unprotected--; return obj; }
        /// <summary>
        /// Subtracting from MaxValue flips every bit. For example, 5 becomes 4294967290 and 0
        /// becomes MaxValue.
        /// </summary>
        public static uintProtected operator !(uintProtected obj) { obj.Unprotected = UInt32.MaxValue - obj.Unprotected; return obj; }
        #endregion OPERATORS
    }
}
