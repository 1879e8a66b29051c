/*
 * An amount of in-game cash in whole dollars: a small value type with the arithmetic,
 * comparisons and conversions the simulation uses. Formatting for display goes through Loc.Money.
 */
using System;

namespace Game.Session.Sim
{
    /// <summary>
    /// The amount is a single public int field, so the type serializes and compares as that one
    /// number.
    /// </summary>
    [Serializable]
    public struct Money : IEquatable<Money>, IComparable<Money>
    {
        public static readonly Money zero = new Money(0);

        public int value;

        public Money(int value) { this.value = value; }
        /// <summary>
        /// Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public Money(float value) { this.value = (int)Math.Round(value); }
        public Money(double value) { this.value = (int)Math.Round(value); }
        public Money(Money other) { this.value = other.value; }

        /// <summary>
        /// Only the int conversion is implicit, so comparisons such as cost != 0 work directly;
        /// float and double must be converted explicitly because they round.
        /// </summary>
        public static implicit operator Money(int value) { return new Money(value); }
        public static explicit operator Money(float value) { return new Money(value); }
        public static explicit operator Money(double value) { return new Money(value); }
        public static explicit operator int(Money m) { return m.value; }
        public static explicit operator long(Money m) { return m.value; }
        public static explicit operator float(Money m) { return m.value; }
        public static explicit operator double(Money m) { return m.value; }

        public static Money operator +(Money a, Money b) { return new Money(a.value + b.value); }
        public static Money operator -(Money a, Money b) { return new Money(a.value - b.value); }
        public static Money operator -(Money a) { return new Money(-a.value); }
        public static Money operator *(Money a, int b) { return new Money(a.value * b); }
        public static Money operator *(int a, Money b) { return new Money(a * b.value); }
        /// <summary>
        /// The product is computed as a float and then rounded: 100 * 0.333 gives 33.3, stored as
        /// 33.
        /// </summary>
        public static Money operator *(Money a, float b) { return new Money(a.value * b); }
        public static Money operator *(float a, Money b) { return new Money(a * b.value); }
        /// <summary>
        /// Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2 gives -3; the float
        /// overload rounds instead, so 7 / 2f gives 4.
        /// </summary>
        public static Money operator /(Money a, int b) { return new Money(a.value / b); }
        public static Money operator /(Money a, float b) { return new Money(a.value / b); }
        public static float operator /(float a, Money b) { return a / b.value; }
        /// <summary>
        /// The ratio is computed in float, so a zero divisor gives infinity or NaN instead of
        /// throwing an exception.
        /// </summary>
        public static float operator /(Money a, Money b) { return (float)a.value / b.value; }

        public static bool operator ==(Money a, Money b) { return a.value == b.value; }
        public static bool operator !=(Money a, Money b) { return a.value != b.value; }
        public static bool operator <(Money a, Money b) { return a.value < b.value; }
        public static bool operator >(Money a, Money b) { return a.value > b.value; }
        public static bool operator <=(Money a, Money b) { return a.value <= b.value; }
        public static bool operator >=(Money a, Money b) { return a.value >= b.value; }

        /// <summary>
        /// When the two amounts are equal, Max and Min both return a.
        /// </summary>
        public static Money Max(Money a, Money b) { return a.value >= b.value ? a : b; }
        public static Money Min(Money a, Money b) { return a.value <= b.value ? a : b; }
        public static Money Abs(Money a) { return new Money(Math.Abs(a.value)); }

        public bool Equals(Money other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is Money && ((Money)obj).value == value; }
        /// <summary>
        /// The hash is the value itself, which matches Equals.
        /// </summary>
        public override int GetHashCode() { return value; }
        public int CompareTo(Money other) { return value.CompareTo(other.value); }
        public override string ToString() { return value.ToString(); }
    }
}
