/*
 * Keeps a char in memory XOR-ed with one of ten static keys, next to a plain copy in mFake, so
 * that every read can check that the two still agree and report a mismatch to CheatDetector. The
 * static constructor replaces the built-in keys with random ones when the type is first used. Each
 * new instance takes its starting key slot from a shared counter. Each write through Unprotected
 * moves to the next slot, so the stored bits change even when the character does not. Comparisons,
 * formatting and the char helpers all decode through Unprotected, and implicit conversions in both
 * directions let the struct stand in for char.
 */
using AntiCheatTools.CheatDetection;
using System;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// An obfuscated type of char
    /// </summary>
    [Serializable]
    public struct charProtected : IComparable, IComparable<charProtected>, IEquatable<charProtected>
    {
        /// <summary>
        /// Per-instance copy of KEYS, made only when sAllowRuntimeKeysUpdate is true; otherwise it
        /// is null and Keys falls back to the static array. Because it is a fresh array, an
        /// instance keeps the keys it was built with after UpdateKeys refreshes KEYS.
        /// </summary>
        char[] mKeys;
        /// <summary>
        /// readonly fixes only the array reference, so PrivateUpdateKeys can overwrite the entries
        /// in place.
        /// </summary>
        private static readonly char[] KEYS = { '믏', '\uEB91', '⯘', '믳', '鲟', '溂', 'ൽ', 'Ꮱ', '\uF36B', '酭' };
        /// <summary>
        /// Shared counter bumped by every constructor call, so successive instances start on
        /// different key slots.
        /// </summary>
        private static int sIndex = 0;

        /// <summary>
        /// When true, the static constructor randomizes KEYS before any instance is built.
        /// </summary>
        private static bool sOverrideKeysAutomatically = true;
        /// <summary>
        /// Chooses between per-instance key copies (true) and the shared static array (false), and
        /// decides whether UpdateKeys does anything.
        /// </summary>
        private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Slot of the key currently paired with mValue. The modulo keeps it in the range 0 to
        /// Keys.Length - 1. Serialized with the value, so that a copy reads it with the same key.
        /// </summary>
        [SerializeField]
        int mIndex;
        /// <summary>
        /// The character XOR-ed with Keys[mIndex]; this is the field that reads decode.
        /// </summary>
        [SerializeField]
        private char mValue;
        /// <summary>
        /// Plain copy of the character; it is read only by CheckFakeChange, as the value mValue
        /// must decode to.
        /// </summary>
        [SerializeField]
        private char mFake;

        static charProtected()
        {
            if (sOverrideKeysAutomatically)
                PrivateUpdateKeys();
        }

        /// <summary>
        /// The slot comes from the shared counter. With the runtime flag off and sIndex at 0, the
        /// first instance gets slot 1 (1 % 10), the second gets slot 2, and the eleventh gets slot
        /// 1 again.
        /// </summary>
        charProtected(char value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new char[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            // The ternary takes the length of the same array that the next lines index; mKeys is a
            // copy of KEYS, so the two lengths match.
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = value;
            // XOR with the same key is its own inverse, so XOR-ing mValue with Keys[mIndex] later
            // gives value back.
            mValue = (char)(value ^ (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// When runtime updates are on, instances hold their own mKeys copies, so refreshing KEYS
        /// affects only instances created afterwards. When they are off, it only logs a warning.
        /// </summary>
        public static void UpdateKeys()
        {
            if (sAllowRuntimeKeysUpdate)
                PrivateUpdateKeys();
            else
            {
                Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(charProtected));
            }
        }

        /// <summary>
        /// Draws 128 random bytes per key from the cryptographic RNG and builds each key from the
        /// first two bytes of its 128-byte block.
        /// </summary>
        static void PrivateUpdateKeys()
        {
            byte[] randomBytes = new byte[128 * KEYS.Length];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(randomBytes);
            for (int i = 0; i < KEYS.Length; ++i)
            {
                KEYS[i] = BitConverter.ToChar(randomBytes, i * 128);
            }
        }

        char[] Keys
        {
            get
            {
                return sAllowRuntimeKeysUpdate ? mKeys : KEYS;
            }
        }

        /// <summary>
        /// A mismatch means one field changed without the other. It is reported only while
        /// detection is on, and the caller still gets the value decoded from mValue.
        /// </summary>
        void CheckFakeChange(char key)
        {
            // A default instance, which no constructor scrambled, holds zero in both fields: it is
            // a scrambled zero from now on.
            if (mValue == 0 && mFake == 0)
                mValue = (char)(mFake ^ key);
            // XOR of two chars yields an int; the cast brings it back to 16 bits before it is
            // compared with mFake.
            if (mFake != (ushort)(mValue ^ key))
            {
                if (CheatDetector.IsDetectingMemoryModification)
                    CheatDetector.DetectMemoryModification(GetType());
            }
        }

        /// <summary>
        /// With onSet, the slot advances and wraps before the key is returned: mIndex 9 with ten
        /// keys becomes 0. This changes the struct itself, so on a copy the new slot stays in that
        /// copy.
        /// </summary>
        private char GetKey(bool onSet = false)
        {
            if (onSet)
                mIndex = (++mIndex) % Keys.Length;
            return Keys[mIndex];
        }

        /// <summary>
        /// The getter checks and decodes with the current key and leaves the slot alone. The setter
        /// advances the slot first and then rewrites both fields with the new key.
        /// </summary>
        char Unprotected
        {
            // Neither GetKey call passes onSet, so the check and the decode use the same key.
            get { CheckFakeChange(GetKey()); return (char)(mValue ^ GetKey()); }
            set
            {
                mFake = value;
                mValue = (char)(value ^ GetKey(true));
            }
        }

        /// <summary>
        /// The setter scrambles the given value with slot 0. The getter reads it as every member does.
        /// </summary>
        public char Value
        {
            get
            {
                return Unprotected;
            }
            set
            {
                // Resetting the slot to 0 pairs it with the Keys[0] used below, so later reads
                // decode with that same key.
                mIndex = 0;
                mFake = value;
                mValue = (char)(value ^ Keys[0]);
            }
        }

        /// <summary>
        /// Compares the plain characters.
        /// </summary>
        public int CompareTo(charProtected obj)
        {
            // Both sides are decoded, so each one runs its own tamper check.
            return Unprotected.CompareTo(obj.Unprotected);
        }

        /// <summary>
        /// Anything that is not a boxed charProtected, including null, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is charProtected)
                return this.CompareTo((charProtected)obj);
            else
                throw new ArgumentException("obj is not an charProtected");
        }

        /// <summary>
        /// Equality also looks at the plain characters.
        /// </summary>
        public bool Equals(charProtected obj)
        {
            return Unprotected == obj.Unprotected;
        }

        public override bool Equals(object obj)
        {
            if (obj is charProtected)
                return Unprotected == ((charProtected)obj).Unprotected;
            else
                return false;
        }

        /// <summary>
        /// The hash comes from the plain char, so equal characters hash alike whatever their key
        /// slots.
        /// </summary>
        public override int GetHashCode()
        {
            return Unprotected.GetHashCode();
        }

        /// <summary>
        /// char.Parse accepts only a string of exactly one character and throws otherwise. The
        /// result gets a new slot from the counter.
        /// </summary>
        public static charProtected Parse(string s)
        {
            return new charProtected(char.Parse(s));
        }

        public override string ToString()
        {
            return Unprotected.ToString();
        }

        public static String ToString(charProtected c)
        {
            return c.Unprotected.ToString();
        }

        public string ToString(IFormatProvider provider)
        {
            return Unprotected.ToString(provider);
        }

        /// <summary>
        /// Both arguments reach char.ConvertToUtf32 through the implicit conversion to char, which
        /// decodes and checks each one.
        /// </summary>
        public static int ConvertToUtf32(charProtected highSurrogate, charProtected lowSurrogate)
        {
            return char.ConvertToUtf32(highSurrogate, lowSurrogate);
        }

        public static double GetNumericValue(charProtected c)
        {
            return char.GetNumericValue(c);
        }

        public static UnicodeCategory GetUnicodeCategory(charProtected c)
        {
            return char.GetUnicodeCategory(c);
        }

        public static bool IsControl(charProtected c)
        {
            return char.IsControl(c);
        }

        public static bool IsDigit(charProtected c)
        {
            return char.IsDigit(c);
        }

        public static bool IsHighSurrogate(charProtected c)
        {
            return char.IsHighSurrogate(c);
        }

        public static bool IsLetter(charProtected c)
        {
            return char.IsLetter(c);
        }

        public static bool IsLetterOrDigit(charProtected c)
        {
            return char.IsLetterOrDigit(c);
        }

        public static bool IsLower(charProtected c)
        {
            return char.IsLower(c);
        }

        public static bool IsLowSurrogate(charProtected c)
        {
            return char.IsLowSurrogate(c);
        }

        public static bool IsNumber(charProtected c)
        {
            return char.IsNumber(c);
        }

        public static bool IsPunctuation(charProtected c)
        {
            return char.IsPunctuation(c);
        }

        public static bool IsSeparator(charProtected c)
        {
            return char.IsSeparator(c);
        }

        public static bool IsSurrogate(charProtected c)
        {
            return char.IsSurrogate(c);
        }

        public static bool IsSurrogatePair(charProtected highSurrogate, charProtected lowSurrogate)
        {
            return char.IsSurrogatePair(highSurrogate, lowSurrogate);
        }

        public static bool IsSymbol(charProtected c)
        {
            return char.IsSymbol(c);
        }
        public static bool IsUpper(charProtected c)
        {
            return char.IsUpper(c);
        }

        public static bool IsWhiteSpace(charProtected c)
        {
            return char.IsWhiteSpace(c);
        }

        /// <summary>
        /// The char result turns back into a charProtected through the implicit operator, which
        /// builds a new instance on the next counter slot.
        /// </summary>
        public static charProtected ToLower(charProtected c)
        {
            return char.ToLower(c);
        }

        public static charProtected ToLower(charProtected c, CultureInfo culture)
        {
            return char.ToLower(c, culture);
        }

        public static charProtected ToLowerInvariant(charProtected c)
        {
            return char.ToLowerInvariant(c);
        }

        public static charProtected ToUpper(charProtected c)
        {
            return char.ToUpper(c);
        }

        public static charProtected ToUpper(charProtected c, CultureInfo culture)
        {
            return char.ToUpper(c, culture);
        }

        public static charProtected ToUpperInvariant(charProtected c)
        {
            return char.ToUpperInvariant(c);
        }

        /// <summary>
        /// Every conversion runs the constructor, so it also advances the shared counter.
        /// </summary>
        public static implicit operator charProtected(char obj)
        {
            return new charProtected(obj);
        }

        public static implicit operator char(charProtected obj)
        {
            return obj.Unprotected;
        }

        /// <summary>
        /// obj is a copy. The increment reads through the getter and writes through the setter,
        /// which moves to the next key slot, and the changed copy is returned.
        /// </summary>
        public static charProtected operator ++(charProtected obj)
        {
            ++obj.Unprotected;
            return obj;
        }

        public static charProtected operator --(charProtected obj)
        {
            --obj.Unprotected;
            return obj;
        }

        /// <summary>
        /// -(x + 1) equals the bitwise complement of x, so 'A' (65) becomes (char)(-66), which is
        /// 65470.
        /// </summary>
        public static charProtected operator !(charProtected obj)
        {
            obj.Unprotected = (char)(-(obj.Unprotected + 1));
            return obj;
        }
    }
}
