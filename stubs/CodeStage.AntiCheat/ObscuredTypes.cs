// Stand-in for Anti-Cheat Toolkit's obscured types: values kept XORed with a random key, with the
// conversions, operators and members the game uses.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// An int kept XORed with a random key. The default value (key 0) reads as 0.
	/// </summary>
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int key;
		private int hidden;

		private ObscuredInt(int value)
		{
			key = System.Random.Shared.Next();
			hidden = value ^ key;
		}

		private int Value
		{
			get { return hidden ^ key; }
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.Value;
		}

		public static ObscuredInt operator ++(ObscuredInt value)
		{
			return new ObscuredInt(value.Value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt value)
		{
			return new ObscuredInt(value.Value - 1);
		}

		public bool Equals(ObscuredInt other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>
	/// A bool kept XORed with a random key. The default value reads as false.
	/// </summary>
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private byte key;
		private byte hidden;

		private ObscuredBool(bool value)
		{
			key = (byte)System.Random.Shared.Next(256);
			hidden = (byte)((value ? 1 : 0) ^ key);
		}

		private bool Value
		{
			get { return (hidden ^ key) != 0; }
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.Value;
		}

		public bool Equals(ObscuredBool other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && Equals((ObscuredBool)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>
	/// A float whose bits are kept XORed with a random key. The default value reads as 0.
	/// </summary>
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		private int key;
		private int hidden;

		private ObscuredFloat(float value)
		{
			key = System.Random.Shared.Next();
			hidden = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		private float Value
		{
			get { return BitConverter.Int32BitsToSingle(hidden ^ key); }
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.Value;
		}

		public static ObscuredFloat operator --(ObscuredFloat value)
		{
			return new ObscuredFloat(value.Value - 1);
		}

		public bool Equals(ObscuredFloat other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>
	/// A double whose bits are kept XORed with a random key. The default value reads as 0.
	/// </summary>
	[Serializable]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>
	{
		private long key;
		private long hidden;

		private ObscuredDouble(double value)
		{
			key = System.Random.Shared.NextInt64();
			hidden = BitConverter.DoubleToInt64Bits(value) ^ key;
		}

		private double Value
		{
			get { return BitConverter.Int64BitsToDouble(hidden ^ key); }
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.Value;
		}

		public bool Equals(ObscuredDouble other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDouble && Equals((ObscuredDouble)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}

	/// <summary>
	/// A string whose characters are kept XORed with a random key. The default value reads as null.
	/// </summary>
	[Serializable]
	public struct ObscuredString : IEquatable<ObscuredString>
	{
		private char key;
		private char[] hidden;

		private ObscuredString(string value)
		{
			key = (char)System.Random.Shared.Next(1, char.MaxValue);
			hidden = value == null ? null : Flip(value.ToCharArray(), key);
		}

		private string Value
		{
			get { return hidden == null ? null : new string(Flip((char[])hidden.Clone(), key)); }
		}

		private static char[] Flip(char[] chars, char key)
		{
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(chars[i] ^ key);
			}
			return chars;
		}

		public static implicit operator ObscuredString(string value)
		{
			return new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return value.Value;
		}

		public bool Equals(ObscuredString other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredString && Equals((ObscuredString)obj);
		}

		public override int GetHashCode()
		{
			return Value == null ? 0 : Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
