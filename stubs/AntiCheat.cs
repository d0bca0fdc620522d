// Stand-in for Anti-Cheat Toolkit (CodeStage): obscured values kept XOR-masked with a crypto key, ObscuredPrefs' key, and the detectors.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>An obscured value: wraps and unwraps its plain value (used by the JSON converter).</summary>
    public interface IObscured<TSelf, T> where TSelf : IObscured<TSelf, T>
    {
        static abstract TSelf Wrap(T value);
        T Plain { get; }
    }

    /// <summary>Writes an obscured value as its plain value, and reads it back.</summary>
    public sealed class ObscuredJsonConverter<TO, T> : JsonConverter<TO> where TO : IObscured<TO, T>
    {
        public override TO Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => TO.Wrap(JsonSerializer.Deserialize<T>(ref reader, options));
        public override void Write(Utf8JsonWriter writer, TO value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value.Plain, options);
    }

    internal static class Keys
    {
        static readonly Random rng = new Random();
        internal static int Int() { lock (rng) return rng.Next(1, int.MaxValue); }
        internal static long Long() { lock (rng) return rng.NextInt64(1, long.MaxValue); }
        // A decrypted value that differs from the plain decoy means the decoy was altered in memory.
        internal static void Check(bool same) { if (!same) Detectors.ObscuredCheatingDetector.Detected(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter<ObscuredInt, int>))]
    public struct ObscuredInt : IObscured<ObscuredInt, int>, IEquatable<ObscuredInt>
    {
        static int cryptoKey = Keys.Int();
        int key, hidden, fake;
        public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }
        public ObscuredInt(int value) { key = cryptoKey; hidden = value ^ key; fake = value; }
        public static ObscuredInt Wrap(int value) => new ObscuredInt(value);
        public int Plain { get { int v = hidden ^ key; Keys.Check(v == fake); return v; } }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Plain;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.Plain + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.Plain - 1);
        public bool Equals(ObscuredInt other) => Plain == other.Plain;
        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int i && Plain == i;
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter<ObscuredFloat, float>))]
    public struct ObscuredFloat : IObscured<ObscuredFloat, float>, IEquatable<ObscuredFloat>
    {
        static int cryptoKey = Keys.Int();
        int key, hidden; float fake;
        public ObscuredFloat(float value) { key = cryptoKey; hidden = BitConverter.SingleToInt32Bits(value) ^ key; fake = value; }
        public static ObscuredFloat Wrap(float value) => new ObscuredFloat(value);
        public float Plain { get { float v = BitConverter.Int32BitsToSingle(hidden ^ key); Keys.Check(v.Equals(fake)); return v; } }
        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.Plain;
        public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat(v.Plain + 1);
        public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat(v.Plain - 1);
        public bool Equals(ObscuredFloat other) => Plain.Equals(other.Plain);
        public override bool Equals(object obj) => obj is ObscuredFloat o ? Equals(o) : obj is float f && Plain.Equals(f);
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter<ObscuredDouble, double>))]
    public struct ObscuredDouble : IObscured<ObscuredDouble, double>, IEquatable<ObscuredDouble>
    {
        static long cryptoKey = Keys.Long();
        long key, hidden; double fake;
        public ObscuredDouble(double value) { key = cryptoKey; hidden = BitConverter.DoubleToInt64Bits(value) ^ key; fake = value; }
        public static ObscuredDouble Wrap(double value) => new ObscuredDouble(value);
        public double Plain { get { double v = BitConverter.Int64BitsToDouble(hidden ^ key); Keys.Check(v.Equals(fake)); return v; } }
        public static implicit operator ObscuredDouble(double value) => new ObscuredDouble(value);
        public static implicit operator double(ObscuredDouble value) => value.Plain;
        public static ObscuredDouble operator ++(ObscuredDouble v) => new ObscuredDouble(v.Plain + 1);
        public static ObscuredDouble operator --(ObscuredDouble v) => new ObscuredDouble(v.Plain - 1);
        public bool Equals(ObscuredDouble other) => Plain.Equals(other.Plain);
        public override bool Equals(object obj) => obj is ObscuredDouble o ? Equals(o) : obj is double d && Plain.Equals(d);
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter<ObscuredBool, bool>))]
    public struct ObscuredBool : IObscured<ObscuredBool, bool>, IEquatable<ObscuredBool>
    {
        static int cryptoKey = Keys.Int();
        int key, hidden; bool fake;
        public ObscuredBool(bool value) { key = cryptoKey; hidden = (value ? 1 : 0) ^ key; fake = value; }
        public static ObscuredBool Wrap(bool value) => new ObscuredBool(value);
        public bool Plain { get { bool v = (hidden ^ key) == 1; Keys.Check(v == fake); return v; } }
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.Plain;
        public bool Equals(ObscuredBool other) => Plain == other.Plain;
        public override bool Equals(object obj) => obj is ObscuredBool o ? Equals(o) : obj is bool b && Plain == b;
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    /// <summary>An obscured string (a class, like string): the characters XOR-masked with a key.</summary>
    [JsonConverter(typeof(ObscuredJsonConverter<ObscuredString, string>))]
    public sealed class ObscuredString : IObscured<ObscuredString, string>, IEquatable<ObscuredString>
    {
        static readonly string cryptoKey = Keys.Int().ToString("x");
        readonly string key; readonly char[] hidden; readonly string fake;
        ObscuredString(string value) { key = cryptoKey; hidden = Mask(value, key); fake = value; }
        static char[] Mask(string s, string k)
        {
            if (s == null) return null;
            var r = new char[s.Length];
            for (int i = 0; i < s.Length; i++) r[i] = (char)(s[i] ^ k[i % k.Length]);
            return r;
        }
        public static ObscuredString Wrap(string value) => value == null ? null : new ObscuredString(value);
        public string Plain { get { string v = new string(Mask(new string(hidden), key)); Keys.Check(v == fake); return v; } }
        public static implicit operator ObscuredString(string value) => Wrap(value);
        public static implicit operator string(ObscuredString value) => value?.Plain;
        public static bool operator ==(ObscuredString a, ObscuredString b) => a?.Plain == b?.Plain;
        public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
        public bool Equals(ObscuredString other) => other is not null && Plain == other.Plain;
        public override bool Equals(object obj) => obj is ObscuredString o ? Equals(o) : obj is string s && Plain == s;
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain;
    }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Encrypted player prefs; the game only sets their crypto key.</summary>
    public static class ObscuredPrefs
    {
        /// <summary>
        /// This stub only stores the key and encrypts nothing with it, whereas ObscuredPrefs uses
        /// its crypto key to encrypt the values it saves.
        /// </summary>
        public static string CryptoKey { get; set; } = "e806f6";
    }
}

namespace CodeStage.AntiCheat.Storage
{
    /// <summary>The toolkit's storage namespace, only named in a `using` here.</summary>
    public static class Namespace { }
}

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>Fires its callback once, when an obscured value's plain decoy no longer matches its masked value.</summary>
    public static class ObscuredCheatingDetector
    {
        static Action callback;
        public static void StartDetection(Action detectionCallback) { callback = detectionCallback; }
        internal static void Detected()
        {
            var c = callback;
            callback = null;
            UnityEngine.Debug.LogWarning("ObscuredCheatingDetector: an obscured value was altered");
            c?.Invoke();
        }
    }

    /// <summary>Keeps its callback; game time is driven by the engine's own frame loop here, so no speed hack is ever detected.</summary>
    public static class SpeedHackDetector
    {
        static Action callback;
        /// <summary>
        /// This stub keeps the callback and never calls it; the toolkit's detector calls it when it
        /// finds game time running faster than real time.
        /// </summary>
        public static void StartDetection(Action detectionCallback) { callback = detectionCallback; }
    }

    /// <summary>Keeps its callback; no foreign assembly can be injected into this process unnoticed, so it never fires.</summary>
    public static class InjectionDetector
    {
        static Action callback;
        /// <summary>
        /// This stub keeps the callback and never calls it; the toolkit's detector calls it when an
        /// unexpected assembly is loaded into the game.
        /// </summary>
        public static void StartDetection(Action detectionCallback) { callback = detectionCallback; }
    }
}
