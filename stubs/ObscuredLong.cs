// Stand-in for the anti-cheat ObscuredLong value type: it holds the value as it is, with the
// implicit conversions to and from long that the game relies on.
public struct ObscuredLong : System.IEquatable<ObscuredLong>
{
    readonly long value;

    ObscuredLong(long value) { this.value = value; }

    public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }

    public static implicit operator long(ObscuredLong value) { return value.value; }

    public bool Equals(ObscuredLong other) { return value == other.value; }

    public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }

    public override int GetHashCode() { return value.GetHashCode(); }

    public override string ToString() { return value.ToString(); }
}
