/*
 * Keeps a double in memory with its 64 bits XOR-ed with a shifted form of one of ten static double
 * keys, next to a plain copy in mFake that every read checks against. Instances come only from the
 * implicit conversion and Parse, since the constructor is private. Each instance starts on a key
 * slot taken from a shared counter, and each write through Unprotected advances that slot.
 * Comparisons, formatting and the NaN and infinity tests decode through Unprotected. Keys are
 * randomized on first use of the type, and later refreshes are gated by sAllowRuntimeKeysUpdate.
 */
using AntiCheatTools.CheatDetection;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Obfuscated variables type double.
    /// Variables of this type are kept in memory in an obfuscated form 
    /// Detects cheating and memory manipulation attemps
    /// No initialization required
    /// </summary>
    [Serializable]
    public struct doubleProtected : IComparable, IFormattable, IComparable<doubleProtected>, IEquatable<doubleProtected>
    {
        /// <summary>
        /// Lays a long over the double's 8 bytes so that CalcDouble can XOR the raw bit pattern.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct doubleAsLongStruct
        {
            [FieldOffset(0)]
            public double d;
            [FieldOffset(0)]
            public long l;
        }

        /// <summary>
        /// Per-instance copy of KEYS, created only when runtime key updates are allowed.
        /// </summary>
        double[] mKeys;
        /// <summary>
        /// readonly fixes only the reference; PrivateUpdateKeys overwrites these entries in place.
        /// </summary>
        private static readonly double[] KEYS = { 1.9392E+124, 7.5077E+301, 2.7968E+37, 1.3238E+211, 3.3183E+224, 1.1337E+199, 1.421E+89, -2.859E+21, -1.3798E+301, -2.2094E+174 };
        /// <summary>
        /// Shared counter bumped by each constructor, so successive instances start on different
        /// slots.
        /// </summary>
        private static int sIndex = 0;

        /// <summary>
        /// Keys will be generated randomly at each startup, 
        /// if you want to generate keys anytime then call  the method  UpdateKeys()
        /// </summary>
        private static bool sOverrideKeysAutomatically = true;
        private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Current key slot, kept below Keys.Length by the modulo. Serialized with the value, so
        /// that a copy reads it with the same key.
        /// </summary>
        [SerializeField]
        int mIndex;
        /// <summary>
        /// The value with its bits XOR-ed by the shifted current key; reads decode this field.
        /// </summary>
        [SerializeField]
        private double mValue;
        /// <summary>
        /// Plain copy, read only by CheckFakeChange.
        /// </summary>
        [SerializeField]
        private double mFake;

        static doubleProtected()
        {
            if (sOverrideKeysAutomatically)
                PrivateUpdateKeys();
        }

        /// <summary>
        /// With runtime updates off and sIndex at 0, the first instance gets slot 1 and the
        /// eleventh gets slot 1 again.
        /// </summary>
        doubleProtected(double value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new double[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = value;
            mValue = CalcDouble(value, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// Only instances built after a refresh get the new keys, since earlier ones hold copies.
        /// With updates off, it only logs a warning.
        /// </summary>
        public static void UpdateKeys()
        {
            if (sAllowRuntimeKeysUpdate)
                PrivateUpdateKeys();
            else
            {
                Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(doubleProtected));
            }
        }

        /// <summary>
        /// Each key takes the first 8 bytes of its own 128-byte block. A random pattern may form
        /// NaN or infinity, but CalcDouble uses only the key's bits.
        /// </summary>
        static void PrivateUpdateKeys()
        {
            byte[] randomBytes = new byte[128 * KEYS.Length];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(randomBytes);
            for (int i = 0; i < KEYS.Length; ++i)
            {
                KEYS[i] = BitConverter.ToDouble(randomBytes, i * 128);
            }
        }

        double[] Keys
        {
            get
            {
                return sAllowRuntimeKeysUpdate ? mKeys : KEYS;
            }
        }

        /// <summary>
        /// Equals is used instead of != because NaN.Equals(NaN) is true while NaN == NaN is false,
        /// so a stored NaN passes the check. mValue == 0 holds for both +0 and -0.
        /// </summary>
        void CheckFakeChange(double key)
        {
            // A default instance, which no constructor scrambled, holds zero in both fields: it is
            // a scrambled zero from now on.
            if (mValue == 0 && mFake == 0)
                mValue = CalcDouble(mFake, key);
            if (!mFake.Equals(CalcDouble(mValue, key)))
            {
                if (CheatDetector.IsDetectingMemoryModification)
                    CheatDetector.DetectMemoryModification(GetType());
            }
        }

        /// <summary>
        /// With onSet, the slot advances and wraps before the key is returned: slot 9 with ten keys
        /// becomes 0.
        /// </summary>
        private double GetKey(bool onSet = false)
        {
            if (onSet)
                mIndex = (++mIndex) % Keys.Length;
            return Keys[mIndex];
        }

        /// <summary>
        /// The getter checks and decodes with the current key without moving the slot. The setter
        /// advances the slot first and then rewrites both fields.
        /// </summary>
        double Unprotected
        {
            get { CheckFakeChange(GetKey()); return CalcDouble(mValue, GetKey()); }
            set
            {
                mFake = value;
                mValue = CalcDouble(value, GetKey(true));
            }
        }

        public double Value
        {
            get
            {
                return Unprotected;
            }
            set
            {
                // The setter scrambles the value with slot 0.
                mIndex = 0;
                mFake = value;
                mValue = CalcDouble(value, Keys[0]);
            }
        }

        static double CalcDouble(double value, double key)
        {
            var x = new doubleAsLongStruct() { d = value };
            var y = new doubleAsLongStruct() { d = key };
            // The shift on a long is arithmetic. For a negative key, the top bits of the mask are
            // ones: a key with only the sign bit set yields a mask whose top five bits are set, so
            // the value's sign and top four exponent bits flip. XOR-ing again with the same mask
            // restores them.
            x.l ^= y.l >> 4;
            return x.d;
        }

        /// <summary>
        /// Compares the plain values.
        /// </summary>
        public int CompareTo(doubleProtected obj)
        {
            return Unprotected.CompareTo(obj.Unprotected);
        }

        public int CompareTo(object obj)
        {
            if (obj is doubleProtected)
                return this.CompareTo((doubleProtected)obj);
            else
                throw new ArgumentException("obj is not an doubleProtected");
        }

        /// <summary>
        /// Equality also compares the plain values.
        /// </summary>
        public bool Equals(doubleProtected obj)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==.
            return Unprotected.Equals(obj.Unprotected);
        }

        public override bool Equals(object obj)
        {
            if (obj is doubleProtected)
                return Unprotected.Equals(((doubleProtected)obj).Unprotected);
            else
                return false;
        }

        public override int GetHashCode()
        {
            return Unprotected.GetHashCode();
        }

        /// <summary>
        /// double.Parse uses the current culture and throws for null or a badly formed string.
        /// </summary>
        public static doubleProtected Parse(string s)
        {
            return new doubleProtected(double.Parse(s));
        }

        public static doubleProtected Parse(string s, IFormatProvider provider)
        {
            return new doubleProtected(double.Parse(s, provider));
        }

        public static doubleProtected Parse(string s, NumberStyles style)
        {
            return new doubleProtected(double.Parse(s, style));
        }

        public static doubleProtected Parse(string s, NumberStyles style, IFormatProvider provider)
        {
            return new doubleProtected(double.Parse(s, style, provider));
        }

        public override string ToString()
        {
            return Unprotected.ToString();
        }

        public string ToString(IFormatProvider provider)
        {
            return Unprotected.ToString(provider);
        }

        public string ToString(string format)
        {
            return Unprotected.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return Unprotected.ToString(format, provider);
        }

        public static bool IsInfinity(doubleProtected d)
        {
            return double.IsInfinity(d.Unprotected);
        }

        public static bool IsNaN(doubleProtected d)
        {
            return double.IsNaN(d.Unprotected);
        }

        /// <summary>
        /// d reaches double.IsNegativeInfinity through the implicit conversion, which decodes and
        /// checks it.
        /// </summary>
        public static bool IsNegativeInfinity(doubleProtected d)
        {
            return double.IsNegativeInfinity(d);
        }

        public static bool IsPositiveInfinity(doubleProtected d)
        {
            return double.IsPositiveInfinity(d);
        }

        /// <summary>
        /// Each conversion runs the constructor and so advances the shared counter.
        /// </summary>
        public static implicit operator doubleProtected(double obj)
        {
            return new doubleProtected(obj);
        }

        public static implicit operator double(doubleProtected obj)
        {
            return obj.Unprotected;
        }

        /// <summary>
        /// obj is a copy. The increment writes through the setter, which moves to the next key
        /// slot, and the changed copy is returned.
        /// </summary>
        public static doubleProtected operator ++(doubleProtected obj)
        {
            ++obj.Unprotected;
            return obj;
        }

        public static doubleProtected operator --(doubleProtected obj)
        {
            --obj.Unprotected;
            return obj;
        }
    }
}
