// Stand-in for Anti-Cheat Toolkit's obscured types: ObscuredInt, ObscuredLong, ObscuredBool hold their value XOR-ed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each struct stores its value XOR-ed with a key from ObscuredKeys. Every conversion, ++ and
    /// -- decodes the value and builds a new instance with a fresh key. Unlike Anti-Cheat Toolkit,
    /// which keeps a fake value and calls ObscuredCheatingDetector on a mismatch, nothing here ever
    /// reports a cheat.
    /// </summary>
    static class ObscuredKeys
    {
        static readonly Random rng = new Random();
        internal static long Next() { lock (rng) return rng.NextInt64(1, long.MaxValue); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        int currentCryptoKey, hiddenValue;
        ObscuredInt(int value) { currentCryptoKey = (int)ObscuredKeys.Next(); hiddenValue = value ^ currentCryptoKey; }
        int Value { get { return hiddenValue ^ currentCryptoKey; } }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt input) { return new ObscuredInt(input.Value + 1); }
        public static ObscuredInt operator --(ObscuredInt input) { return new ObscuredInt(input.Value - 1); }
        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
    }

    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
    {
        long currentCryptoKey, hiddenValue;
        ObscuredLong(long value) { currentCryptoKey = ObscuredKeys.Next(); hiddenValue = value ^ currentCryptoKey; }
        long Value { get { return hiddenValue ^ currentCryptoKey; } }
        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.Value; }
        public static ObscuredLong operator ++(ObscuredLong input) { return new ObscuredLong(input.Value + 1); }
        public static ObscuredLong operator --(ObscuredLong input) { return new ObscuredLong(input.Value - 1); }
        public bool Equals(ObscuredLong other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredLong o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        byte currentCryptoKey;
        int hiddenValue;
        ObscuredBool(bool value) { currentCryptoKey = (byte)(ObscuredKeys.Next() % 255 + 1); hiddenValue = (value ? 213 : 181) ^ currentCryptoKey; }
        bool Value { get { return (hiddenValue ^ currentCryptoKey) == 213; } }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }
        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
