/*
 * Does arithmetic and comparison on a value held in Raw at Scale 1000. Factories turn ints,
 * percents, permil and floats into Raw. Every operator works on Raw, and int operands are first
 * lifted with FromInt. Multiplication and division widen to long for the intermediate result, then
 * narrow back to int.
 */
using System;

namespace Machikoro {

    // 浮動小数点に代わる固定小数点 (1000分の1単位)
    public struct Fixed {
        /// <summary>
        /// Zero and One are built anew on each access.
        /// </summary>
        public static Fixed Zero { get { return Fixed.FromInt(0); } }
        public static Fixed One { get { return Fixed.FromInt(1); } }
        public const int Scale = 1000;

        public int Raw { get; private set; }
        public int Permil { get { return Raw; } }
        /// <summary>
        /// Integer division truncates toward zero. Raw 1234 gives Percent 123 and Int 1, and Raw
        /// -1500 gives Int -1.
        /// </summary>
        public int Percent { get { return Raw / 10; } }
        public int Int { get { return Raw / Scale; } }
        public float Float { get { return Raw / 1000.0f; } }

        private static Fixed FromRaw(int raw) {
            Fixed f = new Fixed();
            f.Raw = raw;
            return f;
        }

        public static Fixed FromPermil(int permil) {
            Fixed f = new Fixed();
            f.Raw = permil;
            return f;
        }

        public static Fixed FromPercent(int pct) {
            // Example: 15 percent becomes 150 permil, Raw 150, which is 0.15.
            return Fixed.FromPermil(pct * 10);
        }

        public static Fixed FromInt(int n) {
            // For n * 1000 to fit in an int, n must stay within about ±2,147,483.
            Fixed f = FromRaw(n * Scale);
            return f;
        }

        public static Fixed FromFloat(float f) {
            // The cast truncates toward zero, so 0.0019f gives Raw 1 and -0.5f gives Raw -500.
            Fixed x = FromRaw((int)(f * 1000));
            return x;
        }

        public override bool Equals(object obj) {
            if (obj is Fixed) {
                return ((Fixed)obj).Raw == this.Raw;
            }
            return false;
        }

        public override int GetHashCode() {
            int hash = this.Raw.GetHashCode();
            return hash;
        }

        public override string ToString() {
            int n = Int;
            // Fraction digits come from the absolute remainder, and trailing zeros are dropped.
            // Raw 1500 prints 1.5, 1250 prints 1.25, and 1005 prints 1.005.
            int f = Math.Abs(Raw % Scale);
            if (f == 0) { return n.ToString(); } else if (f % 100 == 0) { return String.Format("{0}.{1}", n, f / 100); } else if (f % 10 == 0) { return String.Format("{0}.{1:00}", n, f / 10); } else { return String.Format("{0}.{1:000}", n, f); }
        }

        public static void Test() {
        }

        public static Fixed operator +(Fixed lhs, Fixed rhs) {
            Fixed f = FromRaw(lhs.Raw + rhs.Raw);
            return f;
        }

        public static Fixed operator +(Fixed lhs, int rhs) {
            Fixed f = lhs + FromInt(rhs);
            return f;
        }

        public static Fixed operator +(int lhs, Fixed rhs) {
            Fixed f = FromInt(lhs) + rhs;
            return f;
        }

        public static Fixed operator -(Fixed lhs, Fixed rhs) {
            Fixed f = FromRaw(lhs.Raw - rhs.Raw);
            return f;
        }

        public static Fixed operator -(Fixed lhs, int rhs) {
            Fixed f = lhs - FromInt(rhs);
            return f;
        }

        public static Fixed operator -(int lhs, Fixed rhs) {
            Fixed f = FromInt(lhs) - rhs;
            return f;
        }

        public static Fixed operator *(Fixed lhs, Fixed rhs) {
            // The product of the raws is taken in long and divided by Scale to drop the extra
            // factor. Example: 1.5 * 2.0 is 1500 * 2000 / 1000 = 3000, which is 3.0. The division
            // truncates toward zero.
            Fixed f = FromRaw((int)(((long)(lhs.Raw) * rhs.Raw) / Fixed.Scale));
            return f;
        }

        public static Fixed operator *(Fixed lhs, int rhs) {
            // An int operand multiplies Raw directly. No rescale is needed, because the int
            // carries no fraction.
            Fixed f = FromRaw(lhs.Raw * rhs);
            return f;
        }

        public static Fixed operator *(int lhs, Fixed rhs) {
            Fixed f = rhs * lhs;
            return f;
        }

        public static Fixed operator /(Fixed lhs, Fixed rhs) {
            // The numerator is widened and scaled first. Example: 3.0 / 2.0 is 3000 * 1000 / 2000
            // = 1500, which is 1.5. A zero divisor raises DivideByZeroException from the integer
            // division.
            Fixed f = FromRaw((int)(lhs.Raw * (long)Fixed.Scale / rhs.Raw));
            return f;
        }

        public static Fixed operator /(Fixed lhs, int rhs) {
            // Raw is divided directly, with truncation. Example: Raw 1000 / 3 gives Raw 333.
            Fixed f = FromRaw(lhs.Raw / rhs);
            return f;
        }

        public static Fixed operator /(int lhs, Fixed rhs) {
            // Scale is applied twice: once to make lhs a fixed value and once for the division.
            // Example: 3 / 2.0 is 3 * 1000 * 1000 / 2000 = 1500.
            Fixed f = FromRaw((int)(lhs * (long)Fixed.Scale * (long)Fixed.Scale / rhs.Raw));
            return f;
        }

        public static bool operator ==(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw == rhs.Raw;
            return b;
        }

        public static bool operator ==(Fixed lhs, int rhs) {
            // The int forms convert the int with FromInt, so Raw 2000 == 2 is true.
            bool b = lhs == FromInt(rhs);
            return b;
        }

        public static bool operator ==(int lhs, Fixed rhs) {
            bool b = rhs == lhs;
            return b;
        }

        public static bool operator !=(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw != rhs.Raw;
            return b;
        }

        public static bool operator !=(Fixed lhs, int rhs) {
            bool b = lhs != FromInt(rhs);
            return b;
        }

        public static bool operator !=(int lhs, Fixed rhs) {
            bool b = rhs != lhs;
            return b;
        }

        public static bool operator >=(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw >= rhs.Raw;
            return b;
        }

        public static bool operator >=(Fixed lhs, int rhs) {
            bool b = lhs >= FromInt(rhs);
            return b;
        }

        public static bool operator >=(int lhs, Fixed rhs) {
            bool b = FromInt(lhs) >= rhs;
            return b;
        }

        public static bool operator <=(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw <= rhs.Raw;
            return b;
        }

        public static bool operator <=(Fixed lhs, int rhs) {
            bool b = lhs <= FromInt(rhs);
            return b;
        }

        public static bool operator <=(int lhs, Fixed rhs) {
            bool b = FromInt(lhs) <= rhs;
            return b;
        }

        public static bool operator >(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw > rhs.Raw;
            return b;
        }

        public static bool operator >(Fixed lhs, int rhs) {
            bool b = lhs > FromInt(rhs);
            return b;
        }

        public static bool operator >(int lhs, Fixed rhs) {
            bool b = FromInt(lhs) > rhs;
            return b;
        }

        public static bool operator <(Fixed lhs, Fixed rhs) {
            bool b = lhs.Raw < rhs.Raw;
            return b;
        }

        public static bool operator <(Fixed lhs, int rhs) {
            bool b = lhs < FromInt(rhs);
            return b;
        }

        public static bool operator <(int lhs, Fixed rhs) {
            bool b = FromInt(lhs) < rhs;
            return b;
        }
    }
}
