// Replacement for the anti-cheat library's ObscuredString: written from the game's calls, not from
// the library's source. It behaves as the string it holds: implicit conversions both ways,
// equality by value, ToString.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>A string kept by value; a null string converts to a null ObscuredString and back.</summary>
	public sealed class ObscuredString
	{
		readonly string _value;

		ObscuredString(string value) { _value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return ReferenceEquals(value, null) ? null : value._value; }

		public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
		public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

		public override bool Equals(object other)
		{
			return other is ObscuredString o ? _value == o._value : other is string s && _value == s;
		}
		public override int GetHashCode() { return _value.GetHashCode(); }
		public override string ToString() { return _value; }
	}
}
