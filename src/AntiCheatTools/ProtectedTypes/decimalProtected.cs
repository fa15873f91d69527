/*
 * Keeps a decimal in memory with all 128 of its bits XOR-ed with one of ten static decimal keys,
 * next to a plain copy in mFake that every read checks against. The constructors take decimal,
 * float, int, long, uint, ulong, an int[] of bits or the five-part form. Each one turns its input
 * into a decimal and scrambles it with a key slot taken from a shared counter. The arithmetic,
 * rounding, conversion and formatting helpers decode through Unprotected and call the matching
 * System.Decimal method. Decimal results go back through the implicit conversion, which picks a
 * new slot. Keys are randomized on first use of the type, and later refreshes are gated by
 * sAllowRuntimeKeysUpdate.
 */
using AntiCheatTools.CheatDetection;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// An obfuscated type of decimal
    /// Variables of this type are kept in memory in an obfuscated form 
    /// Detects cheating and memory manipulation attempts
    /// No initialization required
    /// </summary>
    public struct decimalProtected : IComparable, IFormattable, IComparable<decimalProtected>, IEquatable<decimalProtected>
    {
        /// <summary>
        /// Explicit layout lays two longs over the decimal's 16 bytes, l1 on bytes 0 to 7 and l2 on
        /// bytes 8 to 15, so CalcDecimal can XOR raw bits.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct decimalAsTwoLongStruct
        {
            [FieldOffset(0)]
            public decimal d;
            [FieldOffset(0)]
            public long l1;
            [FieldOffset(8)]
            public long l2;
        }

        /// <summary>
        /// Per-instance copy of KEYS, created only when runtime key updates are allowed and null
        /// otherwise.
        /// </summary>
        decimal[] mKeys;
        /// <summary>
        /// readonly fixes only the reference; PrivateUpdateKeys overwrites these entries when the
        /// type is first used.
        /// </summary>
        private static readonly decimal[] KEYS = { new decimal(692060160, 10428581, 1214166029, false, 0), new decimal(-1996488704, -1807597825, 1287166987, false, 0), new decimal(423624704, -1306654235, -1619504906, false, 0), new decimal(234881024, 708937405, -787985265, true, 0), new decimal(255852544, 1149417732, -1967963147, false, 0), new decimal(1186988032, -802880373, 1977135360, true, 0), new decimal(-918552576, -1513019315, -1933038827, true, 0), new decimal(-616562688, -1733031172, 1410194118, true, 0), new decimal(-1191182336, -1854142703, 918954582, true, 0), new decimal(-964689920, 37300180, 2035772809, true, 0) };
        /// <summary>
        /// Shared counter bumped by each constructor, so successive instances start on different
        /// key slots.
        /// </summary>
        private static int sIndex = 0;

        /// <summary>
        /// Keys will be generated randomly at each startup, 
        /// if you want to generate keys anytime then call  the method  UpdateKeys()
        /// </summary>
        private static bool sOverrideKeysAutomatically = true;
        /// <summary>
        /// Chooses per-instance key copies over the static array and decides whether UpdateKeys
        /// does anything.
        /// </summary>
        private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Key slot currently paired with mValue.
        /// </summary>
        int mIndex;
        /// <summary>
        /// The value XOR-ed bit for bit with Keys[mIndex]; reads decode this field.
        /// </summary>
        private decimal mValue;
        /// <summary>
        /// Plain copy, read only by CheckFakeChange to confirm that mValue still decodes to it.
        /// </summary>
        private decimal mFake;

        static decimalProtected()
        {
            if (sOverrideKeysAutomatically)
                PrivateUpdateKeys();
        }

        /// <summary>
        /// With runtime updates off and sIndex at 0, the first instance gets slot 1 and the tenth
        /// gets slot 0 (10 % 10).
        /// </summary>
        public decimalProtected(decimal value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = value;
            mValue = CalcDecimal(value, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// The explicit float-to-decimal cast throws OverflowException for NaN, infinity or a
        /// magnitude outside decimal's range.
        /// </summary>
        public decimalProtected(float value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = (decimal)value;
            mValue = CalcDecimal(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        public decimalProtected(int value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = (decimal)value;
            mValue = CalcDecimal(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// new decimal(int[]) throws for a null array, a length other than four or an invalid flags
        /// word.
        /// </summary>
        public decimalProtected(int[] bits)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = new decimal(bits);
            mValue = CalcDecimal(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// Same steps as the other constructors: the value is widened to decimal and then XOR-ed
        /// with the key at the counter's slot.
        /// </summary>
        public decimalProtected(long value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = new decimal(value);
            mValue = CalcDecimal(mFake, KEYS[mIndex]);
        }

        public decimalProtected(uint value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = new decimal(value);
            mValue = CalcDecimal(mFake, KEYS[mIndex]);
        }

        public decimalProtected(ulong value)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = new decimal(value);
            mValue = CalcDecimal(mFake, KEYS[mIndex]);
        }

        /// <summary>
        /// The decimal constructor throws ArgumentOutOfRangeException when scale is above 28.
        /// </summary>
        public decimalProtected(int lo, int mid, int hi, bool isNegative, byte scale)
        {
            if (sAllowRuntimeKeysUpdate)
            {
                mKeys = new decimal[KEYS.Length];
                Array.Copy(KEYS, mKeys, KEYS.Length);
            }
            else
                mKeys = null;
            mIndex = (++sIndex) % (sAllowRuntimeKeysUpdate ? mKeys.Length : KEYS.Length);
            mFake = new decimal(lo, mid, hi, isNegative, scale);
            mValue = CalcDecimal(mFake, KEYS[mIndex]);
        }

        /// <summary>
        /// Instances built while runtime updates are on keep their own key copies, so a refresh
        /// affects only later instances. With updates off, it only logs a warning.
        /// </summary>
        public static void UpdateKeys()
        {
            if (sAllowRuntimeKeysUpdate)
                PrivateUpdateKeys();
            else
            {
                Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(decimalProtected));
            }
        }

        /// <summary>
        /// Each key is built from four ints read at offsets 0, 32, 64 and 96 of its 128-byte block;
        /// for key 2 that is bytes 256, 288, 320 and 352. The fourth int is then replaced (see
        /// below).
        /// </summary>
        static void PrivateUpdateKeys()
        {
            byte[] randomBytes = new byte[128 * KEYS.Length];
            System.Random rand = new System.Random();
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(randomBytes);
            for (int i = 0; i < KEYS.Length; ++i)
            {
                // ToArray runs the lambda at once, while i still holds this key's index.
                int[] bits = Enumerable.Range(0, 4).Select(x => BitConverter.ToInt32(randomBytes, i * 128 + x * 32)).ToArray();
                // The flags word becomes either the sign bit alone or zero, so each key has scale
                // 0 and a random sign. The decimal constructor would reject random flag bits.
                bits[3] = rand.Next(0, 2) == 1 ? int.MinValue : 0;
                KEYS[i] = new decimal(bits);
            }
        }

        decimal[] Keys
        {
            get
            {
                return sAllowRuntimeKeysUpdate ? mKeys : KEYS;
            }
        }

        /// <summary>
        /// A mismatch is reported only while detection is on, and the read still returns the value
        /// decoded from mValue. decimal == compares numerically, so any zero scale or sign counts
        /// as the zero case.
        /// </summary>
        void CheckFakeChange(decimal key)
        {
            // A default instance, which no constructor scrambled, holds zero in both fields: it is
            // a scrambled zero from now on.
            if (mValue == 0 && mFake == 0)
                mValue = CalcDecimal(mFake, key);
            if (mFake != CalcDecimal(mValue, key))
            {
                if (CheatDetector.IsDetectingMemoryModification)
                    CheatDetector.DetectMemoryModification(GetType());
            }
        }

        /// <summary>
        /// With onSet, the slot advances and wraps before the key is returned: slot 9 with ten keys
        /// becomes 0. The change stays in this copy of the struct.
        /// </summary>
        private decimal GetKey(bool onSet = false)
        {
            if (onSet)
                mIndex = (++mIndex) % Keys.Length;
            return Keys[mIndex];
        }

        /// <summary>
        /// The getter checks and decodes with the current key and leaves the slot alone. The setter
        /// moves to the next slot and rewrites both fields.
        /// </summary>
        decimal Unprotected
        {
            get { CheckFakeChange(GetKey()); return CalcDecimal(mValue, GetKey()); }
            set
            {
                mFake = value;
                mValue = CalcDecimal(value, GetKey(true));
            }
        }

        public decimal Value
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
                mValue = CalcDecimal(value, Keys[0]);
            }
        }

        /// <summary>
        /// XOR-ing twice with the same key restores the original bits, so this one routine both
        /// scrambles and decodes. A random key's flags word has no bits set except possibly the
        /// sign, so the XOR keeps the value's scale bits and the result is still a valid decimal.
        /// </summary>
        static decimal CalcDecimal(decimal value, decimal key)
        {
            var x = new decimalAsTwoLongStruct() { d = value };
            var y = new decimalAsTwoLongStruct() { d = key };
            x.l1 ^= y.l1;
            x.l2 ^= y.l2;

            return x.d;
        }

        /// <summary>
        /// Compares the plain values.
        /// </summary>
        public int CompareTo(decimalProtected obj)
        {
            return Unprotected.CompareTo(obj.Unprotected);
        }

        /// <summary>
        /// Null or any other type throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is decimalProtected)
                return this.CompareTo((decimalProtected)obj);
            else
                throw new ArgumentException("obj is not an decimalProtected");
        }

        /// <summary>
        /// Equality also compares the plain values.
        /// </summary>
        public bool Equals(decimalProtected obj)
        {
            // decimal == ignores scale, so 1.0 and 1.00 compare equal.
            return Unprotected == obj.Unprotected;
        }

        public override bool Equals(object obj)
        {
            if (obj is decimalProtected)
                return Unprotected == ((decimalProtected)obj).Unprotected;
            else
                return false;
        }

        /// <summary>
        /// Equal decimals hash alike, so 1.0 and 1.00 give the same hash here too.
        /// </summary>
        public override int GetHashCode()
        {
            return Unprotected.GetHashCode();
        }

        /// <summary>
        /// decimal.Parse reads with the current culture and throws for null, a badly formed string
        /// or a value outside decimal's range.
        /// </summary>
        public static decimalProtected Parse(string s)
        {
            return new decimalProtected(decimal.Parse(s));
        }

        public static decimalProtected Parse(string s, IFormatProvider provider)
        {
            return new decimalProtected(decimal.Parse(s, provider));
        }

        public static decimalProtected Parse(string s, NumberStyles style)
        {
            return new decimalProtected(decimal.Parse(s, style));
        }

        public static decimalProtected Parse(string s, NumberStyles style, IFormatProvider provider)
        {
            return new decimalProtected(decimal.Parse(s, style, provider));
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

        /// <summary>
        /// The decimal result converts back through the implicit operator, so each call builds a
        /// new instance on the next counter slot. A sum outside decimal's range throws
        /// OverflowException.
        /// </summary>
        public static decimalProtected Add(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Add(d1.Unprotected, d2.Unprotected);
        }

        public static decimalProtected Ceiling(decimalProtected d)
        {
            return decimal.Ceiling(d.Unprotected);
        }

        public static int Compare(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Compare(d1.Unprotected, d2.Unprotected);
        }

        /// <summary>
        /// Throws DivideByZeroException when d2 decodes to zero.
        /// </summary>
        public static decimalProtected Divide(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Divide(d1.Unprotected, d2.Unprotected);
        }

        public static bool Equals(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Equals(d1.Unprotected, d2.Unprotected);
        }

        public static decimalProtected Floor(decimalProtected d)
        {
            return decimal.Floor(d.Unprotected);
        }

        /// <summary>
        /// The argument is an ordinary long, so only the result is scrambled.
        /// </summary>
        public static decimalProtected FromOACurrency(long cy)
        {
            return decimal.FromOACurrency(cy);
        }

        /// <summary>
        /// Returns the plain bits of the decoded value, not the scrambled ones.
        /// </summary>
        public static int[] GetBits(decimalProtected d)
        {
            return decimal.GetBits(d.Unprotected);
        }

        public static decimalProtected Multiply(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Multiply(d1.Unprotected, d2.Unprotected);
        }

        public static decimalProtected Negate(decimalProtected d)
        {
            return decimal.Negate(d.Unprotected);
        }

        public static decimalProtected Remainder(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Remainder(d1.Unprotected, d2.Unprotected);
        }

        /// <summary>
        /// With no mode given, decimal.Round rounds midpoints to even: 2.5 becomes 2 and 3.5
        /// becomes 4.
        /// </summary>
        public static decimalProtected Round(decimalProtected d)
        {
            return decimal.Round(d.Unprotected);
        }

        public static decimalProtected Round(decimalProtected d, int decimals)
        {
            return decimal.Round(d.Unprotected, decimals);
        }

        public static decimalProtected Round(decimalProtected d, MidpointRounding mode)
        {
            return decimal.Round(d.Unprotected, mode);
        }

        public static decimalProtected Round(decimalProtected d, int decimals, MidpointRounding mode)
        {
            return decimal.Round(d.Unprotected, decimals, mode);
        }

        public static decimalProtected Subtract(decimalProtected d1, decimalProtected d2)
        {
            return decimal.Subtract(d1.Unprotected, d2.Unprotected);
        }

        /// <summary>
        /// Drops the fraction and throws OverflowException when the result falls outside 0 to 255.
        /// </summary>
        public static byte ToByte(decimalProtected value)
        {
            return decimal.ToByte(value.Unprotected);
        }

        public static double ToDouble(decimalProtected d)
        {
            return decimal.ToDouble(d.Unprotected);
        }

        public static short ToInt16(decimalProtected value)
        {
            return decimal.ToInt16(value.Unprotected);
        }

        /// <summary>
        /// Truncates toward zero, so -2.7 gives -2, and it throws OverflowException outside the int
        /// range.
        /// </summary>
        public static int ToInt32(decimalProtected d)
        {
            return decimal.ToInt32(d.Unprotected);
        }

        public static long ToInt64(decimalProtected d)
        {
            return decimal.ToInt64(d.Unprotected);
        }

        public static long ToOACurrency(decimalProtected value)
        {
            return decimal.ToOACurrency(value.Unprotected);
        }

        public static sbyte ToSByte(decimalProtected value)
        {
            return decimal.ToSByte(value.Unprotected);
        }

        public static float ToSingle(decimalProtected d)
        {
            return decimal.ToSingle(d.Unprotected);
        }

        public static ushort ToUInt16(decimalProtected value)
        {
            return decimal.ToUInt16(value.Unprotected);
        }

        public static uint ToUInt32(decimalProtected d)
        {
            return decimal.ToUInt32(d.Unprotected);
        }

        public static ulong ToUInt64(decimalProtected d)
        {
            return decimal.ToUInt64(d.Unprotected);
        }

        public static decimalProtected Truncate(decimalProtected d)
        {
            return decimal.Truncate(d.Unprotected);
        }

        /// <summary>
        /// Each conversion runs the decimal constructor and so advances the shared counter.
        /// </summary>
        public static implicit operator decimalProtected(decimal obj)
        {
            return new decimalProtected(obj);
        }

        public static implicit operator decimal(decimalProtected obj)
        {
            return obj.Unprotected;
        }

        /// <summary>
        /// obj is a copy. The increment reads, adds one and writes through the setter, which moves
        /// to the next key slot, and the changed copy is returned.
        /// </summary>
        public static decimalProtected operator ++(decimalProtected obj)
        {
            ++obj.Unprotected;
            return obj;
        }

        public static decimalProtected operator --(decimalProtected obj)
        {
            --obj.Unprotected;
            return obj;
        }
    }
}
