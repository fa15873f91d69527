/*
 * Keeps a string in memory only in XOR-encrypted form, next to a plain decoy copy, and reports a
 * memory-modification cheat when decrypting the stored text no longer gives back the decoy. The
 * static constructor fills the static key table with strings made from GUIDs. Each new instance
 * takes the next index of a shared counter, and each write through the private Unprotected setter
 * moves on to the following key. Almost every public member decrypts through Unprotected, calls
 * the matching System.String method, and wraps any string result back into a new stringProtected
 * through the implicit conversion, so equality, hashing and ordering all work on the decrypted
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using AntiCheatTools.CheatDetection;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Unity serializes mIndex, mValue and mFake because of their SerializeField attributes; mKeys
    /// has no such attribute, so a deserialized copy reads with the index and ciphertext it was
    /// saved with.
    /// </summary>
    [Serializable]
    public sealed class stringProtected : IComparable, ICloneable, IComparable<stringProtected>, IEquatable<stringProtected>
    {
        #region STATIC
        //! Default keys, replaced on initialization when sOverrideKeysAutomatically is set
        private static readonly string[] KEYS = { "KEY_PLACEHOLDER_0", "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5", "KEY_PLACEHOLDER_6", "KEY_PLACEHOLDER_7", "KEY_PLACEHOLDER_8" };
        //! Current index
        private static int sIndex = 0;
        //! Should the keys be overwritten automatically on initialization? Affects next instances.
        private static bool sOverrideKeysAutomatically = true;
        //! Keys shall be updated between individual instances?
        private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Static field initializers run before this body, so sOverrideKeysAutomatically already
        /// holds its initial value here, and the keys are replaced once, before any instance is
        /// built.
        /// </summary>
        static stringProtected()
        {
            // When the flag is false, the literal entries of KEYS stay in use as the keys.
            if (sOverrideKeysAutomatically) PrivateUpdateKeys();
        }
        #endregion

        /// <summary>
        /// Holds this instance's own copy of KEYS, but only when runtime key updates are allowed;
        /// otherwise it stays null and Keys reads the shared static table.
        /// </summary>
        private string[] mKeys;
        //! Which key will be used on next access? Serialized with the value, so a copy reads it with the same key
        [SerializeField]
        private int mIndex;

        //! Real, encrypted value
        [SerializeField]
        private string mValue;
        //! Fake value, has to match the decrypted value. If not, a cheat alert will be launched
        [SerializeField]
        private string mFake;

        /// <summary>
        /// A null value throws from CalcString, which reads value.Length.
        /// </summary>
        public stringProtected(string value)
        {
            // Cloning gives the instance its own snapshot, so a later UpdateKeys changes KEYS
            // without changing the keys this instance decrypts with.
            mKeys = sAllowRuntimeKeysUpdate ? (string[])KEYS.Clone() : null;
            // The shared counter is incremented before the modulo, so with 9 keys the first
            // instance gets index 1, the eighth gets 8 and the ninth gets 0, and instances built
            // in a row use different keys.
            mIndex = ((sIndex += 1) % ( sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
            // The decoy keeps the plain text; CheckFakeChange later compares it with the decrypted
            // mValue.
            mFake = value;
            // Encrypts with the key chosen just above, so mValue and mIndex agree from the start.
            mValue = CalcString(value, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        /// <summary>
        /// Builds the decoy from the character array first, then encrypts that string, in the same
        /// steps as the string constructor.
        /// </summary>
        public stringProtected(Char[] value)
        {
            mKeys = sAllowRuntimeKeysUpdate ? (string[])KEYS.Clone() : null;
            mIndex = ((sIndex += 1) % ( sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
            mFake = new String(value);
            mValue = CalcString(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        /// <summary>
        /// The text is c repeated count times; string's constructor rejects a negative count before
        /// any encryption happens.
        /// </summary>
        public stringProtected(Char c, Int32 count)
        {
            mKeys = sAllowRuntimeKeysUpdate ? (string[])KEYS.Clone() : null;
            mIndex = ((sIndex += 1) % ( sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
            mFake = new String(c, count);
            mValue = CalcString(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        /// <summary>
        /// Only the chosen slice of the array is copied and encrypted; string's constructor checks
        /// the range.
        /// </summary>
        public stringProtected(Char[] value, Int32 startIndex, Int32 length)
        {
            mKeys = sAllowRuntimeKeysUpdate ? (string[])KEYS.Clone() : null;
            mIndex = ((sIndex += 1) % ( sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
            mFake = new String(value, startIndex, length);
            mValue = CalcString(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        //! Update keys manually
        public static void UpdateKeys()
        {
            // Only regenerates KEYS when instances hold their own cloned keys; if they read KEYS
            // directly, new keys would make the stored mValue of existing instances decrypt to
            // different text.
            if (sAllowRuntimeKeysUpdate) PrivateUpdateKeys();
            else Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(stringProtected));
        }
        //! Update keys privately
        private static void PrivateUpdateKeys()
        {
            // Each key is a fresh GUID with its dashes removed, which leaves 32 hexadecimal
            // characters; the Substring keeps all 32.
            for (int i = 0; i < KEYS.Length; ++i)
                KEYS[i] = Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 32);
        }

        /// <summary>
        /// Every read and write of a key goes through this selector, so the runtime-update flag
        /// decides for all members whether the per-instance copy or the shared table is used.
        /// </summary>
        private string[] Keys { get { return sAllowRuntimeKeysUpdate ? mKeys : KEYS; } }

        //! Check whether the Unprotected fake during access does not match. If not, the memory was deliberatly changed!
        private void CheckFakeChange(string key)
        {
            // XOR with the same key undoes itself, so CalcString(mValue, key) must equal mFake; if
            // either field was edited in memory the two differ. The comparison always runs, but
            // the detector is called only while IsDetectingMemoryModification is true.
            if (mFake != CalcString(mValue, key) && CheatDetector.IsDetectingMemoryModification) CheatDetector.DetectMemoryModification(GetType());
        }
        //! Get key, if onSet is called, a new key is selected for payload calculation
        private string GetKey(bool onSet = false)
        {
            // Advancing wraps around the table: with 9 keys, index 8 moves to 0. Without onSet the
            // current index is only read.
            if (onSet) mIndex = (mIndex + 1) % Keys.Length;
            return Keys[mIndex];
        }

        // ! Unprotected string reference for internal usage
        private string Unprotected
        {
            // Checks before decrypting, so a changed field is reported even though the decrypted
            // text is still returned.
            get
            {
                //! When both asigned, have to create new key
                if (mValue == mFake)
                {
                    // Reached when mValue and mFake hold equal text, such as both null on an
                    // instance no constructor filled, or both empty, since XOR leaves an empty
                    // string empty. The instance then gets a fresh index and holds the empty
                    // string from here on.
                    mKeys = sAllowRuntimeKeysUpdate ? (string[])KEYS.Clone() : null;
                    mIndex = ((sIndex += 1) % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length);
                    mFake = string.Empty;
                    // CalcString of the empty string returns an empty string, so for empty text
                    // this branch runs again on every read.
                    mValue = CalcString(mFake, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
                }
                // GetKey() without onSet keeps the index, so the check and the decryption below
                // use the same key.
                CheckFakeChange(GetKey());
                return CalcString(mValue, GetKey());
            }
            // Used by CopyTo; each write advances the index before encrypting, e.g. from 3 to 4,
            // and keeps the decoy in plain text.
            set
            {
                mFake = value;
                mValue = CalcString(value, GetKey(true));
            }
        }

        /*! A value accessor which decrypts constantly changing encryption on mValue.
            \note In Debug Mode, there is a missinformation on the decrypted value. Do not be confused by that, its just Debug Mode! */
        public string Value
        {
            // Unlike Unprotected, this getter has no branch for equal or null fields; a null
            // mValue throws inside CalcString.
            get
            {
                // Runs the same tamper check as Unprotected before returning the decrypted text.
                CheckFakeChange(GetKey());
                return CalcString(mValue, GetKey());
            }
            set
            {
                // The setter pins the index to 0: mValue holds the text encrypted with Keys[0] and
                // the decoy holds the plain text, as every other write leaves them.
                mIndex = 0;
                mFake = value;
                // A later write through Unprotected advances from here to index 1, so the key
                // rotation starts again from 0 after every Value assignment.
                mValue = CalcString(value, Keys[0]);
            }
        }

        /// <summary>
        /// XORs each character of value with the key character at the same position modulo the key
        /// length. The same call both encrypts and decrypts, e.g. 'A' (0x41) ^ '3' (0x33) = 0x72,
        /// and 0x72 ^ 0x33 = 0x41 again.
        /// </summary>
        private static string CalcString(string value, string key)
        {
            // The result always has the same length as the input, so Length and the indexer match
            // the plain text.
            char[] temp = new char[value.Length];

            // Key characters repeat every key_length positions; with a 32-character key, character
            // 33 uses key[1].
            int key_length = key.Length;
            for (int i = 0; i < value.Length; ++i)
                temp[i] = (char)(value[i] ^ key[i % key_length]);

            // The output may contain control characters, since hexadecimal key characters and
            // printable input can XOR to low code points.
            return new string(temp);
        }

        // Object interface
        public object Clone() { return Unprotected.Clone(); }
        /// <summary>
        /// A stringProtected argument is compared by its decrypted text; any other argument goes
        /// straight to string.CompareTo(object), which accepts only strings or null.
        /// </summary>
        public int CompareTo(object value) { return Unprotected.CompareTo(value is stringProtected ? ((stringProtected)value).Unprotected : value); }
        public int CompareTo(stringProtected strB) { return Unprotected.CompareTo(strB.Unprotected); }
        /// <summary>
        /// Comparison is done on the decrypted text, of a stringProtected argument too.
        /// </summary>
        public override bool Equals(object obj) { return Unprotected.Equals(obj is stringProtected ? ((stringProtected)obj).Unprotected : obj); }
        /// <summary>
        /// Both sides are decrypted, so two instances encrypted with different keys or indices
        /// still compare equal when their text matches.
        /// </summary>
        public bool Equals(stringProtected value) { return Unprotected.Equals(value.Unprotected); }
        /// <summary>
        /// Both arguments are dereferenced before string.Equals runs, so neither may be a null
        /// reference.
        /// </summary>
        public static bool Equals(stringProtected a, stringProtected b) { return string.Equals(a.Unprotected, b.Unprotected); }
        public bool Equals(stringProtected value, StringComparison comparisonType) { return Unprotected.Equals(value.Unprotected, comparisonType); }
        public static bool Equals(stringProtected a, stringProtected b, StringComparison comparisonType) { return string.Equals(a.Unprotected, b.Unprotected, comparisonType); }
        /// <summary>
        /// Hashes the decrypted text, matching Equals, so instances with equal text hash alike
        /// whatever keys they use.
        /// </summary>
        public override int GetHashCode() { return Unprotected.GetHashCode(); }
        /// <summary>
        /// Returns the plain decrypted text, so string interpolation or logging shows the real
        /// value.
        /// </summary>
        public override string ToString() { return Unprotected.ToString(); }
        public string ToString(IFormatProvider provider) { return Unprotected.ToString(provider); }
        public static int Compare(stringProtected strA, stringProtected strB) { return string.Compare(strA.Unprotected, strB.Unprotected); }
        public static int Compare(stringProtected strA, stringProtected strB, bool ignoreCase) { return string.Compare(strA.Unprotected, strB.Unprotected, ignoreCase); }
        public static int Compare(stringProtected strA, stringProtected strB, StringComparison comparisonType) { return string.Compare(strA.Unprotected, strB.Unprotected, comparisonType); }
        public static int Compare(stringProtected strA, stringProtected strB, System.Boolean ignoreCase, System.Globalization.CultureInfo culture) { return string.Compare(strA.Unprotected, strB.Unprotected, ignoreCase, culture); }
        public static int Compare(stringProtected strA, stringProtected strB, CultureInfo culture, CompareOptions options) { return string.Compare(strA.Unprotected, strB.Unprotected, culture, options); }
        public static int Compare(stringProtected strA, int indexA, stringProtected strB, int indexB, int length) { return string.Compare(strA.Unprotected, indexA, strB.Unprotected, indexB, length); }
        public static int Compare(stringProtected strA, int indexA, stringProtected strB, int indexB, int length, bool ignoreCase) { return string.Compare(strA.Unprotected, indexA, strB.Unprotected, indexB, length, ignoreCase); }
        public static int Compare(stringProtected strA, int indexA, stringProtected strB, int indexB, int length, StringComparison comparisonType) { return string.Compare(strA.Unprotected, indexA, strB.Unprotected, indexB, length, comparisonType); }
        public static int Compare(stringProtected strA, int indexA, stringProtected strB, int indexB, int length, bool ignoreCase, CultureInfo culture) { return string.Compare(strA.Unprotected, indexA, strB.Unprotected, indexB, length, ignoreCase, culture); }
        public static int Compare(stringProtected strA, int indexA, stringProtected strB, int indexB, int length, CultureInfo culture, CompareOptions options) { return string.Compare(strA.Unprotected, indexA, strB.Unprotected, indexB, length, culture, options); }
        public static int CompareOrdinal(stringProtected strA, stringProtected strB) { return string.CompareOrdinal(strA.Unprotected, strB.Unprotected); }
        public static int CompareOrdinal(stringProtected strA, int indexA, stringProtected strB, int indexB, int length) { return string.CompareOrdinal(strA.Unprotected, indexA, strB.Unprotected, indexB, length); }
        /// <summary>
        /// string.Concat turns object arguments into text with their own ToString, so a
        /// stringProtected passed as an object adds its decrypted text; the result is encrypted as
        /// a new instance.
        /// </summary>
        public static stringProtected Concat(object arg0) { return (stringProtected)string.Concat(arg0); }
        public static stringProtected Concat(params object[] args) { return (stringProtected)string.Concat(args); }
        /// <summary>
        /// Decrypts every element, joins the plain strings, then encrypts the result as a new
        /// instance; a null element throws when its Unprotected is read.
        /// </summary>
        public static stringProtected Concat(params stringProtected[] values)
        {
            string[] stringUnprotected = new string[values.Length];
            for (int i = 0; i < values.Length; ++i) stringUnprotected[i] = values[i].Unprotected;
            return (stringProtected)string.Concat(stringUnprotected);
        }
        public static stringProtected Concat(object arg0, object arg1) { return (stringProtected)string.Concat(arg0, arg1); }
        /// <summary>
        /// The typed overloads decrypt each operand and encrypt the joined text once, through the
        /// implicit conversion.
        /// </summary>
        public static stringProtected Concat(stringProtected str0, stringProtected str1) { return (stringProtected)(str0.Unprotected + str1.Unprotected); }
        public static stringProtected Concat(object arg0, object arg1, object arg2) { return (stringProtected)string.Concat(arg0, arg1, arg2); }
        public static stringProtected Concat(stringProtected str0, stringProtected str1, stringProtected str2) { return (stringProtected)(str0.Unprotected + str1.Unprotected + str2.Unprotected); }
        public static stringProtected Concat(object arg0, object arg1, object arg2, object arg3) { return (stringProtected)string.Concat(arg0, arg1, arg2, arg3); }
        public static stringProtected Concat(stringProtected str0, stringProtected str1, stringProtected str2, stringProtected str3) { return (stringProtected)(str0.Unprotected + str1.Unprotected + str2.Unprotected + str3.Unprotected); }
        public bool Contains(stringProtected value) { return Unprotected.Contains(value.Unprotected); }
        /// <summary>
        /// The copy is a new instance with its own index from the shared counter, not a
        /// field-by-field copy of str.
        /// </summary>
        public static stringProtected Copy(stringProtected str) { return (stringProtected)string.Copy(str.Unprotected); }
        /// <summary>
        /// The copied text is written back unchanged through the Unprotected setter, which advances
        /// the key index, so the stored ciphertext changes while the text stays the same.
        /// </summary>
        public void CopyTo(Int32 sourceIndex, Char[] destination, Int32 destinationIndex, Int32 count) { string strTemp = Unprotected; strTemp.CopyTo(sourceIndex, destination, destinationIndex, count); Unprotected = strTemp; }
        public bool EndsWith(stringProtected value) { return Unprotected.EndsWith(value.Unprotected); }
        public bool EndsWith(stringProtected value, StringComparison comparisonType) { return Unprotected.EndsWith(value.Unprotected, comparisonType); }
        public bool EndsWith(stringProtected value, Boolean ignoreCase, CultureInfo culture) { return Unprotected.EndsWith(value.Unprotected, ignoreCase, culture); }
        /// <summary>
        /// Only the format string is decrypted here; the arguments are formatted as ordinary
        /// objects, so a stringProtected argument appears through its ToString as plain text.
        /// </summary>
        public static stringProtected Format(stringProtected format, object arg0) { return (stringProtected)string.Format(format.Unprotected, arg0); }
        public static stringProtected Format(stringProtected format, params object[] args) { return (stringProtected)string.Format(format.Unprotected, args); }
        public static stringProtected Format(IFormatProvider provider, stringProtected format, params object[] args) { return (stringProtected)string.Format(provider, format.Unprotected, args); }
        public static stringProtected Format(stringProtected format, object arg0, object arg1) { return (stringProtected)string.Format(format.Unprotected, arg0, arg1); }
        public static stringProtected Format(stringProtected format, object arg0, object arg1, object arg2) { return (stringProtected)string.Format(format.Unprotected, arg0, arg1, arg2); }
        /// <summary>
        /// The enumerator walks a decrypted string, so the characters it yields are plain text.
        /// </summary>
        public CharEnumerator GetEnumerator() { return Unprotected.GetEnumerator(); }
        public Int32 IndexOf(Char value) { return Unprotected.IndexOf(value); }
        public Int32 IndexOf(stringProtected value) { return Unprotected.IndexOf(value.Unprotected); }
        public Int32 IndexOf(Char value, Int32 startIndex) { return Unprotected.IndexOf(value, startIndex); }
        public Int32 IndexOf(stringProtected value, Int32 startIndex) { return Unprotected.IndexOf(value.Unprotected, startIndex); }
        public Int32 IndexOf(stringProtected value, StringComparison comparisonType) { return Unprotected.IndexOf(value.Unprotected, comparisonType); }
        public Int32 IndexOf(Char value, Int32 startIndex, Int32 count) { return Unprotected.IndexOf(value, startIndex, count); }
        public Int32 IndexOf(stringProtected value, Int32 startIndex, Int32 count) { return Unprotected.IndexOf(value.Unprotected, startIndex, count); }
        public Int32 IndexOf(stringProtected value, Int32 startIndex, StringComparison comparisonType) { return Unprotected.IndexOf(value.Unprotected, startIndex, comparisonType); }
        public Int32 IndexOf(stringProtected value, Int32 startIndex, Int32 count, StringComparison comparisonType) { return Unprotected.IndexOf(value.Unprotected, startIndex, count, comparisonType); }
        public Int32 IndexOfAny(Char[] anyOf) { return Unprotected.IndexOfAny(anyOf); }
        public Int32 IndexOfAny(Char[] anyOf, Int32 startIndex) { return Unprotected.IndexOfAny(anyOf, startIndex); }
        public Int32 IndexOfAny(Char[] anyOf, Int32 startIndex, Int32 count) { return Unprotected.IndexOfAny(anyOf, startIndex, count); }
        public stringProtected Insert(Int32 startIndex, stringProtected value) { return (stringProtected)Unprotected.Insert(startIndex, value.Unprotected); }
        /// <summary>
        /// The decrypted text goes into the runtime intern pool; the returned value is a newly
        /// encrypted instance, not a pooled one.
        /// </summary>
        public static stringProtected Intern(stringProtected str) { return (stringProtected)string.Intern(str.Unprotected); }
        /// <summary>
        /// Returns null when the decrypted text is not interned; otherwise wraps the interned
        /// string in a new instance.
        /// </summary>
        public static stringProtected IsInterned(stringProtected str) { string interned = string.IsInterned(str.Unprotected); return interned == null ? null : (stringProtected)interned; }
        public Boolean IsNormalized() { return Unprotected.IsNormalized(); }
        public Boolean IsNormalized(NormalizationForm normalizationForm) { return Unprotected.IsNormalized(normalizationForm); }
        /// <summary>
        /// value itself is dereferenced to read Unprotected, so it must be an instance; only its
        /// stored text may be empty.
        /// </summary>
        public static Boolean IsNullOrEmpty(stringProtected value) { return string.IsNullOrEmpty(value.Unprotected); }
        public static stringProtected Join(stringProtected separator, stringProtected[] value)
        {
            string[] stringUnprotected = new string[value.Length];
            for (int i = 0; i < value.Length; ++i) stringUnprotected[i] = value[i].Unprotected;
            return (stringProtected)string.Join(separator.Unprotected, stringUnprotected);
        }
        /// <summary>
        /// Decrypts every element, including those outside startIndex and count, before string.Join
        /// picks the range.
        /// </summary>
        public static stringProtected Join(stringProtected separator, stringProtected[] value, int startIndex, int count)
        {
            string[] stringUnprotected = new string[ value.Length];
            for ( int i = 0; i< value.Length; ++i) stringUnprotected[i] = value[i].Unprotected;
            return (stringProtected)string.Join(separator.Unprotected, stringUnprotected, startIndex, count);
        }
        public Int32 LastIndexOf(Char value) { return Unprotected.LastIndexOf(value); }
        public Int32 LastIndexOf(stringProtected value) { return Unprotected.LastIndexOf(value.Unprotected); }
        public Int32 LastIndexOf(Char value, Int32 startIndex) { return Unprotected.LastIndexOf(value, startIndex); }
        public Int32 LastIndexOf(stringProtected value, Int32 startIndex) { return Unprotected.LastIndexOf(value.Unprotected, startIndex); }
        public Int32 LastIndexOf(stringProtected value, StringComparison comparisonType) { return Unprotected.LastIndexOf(value.Unprotected, comparisonType); }
        public Int32 LastIndexOf(Char value, Int32 startIndex, Int32 count) { return Unprotected.LastIndexOf(value, startIndex, count); }
        public Int32 LastIndexOf(stringProtected value, Int32 startIndex, Int32 count) { return Unprotected.LastIndexOf(value.Unprotected, startIndex, count); }
        public Int32 LastIndexOf(stringProtected value, Int32 startIndex, StringComparison comparisonType) { return Unprotected.LastIndexOf(value.Unprotected, startIndex, comparisonType); }
        public Int32 LastIndexOf(stringProtected value, Int32 startIndex, Int32 count, StringComparison comparisonType) { return Unprotected.LastIndexOf(value.Unprotected, startIndex, count, comparisonType); }
        public Int32 LastIndexOfAny(Char[] anyOf) { return Unprotected.LastIndexOfAny(anyOf); }
        public Int32 LastIndexOfAny(Char[] anyOf, Int32 startIndex) { return Unprotected.LastIndexOfAny(anyOf, startIndex); }
        public Int32 LastIndexOfAny(Char[] anyOf, Int32 startIndex, Int32 count) { return Unprotected.LastIndexOfAny(anyOf, startIndex, count); }
        public stringProtected Normalize() { return (stringProtected)Unprotected.Normalize(); }
        public stringProtected Normalize(NormalizationForm normalizationForm) { return (stringProtected)Unprotected.Normalize(normalizationForm); }
        public stringProtected PadLeft(int totalWidth) { return (stringProtected)Unprotected.PadLeft(totalWidth); }
        public stringProtected PadLeft(int totalWidth, char paddingChar) { return (stringProtected)Unprotected.PadLeft(totalWidth, paddingChar); }
        public stringProtected PadRight(int totalWidth) { return (stringProtected)Unprotected.PadRight(totalWidth); }
        public stringProtected PadRight(int totalWidth, char paddingChar) { return (stringProtected)Unprotected.PadRight(totalWidth, paddingChar); }
        public stringProtected Remove(Int32 startIndex) { return (stringProtected)Unprotected.Remove(startIndex); }
        public stringProtected Remove(Int32 startIndex, Int32 count) { return (stringProtected)Unprotected.Remove(startIndex, count); }
        public stringProtected Replace(char oldChar, char newChar) { return (stringProtected)Unprotected.Replace(oldChar, newChar); }
        public stringProtected Replace(stringProtected oldValue, stringProtected newValue) { return (stringProtected)Unprotected.Replace(oldValue.Unprotected, newValue.Unprotected); }
        /// <summary>
        /// Each part becomes a new instance through the constructor, so the parts take successive
        /// key indices from the shared counter; "a,b" split on ',' yields two instances.
        /// </summary>
        public stringProtected[] Split(params Char[] separator)
        {
            string[] arrayTemp = Unprotected.Split(separator); stringProtected[] mValueTemp = new stringProtected[arrayTemp.Length];
            for (int i = 0; i < arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        public stringProtected[] Split(Char[] separator, Int32 count)
        {
            string[] arrayTemp = Unprotected.Split(separator, count); stringProtected[] mValueTemp = new stringProtected[arrayTemp.Length];
            for (int i = 0; i < arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        public stringProtected[] Split(Char[] separator, StringSplitOptions options)
        {
            string[] arrayTemp = Unprotected.Split(separator, options);
            stringProtected[] mValueTemp = new stringProtected[arrayTemp.Length];
            for (int i = 0; i < arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        /// <summary>
        /// Separators are decrypted first, because string.Split needs plain strings to match
        /// against the decrypted text.
        /// </summary>
        public stringProtected[] Split(stringProtected[] separator, StringSplitOptions options)
        {
            string[] separatorTemp = new string[ separator.Length];
            for ( int i = 0; i< separator.Length; ++i) separatorTemp[i] = separator[i].Unprotected;

            string[] arrayTemp = Unprotected.Split(separatorTemp, options);
            stringProtected[] mValueTemp = new stringProtected[ arrayTemp.Length];
            for ( int i = 0; i< arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        public stringProtected[] Split(Char[] separator, Int32 count, StringSplitOptions options)
        {
            string[] arrayTemp = Unprotected.Split(separator, count, options);
            stringProtected[] mValueTemp = new stringProtected[arrayTemp.Length];
            for (int i = 0; i < arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        public stringProtected[] Split(stringProtected[] separator, Int32 count, StringSplitOptions options)
        {
            string[] separatorTemp = new string[separator.Length];
            for (int i = 0; i < separator.Length; ++i) separatorTemp[i] = separator[i].Unprotected;

            string[] arrayTemp = Unprotected.Split(separatorTemp, count, options);
            stringProtected[] mValueTemp = new stringProtected[arrayTemp.Length];
            for (int i = 0; i < arrayTemp.Length; ++i) mValueTemp[i] = new stringProtected(arrayTemp[i]);
            return mValueTemp;
        }
        public bool StartsWith(stringProtected value) { return Unprotected.StartsWith(value.Unprotected); }
        public bool StartsWith(stringProtected value, StringComparison comparisonType) { return Unprotected.StartsWith(value.Unprotected, comparisonType); }
        public bool StartsWith(stringProtected value, bool ignoreCase, CultureInfo culture) { return Unprotected.StartsWith(value.Unprotected, ignoreCase, culture); }
        public stringProtected Substring(Int32 startIndex) { return (stringProtected)Unprotected.Substring(startIndex); }
        public stringProtected Substring(Int32 startIndex, Int32 length) { return (stringProtected)Unprotected.Substring(startIndex, length); }
        public Char[] ToCharArray() { return Unprotected.ToCharArray(); }
        public Char[] ToCharArray(Int32 startIndex, Int32 length) { return Unprotected.ToCharArray(startIndex, length); }
        public stringProtected ToLower() { return (stringProtected)Unprotected.ToLower(); }
        public stringProtected ToLower(CultureInfo culture) { return (stringProtected)Unprotected.ToLower(culture); }
        public stringProtected ToLowerInvariant() { return (stringProtected)Unprotected.ToLowerInvariant(); }
        public stringProtected ToUpper() { return (stringProtected)Unprotected.ToUpper(); }
        public stringProtected ToUpper(CultureInfo culture) { return (stringProtected)Unprotected.ToUpper(culture); }
        public stringProtected ToUpperInvariant() { return (stringProtected)Unprotected.ToUpperInvariant(); }
        public stringProtected Trim() { return (stringProtected)Unprotected.Trim(); }
        public stringProtected Trim(params Char[] trimChars) { return (stringProtected)Unprotected.Trim(trimChars); }
        public stringProtected TrimEnd(params Char[] trimChars) { return (stringProtected)Unprotected.TrimEnd(trimChars); }
        public stringProtected TrimStart(params Char[] trimChars) { return (stringProtected)Unprotected.TrimStart(trimChars); }
        /// <summary>
        /// Decrypts to measure, which gives the same count as mValue's length, since the encryption
        /// works one character at a time.
        /// </summary>
        public int Length { get { return Unprotected.Length; } }
        /// <summary>
        /// Read-only: the indexer decrypts the whole string on each access and returns one
        /// character.
        /// </summary>
        public char this[int index] { get { return Unprotected[index]; } }

        #region OPERATORS
        /// <summary>
        /// Compares decrypted text, so two instances with the same text are equal even if their
        /// ciphertexts differ; both operands are dereferenced, so a null operand throws.
        /// </summary>
        public static bool operator ==(stringProtected a, stringProtected b)
        {
            return a.Unprotected == b.Unprotected;
        }
        /// <summary>
        /// The mixed overloads let a plain string be compared without first converting it into a
        /// new encrypted instance.
        /// </summary>
        public static bool operator ==(string a, stringProtected b)
        {
            return a == b.Unprotected;
        }
        public static bool operator ==(stringProtected a, string b)
        {
            return a.Unprotected == b;
        }
        /// <summary>
        /// Inequality decrypts both sides the same way as == and returns the opposite result.
        /// </summary>
        public static bool operator !=(stringProtected a, stringProtected b)
        {
            return a.Unprotected != b.Unprotected;
        }
        public static bool operator !=(string a, stringProtected b)
        {
            return a != b.Unprotected;
        }
        public static bool operator !=(stringProtected a, string b)
        {
            return a.Unprotected != b;
        }
        /// <summary>
        /// Each conversion builds a new instance and advances the shared counter, so assigning a
        /// string literal takes the next key index.
        /// </summary>
        public static implicit operator stringProtected(string obj)
        {
            return new stringProtected(obj);
        }
        /// <summary>
        /// Hands out the decrypted text; the returned string lives in memory unencrypted.
        /// </summary>
        public static implicit operator String(stringProtected obj)
        {
            return obj.Unprotected;
        }
        #endregion OPERATORS
    }
}
