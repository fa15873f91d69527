using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using AntiCheatTools.CheatDetection;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;
using Xunit;

public class AntiCheatTests : GameTest
{
    /// <summary>
    /// Arguments passed to the memory-modification event during this test; tests that tamper with
    /// nothing assert that it stays empty.
    /// </summary>
    readonly List<object> reported = new List<object>();

    public AntiCheatTests()
    {
        // xUnit builds a new instance for each test, so each test subscribes its own list here and
        // unsubscribes it in Dispose; without that removal the static event would keep filling the
        // lists of finished tests.
        CheatDetector.OnDetectMemoryModification += Report;
    }

    public override void Dispose()
    {
        CheatDetector.OnDetectMemoryModification -= Report;
        base.Dispose();
    }

    void Report(object cheated)
    {
        reported.Add(cheated);
    }

    /// <summary>Writes a private field of a protected value, as a memory editor would.</summary>
    static T Poke<T>(T value, string field, object newValue)
    {
        // The value is boxed first because FieldInfo.SetValue on a struct changes only the copy it
        // is given; setting the boxed copy and unboxing it returns the changed struct. Only mFake
        // is written, so reads keep the original value, as the first test shows with 100.
        object boxed = value;
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boxed, newValue);
        return (T)boxed;
    }

    static string HashedKey(string key)
    {
        // The lowercase hex MD5 of the UTF-8 key, 32 characters; PlayerPrefsProtected is expected
        // to store a pref in the plain PlayerPrefs under this name.
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key))).ToLowerInvariant();
    }

    [Fact]
    public void AChangedProtectedValueMakesGlobalManagerDrawHackDetected()
    {
        StartMenu();
        uintProtected cash = 100u;
        cash = Poke(cash, "mFake", 1000000u);
        // Reading gives the real value, not the decoy 1000000, and this read is what raises the
        // event, since the reflection write ran no code of the type.
        Assert.Equal(100u, (uint)cash);
        // The label is looked for after one Engine.Step, the frame that draws it.
        Engine.Step();
        Assert.Contains("Hack detected", GUI.LabelsDrawn);
        Assert.Contains(Debug.Messages, m => m.Contains("A data in the memory has been changed!"));
    }

    [Fact]
    public void ProtectedValuesKeepTheirValueThroughConversionsAndOperators()
    {
        uintProtected u = 7u;
        u++;
        Assert.Equal(8u, (uint)u);
        u--;
        // ! flips every bit: 7 is 0x00000007, so the result is 0xFFFFFFF8, which is uint.MaxValue
        // - 7.
        u = !u;
        Assert.Equal(uint.MaxValue - 7u, (uint)u);
        // Parse gives 42, and the "X" format prints it as hex 2A.
        Assert.Equal("2A", uintProtected.Parse("42").ToString("X"));

        charProtected c = 'a';
        c++;
        // 'a' incremented is 'b', and ToUpper gives 'B'.
        Assert.Equal('B', (char)charProtected.ToUpper(c));
        Assert.Equal('\uFF9D', (char)!c);           // every bit of 'b' flipped

        decimalProtected d = 10.25m;
        d++;
        // 10.25 incremented is 11.25, and multiplying by 2 gives 22.5.
        Assert.Equal(22.5m, (decimal)decimalProtected.Multiply(d, 2m));
        // 11.25, parsed with the invariant culture, rounds to the whole number 11.
        Assert.Equal(11m, (decimal)decimalProtected.Round(decimalProtected.Parse("11.25", CultureInfo.InvariantCulture)));

        doubleProtected x = 1.5;
        x++;
        Assert.Equal(2.5, (double)x);
        // 2.5 decremented is back to 1.5, which prints with two decimals.
        x--;
        Assert.Equal("1.50", x.ToString("0.00", CultureInfo.InvariantCulture));

        stringProtected s = "Masked";
        // Concatenating "Masked" (6 characters) and " Forces" (7) gives the 13-character text
        // checked below; Split, ToUpperInvariant and Length all act on the plain text.
        s = stringProtected.Concat(s, (stringProtected)" Forces");
        Assert.True(s == "Masked Forces");
        Assert.Equal(new[] { "Masked", "Forces" }, s.Split(' ').Select(p => (string)p));
        Assert.Equal("MASKED FORCES", (string)s.ToUpperInvariant());
        Assert.Equal(13, s.Length);
        // None of these conversions and operators raised the event.
        Assert.Empty(reported);
    }

    [Fact]
    public void EveryProtectedTypeReportsAChangedDecoy()
    {
        // Each line changes only the decoy and then converts to the plain type. The conversions
        // run in this order, so the event reports one type per line, in the same order.
        uint u = Poke((uintProtected)5u, "mFake", 6u);
        char c = Poke((charProtected)'k', "mFake", 'K');
        decimal d = Poke((decimalProtected)1.5m, "mFake", 2.5m);
        double x = Poke((doubleProtected)0.25, "mFake", 0.5);
        string s = Poke((stringProtected)"gold", "mFake", "GOLD");

        Assert.Equal((5u, 'k', 1.5m, 0.25, "gold"), (u, c, d, x, s));
        Assert.Equal(new object[] { typeof(uintProtected), typeof(charProtected), typeof(decimalProtected),
            typeof(doubleProtected), typeof(stringProtected) }, reported);
    }

    [Fact]
    public void AnUnchangedNaNIsNotReported()
    {
        // NaN never equals itself, so this checks that reading an untouched NaN raises no report.
        doubleProtected x = double.NaN;
        Assert.True(double.IsNaN(x));
        Assert.Empty(reported);
    }

    [Fact]
    public void PrefsOfEveryTypeAreSavedUnderAHashedKeyAndReadBack()
    {
        // One pref of every supported type, with edge values: a long beyond int range, the top bit
        // of a ulong, a double beyond float range and non-ASCII text.
        PlayerPrefsProtected.SetInt("int", -7);
        PlayerPrefsProtected.SetUInt("uint", 7u);
        PlayerPrefsProtected.SetShort("short", -3);
        PlayerPrefsProtected.SetUShort("ushort", 3);
        PlayerPrefsProtected.SetLong("long", -1L << 40);
        PlayerPrefsProtected.SetULong("ulong", 1UL << 63);
        PlayerPrefsProtected.SetFloat("float", 0.25f);
        PlayerPrefsProtected.SetDouble("double", -1e300);
        PlayerPrefsProtected.SetDecimal("decimal", 12.345m);
        PlayerPrefsProtected.SetBool("bool", true);
        PlayerPrefsProtected.SetChar("char", 'Ж');
        PlayerPrefsProtected.SetString("string", "Маска");
        PlayerPrefsProtected.SetByteArray("bytes", new byte[] { 1, 2, 250 });
        PlayerPrefsProtected.SetSByteArray("sbytes", new sbyte[] { -1, 5 });
        PlayerPrefsProtected.SetVector2("v2", new Vector2(1, 2));
        PlayerPrefsProtected.SetVector3("v3", new Vector3(1, 2, 3));
        PlayerPrefsProtected.SetVector4("v4", new Vector4(1, 2, 3, 4));
        PlayerPrefsProtected.SetQuaternion("q", new Quaternion(0, 0, 0.6f, 0.8f));
        PlayerPrefsProtected.Save();
        // The reads below come after Engine.Reset, so they check that the values survive it.
        Engine.Reset();

        // The plain key is never written; only its hashed form exists in PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("string"));
        Assert.True(PlayerPrefs.HasKey(HashedKey("string")));
        Assert.Equal(-7, PlayerPrefsProtected.GetInt("int"));
        Assert.Equal(7u, PlayerPrefsProtected.GetUInt("uint"));
        Assert.Equal(-3, PlayerPrefsProtected.GetShort("short"));
        Assert.Equal(3, PlayerPrefsProtected.GetUShort("ushort"));
        Assert.Equal(-1L << 40, PlayerPrefsProtected.GetLong("long"));
        Assert.Equal(1UL << 63, PlayerPrefsProtected.GetULong("ulong"));
        Assert.Equal(0.25f, PlayerPrefsProtected.GetFloat("float"));
        Assert.Equal(-1e300, PlayerPrefsProtected.GetDouble("double"));
        Assert.Equal(12.345m, PlayerPrefsProtected.GetDecimal("decimal"));
        Assert.True(PlayerPrefsProtected.GetBool("bool"));
        Assert.Equal('Ж', PlayerPrefsProtected.GetChar("char"));
        Assert.Equal("Маска", PlayerPrefsProtected.GetString("string"));
        Assert.Equal(new byte[] { 1, 2, 250 }, PlayerPrefsProtected.GetByteArray("bytes"));
        Assert.Equal(new sbyte[] { -1, 5 }, PlayerPrefsProtected.GetSByteArray("sbytes"));
        Assert.Equal(new Vector2(1, 2), PlayerPrefsProtected.GetVector2("v2"));
        Assert.Equal(new Vector3(1, 2, 3), PlayerPrefsProtected.GetVector3("v3"));
        Assert.Equal(new Vector4(1, 2, 3, 4), PlayerPrefsProtected.GetVector4("v4"));
        Assert.Equal(new Quaternion(0, 0, 0.6f, 0.8f), PlayerPrefsProtected.GetQuaternion("q"));
        // A missing key gives the default passed in.
        Assert.Equal(9, PlayerPrefsProtected.GetInt("missing", 9));
    }

    [Fact]
    public void APrefSavedOnAnotherDeviceIsRefused()
    {
        try
        {
            // The pref is saved under another device id. The finally block puts back the machine's
            // id, so the read below and later tests use the real one even if the set throws.
            PlayerPrefsProtected.SetCustomDeviceID("another device");
            PlayerPrefsProtected.SetInt("gold", 500);
        }
        finally
        {
            PlayerPrefsProtected.SetCustomDeviceID(SystemInfo.deviceUniqueIdentifier);
        }
        Assert.True(PlayerPrefsProtected.HasKey("gold"));
        // The key exists but its value is refused, so the default -1 is returned and the mismatch
        // is logged.
        Assert.Equal(-1, PlayerPrefsProtected.GetInt("gold", -1));
        Assert.Contains(Debug.Messages, m => m.Contains("deviceID is not equal"));
    }

    [Fact]
    public void AForgedPrefIsReportedAsPreferencesForging()
    {
        StartMenu();
        PlayerPrefsProtected.SetInt("gold", 500);
        // The stored pref is base64 text in the plain PlayerPrefs; one byte of it is changed and
        // written back under the same hashed key.
        byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(HashedKey("gold")));
        stored[1] ^= 0x01;   // 500 becomes 244
        PlayerPrefs.SetString(HashedKey("gold"), Convert.ToBase64String(stored));

        // The edited value is refused and the default is returned; the on-screen detection follows
        // after one step.
        Assert.Equal(-1, PlayerPrefsProtected.GetInt("gold", -1));
        Engine.Step();
        Assert.Contains("Hack detected", GUI.LabelsDrawn);
        Assert.Contains(Debug.Messages, m => m.Contains("A PlayerPrefsProtected value has been changed!"));

        // an edited string that is no base64, or too short for its layout, is forged too
        int forged = Debug.Messages.Count(m => m.Contains("A PlayerPrefsProtected value has been changed!"));
        // Each of the three edits must be refused and must add exactly one forgery message to the
        // count taken before the loop.
        foreach (string edited in new[] { "500", "AAE=", Convert.ToBase64String(new byte[] { 1, 2, 9, 0 }) })
        {
            PlayerPrefs.SetString(HashedKey("gold"), edited);
            Assert.Equal(-1, PlayerPrefsProtected.GetInt("gold", -1));
        }
        Assert.Equal(forged + 3, Debug.Messages.Count(m => m.Contains("A PlayerPrefsProtected value has been changed!")));
    }

    [Fact]
    public void ValueReadsAndWritesThePlainValueWhateverTheKeySlot()
    {
        // Three rounds, so the instances made in each round take different key slots, and Value is
        // checked in every one.
        for (int i = 0; i < 3; i++)
        {
            stringProtected s = new stringProtected("gold " + i);
            uintProtected u = (uint)i + 5;
            charProtected c = (char)('a' + i);
            doubleProtected x = i + 0.5;
            decimalProtected d = i + 1.25m;
            Assert.Equal(("gold " + i, (uint)i + 5, (char)('a' + i), i + 0.5, i + 1.25m), (s.Value, u.Value, c.Value, x.Value, d.Value));

            // Writing Value replaces the plain value; the reads below go through ToString and the
            // conversions instead of Value.
            s.Value = "silver";
            u.Value = 9u;
            c.Value = 'z';
            x.Value = 2.5;
            d.Value = 3.75m;
            Assert.Equal(("silver", 9u, 'z', 2.5, 3.75m), (s.ToString(), (uint)u, (char)c, (double)x, (decimal)d));
        }
        Assert.Empty(reported);
    }

    [Fact]
    public void ProtectedValuesCompareAndEqualByTheirPlainValueWhateverTheKeySlot()
    {
        // consecutive instances take consecutive key slots
        uintProtected[] u = { 7u, 7u, 3u, 9u };
        charProtected[] c = { 'k', 'k', 'c', 'x' };
        doubleProtected[] x = { 0.7, 0.7, 0.3, 0.9 };
        decimalProtected[] d = { 7m, 7m, 3m, 9m };
        stringProtected[] s = { "k", "k", "c", "x" };
        // Instances with the same plain value are equal and compare as 0, through both the typed
        // and the object overloads.
        Assert.True(u[0].Equals(u[1]) && u[0].Equals((object)u[1]) && u[0].CompareTo(u[1]) == 0);
        Assert.True(c[0].Equals(c[1]) && c[0].Equals((object)c[1]) && c[0].CompareTo(c[1]) == 0);
        Assert.True(x[0].Equals(x[1]) && x[0].Equals((object)x[1]) && x[0].CompareTo(x[1]) == 0);
        Assert.True(d[0].Equals(d[1]) && d[0].Equals((object)d[1]) && d[0].CompareTo(d[1]) == 0);
        // stringProtected is checked only through its object overloads of Equals and CompareTo.
        Assert.True(s[0].Equals((object)s[1]) && s[0].CompareTo((object)s[1]) == 0);

        // OrderBy sorts by the types' own comparison, which must follow the plain values: 3, 7, 7,
        // 9.
        Assert.Equal(new uint[] { 3, 7, 7, 9 }, u.OrderBy(v => v).Select(v => (uint)v));
        Assert.Equal("ckkx", new string(c.OrderBy(v => v).Select(v => (char)v).ToArray()));
        Assert.Equal(new[] { 0.3, 0.7, 0.7, 0.9 }, x.OrderBy(v => v).Select(v => (double)v));
        Assert.Equal(new[] { 3m, 7m, 7m, 9m }, d.OrderBy(v => v).Select(v => (decimal)v));
        // ArrayList.Sort uses the non-generic IComparable, so this exercises CompareTo(object) of
        // stringProtected.
        var list = new System.Collections.ArrayList(s);
        list.Sort();
        Assert.Equal(new[] { "c", "k", "k", "x" }, list.Cast<stringProtected>().Select(v => (string)v));
        Assert.Empty(reported);
    }

    [Fact]
    public void ADefaultProtectedValueReadsZeroAndIsNotReported()
    {
        // A default instance, never set through a constructor or a conversion, reads as zero of
        // each type.
        Assert.Equal((0u, '\0', 0.0, 0m), ((uint)default(uintProtected), (char)default(charProtected),
            (double)default(doubleProtected), (decimal)default(decimalProtected)));
        decimalProtected d = default(decimalProtected);
        // The default value also works with operators: 0 incremented is 1.
        d++;
        Assert.Equal(1m, (decimal)d);
        Assert.Empty(reported);
    }

    [Fact]
    public void ADecimalIsScrambledInEveryWord()
    {
        decimalProtected d = 12.345m;
        // mValue, the stored field, is read by reflection to get the scrambled decimal.
        decimal stored = (decimal)typeof(decimalProtected).GetField("mValue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d);
        int[] plain = decimal.GetBits(12.345m), scrambled = decimal.GetBits(stored);
        // decimal.GetBits returns the low, middle and high 32 bits of the 96-bit integer in
        // elements 0 to 2. Each must differ from those of the plain 12.345, so no word is stored
        // in the clear; the flags word at index 3 is not checked.
        Assert.All(new[] { 0, 1, 2 }, i => Assert.NotEqual(plain[i], scrambled[i]));
    }

    /// <summary>
    /// A component with a public protected field, so that Instantiate copies the field into the
    /// clone.
    /// </summary>
    public class ProtectedHolder : MonoBehaviour
    {
        public stringProtected text;
    }

    [Fact]
    public void AProtectedTextCopiedByInstantiateReadsTheSame()
    {
        var holders = new List<ProtectedHolder>();
        // Three rounds, so each text is set in a different key slot before its object is copied.
        for (int i = 0; i < 3; i++)
        {
            ProtectedHolder holder = new GameObject("Holder").AddComponent<ProtectedHolder>();
            holder.text = "gold " + i;
            // Only the clone is kept, and it must read the text of its original.
            holders.Add(UnityEngine.Object.Instantiate(holder.gameObject).GetComponent<ProtectedHolder>());
        }
        Assert.Equal(new[] { "gold 0", "gold 1", "gold 2" }, holders.Select(h => (string)h.text));
        Assert.Empty(reported);
    }
}
