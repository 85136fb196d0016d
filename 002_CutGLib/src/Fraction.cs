/*
 * Represents a signed rational number as numerator over denominator, read from or printed as
 * mixed-number text such as 2 3/4. DecimalToFraction turns a double into a fraction, and
 * FeetInchesFraction calls it too. It splits off the whole part, then tries to read the rest's
 * decimal digits exactly in TryExactFraction. If that fails, ApproximateFraction searches all
 * proper fractions up to a maximum denominator. The operators and CompareTo compare values by
 * cross-multiplying, while == compares the stored terms. Results stay unreduced until Reduce is
 * called.
 */
using System;
using System.Runtime;
using System.Windows;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class Fraction : System.IComparable
{
    //числитель
    private int numerator = 0;
    //знаменатель
    private int denominator = 0;
    //Максимальный знаменатель пропорции при округлении значения
    private int maxDenominator = 500;
    //Разрешение пропорции - точность округления
    private int decimalDigits = 2;

    public Fraction()
    {
        numerator = 0;
        denominator = 1;
    }

    /// <summary>
    /// The terms are stored as given; nothing reduces them or rejects a zero denominator.
    /// </summary>
    public Fraction(int numerator, int denominator)
    {
        this.numerator = numerator;
        this.denominator = denominator;
    }

    /// <summary>
    /// Folds a mixed number into one improper fraction whose numerator carries the whole part's
    /// sign: (-2, 1, 4) gives -1 - 8 = -9 over 4, and (2, 3, 4) gives 11 over 4.
    /// </summary>
    public Fraction(int whole, int numerator, int denominator)
    {
        this.numerator = ((whole < 0 ? -numerator : numerator) + whole * denominator);
        this.denominator = denominator;
    }

    /// <summary>
    /// Works in locals and sets the terms only at the end, so text that throws leaves the value
    /// unchanged. The whole part is everything before the last space, and a slash splits numerator
    /// from denominator. "3/4", with no space, reads its numerator from index 0. "7", with neither,
    /// is read whole as 7/1.
    /// </summary>
    private void Parse(string text)
    {
        int whole = 0;
        int partNumerator = 0;
        int partDenominator = 1;
        text = text.Trim();
        int spaceIndex = text.LastIndexOf(' ');

        if (spaceIndex != -1)
        {
            try
            {
                whole = int.Parse(text.Substring(0, spaceIndex));
            }
            catch
            {
                throw new System.Exception(StringTable.Get(-142426527));
            }
        }
        else
        {
            spaceIndex = 0;
        }

        int slashIndex = text.IndexOf('/');

        if (slashIndex != -1)
        {
            try
            {
                // The numerator runs from the last space to the slash, so for "2 3/4" the
                // substring is " 3", which int.Parse accepts despite the leading space.
                partNumerator = int.Parse(text.Substring(spaceIndex, slashIndex - spaceIndex));
            }
            catch
            {
                throw new System.Exception(StringTable.Get(-142426562));
            }

            try
            {
                partDenominator = int.Parse(text.Substring(slashIndex + 1, (text.Length - slashIndex) - 1));

                // A zero or negative denominator throws inside this try, and the catch replaces
                // that exception with the same one used for an unreadable denominator.
                if (partDenominator <= 0)
                {
                    throw new System.Exception(StringTable.Get(-142426612));
                }

                // decimalDigits becomes the denominator's digit count: 4 gives 1 and 16 gives 2.
                // For 100 the log is exactly 2, so the check below raises it from 2 to 3.
                decimalDigits = (int)System.Math.Ceiling(System.Math.Log10(partDenominator));

                if (System.Math.Pow(10, decimalDigits) == partDenominator)
                {
                    decimalDigits++;
                }
            }
            catch
            {
                throw new System.Exception(StringTable.Get(-142426430));
            }
        }
        else
        {
            // With a space but no slash, only the part before the space is used, so "2 7" gives
            // 2/1.
            decimalDigits = 0;

            if (spaceIndex == 0)
            {
                try
                {
                    whole = int.Parse(text);
                }
                catch
                {
                    throw new System.Exception(StringTable.Get(-142426527));
                }
            }
        }

        // The whole part is folded into one improper fraction: "2 3/4" gives 2*4+3 = 11 over 4. A
        // negative whole takes the fraction with its sign: "-2 1/4" gives -2*4-1 = -9 over 4.
        numerator = (whole * partDenominator + (whole < 0 ? -partNumerator : partNumerator));
        denominator = partDenominator;
    }

    /// <summary>
    /// Searches every proper fraction n/d with 1 &lt;= n &lt; d &lt;= maxDenominator and keeps the
    /// closest to value. Because improvement must be strict, ties keep the first pair found, the
    /// one with the smaller n. The search stops once it is within 1E-10; otherwise, with 500, it
    /// checks 500*499/2 = 124,750 pairs. bestDifference starts at value, so a pair is taken only if
    /// it is nearer than zero is. With maxDenominator below 2, the terms are left as passed in.
    /// </summary>
    private static void ApproximateFraction(double value, int maxDenominator, ref int numerator, ref int denominator)
    {
        int n, d;
        double difference;
        double bestDifference = value;

        for (n = 1; n <= maxDenominator; n++)
        {
            for (d = n + 1; d <= maxDenominator; d++)
            {
                difference = System.Math.Abs(value - (double)n / d);

                if (difference < bestDifference)
                {
                    numerator = n;
                    denominator = d;
                    bestDifference = difference;

                    if (bestDifference < 1E-10)
                    {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads value, a fraction in (0, 1), as an exact decimal. scale shifts the first significant
    /// digit just after the point: 0.05 has floor(log10) = -2, so scale is 10 and value becomes
    /// 0.5. The digit count after "0." sets multiplier to 10^(count+1), here 100, giving 50 over
    /// 1000, which is then divided by Distance.GreatestCommonDivisor of the two. The result must
    /// have a denominator below 10^(digits+1). Nine or more digits, as in 1/3, fail and leave the
    /// work to ApproximateFraction.
    /// </summary>
    private static bool TryExactFraction(double value, int digits, int maxDenominator, ref int numerator, ref int denominator)
    {
        int divisor;
        double scale = -System.Math.Floor(System.Math.Log10(value)) - 1;
        scale = System.Math.Pow(10, scale);
        value *= scale;
        string text = value.ToString();

        // A scaled value that prints as one or two characters is taken as a whole number over 1.
        if (text.Length <= 2)
        {
            numerator = int.Parse(text);
            denominator = 1;
            return (true);
        }

        text = text.Substring(2);
        int limit = (int)System.Math.Pow(10, digits + 1);

        if (text.Length < 9)
        {
            double multiplier = System.Math.Pow(10, text.Length + 1);
            numerator = ((int)System.Math.Round(value * multiplier));
            denominator = ((int)System.Math.Round(scale * multiplier));
            divisor = Distance.GreatestCommonDivisor(numerator, denominator);
            numerator = numerator / divisor;
            denominator = denominator / divisor;
            return (denominator < limit);
        }

        return (false);
    }

    /// <summary>
    /// Always starts from 0/1, which is the answer for NaN and for values Distance.IsZero treats as
    /// zero. The whole part is truncated toward zero, and the rest is matched exactly or else
    /// approximately, then folded back in: 2.25 gives whole 2 and 1/4, so 9/4. When the rest is
    /// zero, as for 3.0, the result is 3/1.
    /// </summary>
    public static void DecimalToFraction(double value, int digits, int maxDenominator, ref int numerator, ref int denominator)
    {
        numerator = 0;
        denominator = 1;

        if (double.IsNaN(value) || (Distance.IsZero(value)))
        {
            return;
        }

        int whole;
        bool negative = value < 0;

        if (value >= 0)
        {
            whole = (int)System.Math.Floor(value);
        }
        else
        {
            whole = (int)System.Math.Ceiling(value);
        }

        value = System.Math.Abs(value - whole);

        if (!Distance.IsZero(value) && !(TryExactFraction(value, digits, maxDenominator, ref numerator, ref denominator)))
        {
            ApproximateFraction(value, maxDenominator, ref numerator, ref denominator);
        }

        if (!negative)
        {
            numerator = numerator + whole * denominator;
            return;
        }

        // For a negative value the fraction is subtracted: -2.25 with 1/4 gives -2*4-1 = -9 over
        // 4, and -0.25 gives -1 over 4.
        numerator = whole * denominator - numerator;
    }

    private void ApplyDecimal(double value)
    {
        DecimalToFraction(value, decimalDigits, GetMaxDenominator(), ref numerator, ref denominator);
    }

    /// <summary>
    /// Compares values by cross-multiplying: 2/3 &gt; 1/2 because 2*2 &gt; 1*3. Values with
    /// different terms, such as 1/2 and 2/4, are neither greater nor less.
    /// </summary>
    public static bool operator >(Fraction left, Fraction right)
    {
        return (left.numerator * right.denominator > right.numerator * left.denominator);
    }

    public static bool operator <(Fraction left, Fraction right)
    {
        return (left.numerator * right.denominator < right.numerator * left.denominator);
    }

    /// <summary>
    /// Compares terms, not values, so 2/4 == 1/2 is false. Two nulls are equal; a null and an
    /// instance are not.
    /// </summary>
    public static bool operator ==(Fraction left, Fraction right)
    {
        if ((object)left == null || (object)right == null)
        {
            return ((object)left == (object)right);
        }

        return (left.numerator == right.numerator && left.denominator == right.denominator);
    }

    public static bool operator !=(Fraction left, Fraction right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Equal denominators are kept and the numerators added. Otherwise the denominators are
    /// multiplied and nothing is reduced: 1/3 + 1/6 gives 9/18.
    /// </summary>
    public static Fraction operator +(Fraction left, Fraction right)
    {
        Fraction result = new Fraction();

        if (left.denominator == right.denominator)
        {
            result.denominator = left.denominator;
            result.numerator = (left.numerator + right.numerator);
        }
        else
        {
            result.denominator = ((left.denominator * right.denominator));
            result.numerator = (left.numerator * right.denominator + right.numerator * left.denominator);
        }

        return (result);
    }

    /// <summary>
    /// Works like addition: 1/2 - 1/3 gives (3 - 2) over 6, which is 1/6.
    /// </summary>
    public static Fraction operator -(Fraction left, Fraction right)
    {
        Fraction result = new Fraction();

        if (left.denominator == right.denominator)
        {
            result.denominator = left.denominator;
            result.numerator = (left.numerator - right.numerator);
        }
        else
        {
            result.denominator = ((left.denominator * right.denominator));
            result.numerator = (left.numerator * right.denominator - right.numerator * left.denominator);
        }

        return (result);
    }

    /// <summary>
    /// Multiplies the terms pairwise without reducing: 2/3 * 3/4 gives 6/12.
    /// </summary>
    public static Fraction operator *(Fraction left, Fraction right)
    {
        Fraction result = new Fraction();
        result.numerator = (left.numerator * right.numerator);
        result.denominator = (left.denominator * right.denominator);
        return result;
    }

    /// <summary>
    /// Only the numerator is scaled: 2 * 3/5 gives 6/5.
    /// </summary>
    public static Fraction operator *(int left, Fraction right)
    {
        Fraction result = new Fraction();
        result.numerator = (left * right.numerator);
        result.denominator = right.denominator;
        return result;
    }

    public static Fraction operator *(Fraction left, int right)
    {
        return right * left;
    }

    /// <summary>
    /// Multiplies by right's reciprocal: 1/2 / 1/4 gives 4/2. A zero-valued right gives a zero
    /// denominator.
    /// </summary>
    public static Fraction operator /(Fraction left, Fraction right)
    {
        Fraction result = new Fraction();
        result.numerator = (left.numerator * right.denominator);
        result.denominator = (left.denominator * right.numerator);
        return result;
    }

    /// <summary>
    /// Chooses a format text by whether the whole part and remainder are nonzero. 11/4 gives whole
    /// 2, remainder 3 and denominator 4. 1/4 takes the fraction-only format, and zero gives a fixed
    /// StringTable text.
    /// </summary>
    public override string ToString()
    {
        int whole = GetWholePart();
        int remainder = GetRemainder();

        if (whole != 0)
        {
            if (remainder != 0)
                return string.Format(StringTable.Get(-142426466), (whole), (remainder), (GetAbsDenominator()));

            return string.Format(StringTable.Get(-142426484), (whole));
        }

        if (GetRemainder() != 0)
            return string.Format(StringTable.Get(-142426254), (GetRemainder()), (GetAbsDenominator()));

        return StringTable.Get(-142433982);
    }

    /// <summary>
    /// A value of another type makes the cast throw, which is caught and returned as false.
    /// </summary>
    public override bool Equals(object other)
    {
        try
        {
            return (this == (Fraction)other);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Orders by value, so 1/2 and 2/4 compare as 0. A non-Fraction argument, null included, throws
    /// ArgumentException.
    /// </summary>
    public int CompareTo(object other)
    {
        if (!(other is Fraction))
        {
            throw new System.ArgumentException(StringTable.Get(-142426268));
        }

        Fraction fraction = (Fraction)other;

        if (!(this > fraction) && !(this < fraction))
        {
            return 0;
        }

        if (this > fraction)
        {
            return 1;
        }

        return -1;
    }

    public void Reduce()
    {
        // When numerator equals denominator the value is set straight to 1/1; 0/0 (zero) is left
        // as it is.
        if (denominator != numerator)
        {
            int divisor = Distance.GreatestCommonDivisor(denominator, numerator);
            denominator /= divisor;
            numerator /= divisor;
        }
        else if (numerator != 0)
        {
            denominator = 1;
            numerator = 1;
        }
    }

    /// <summary>
    /// XORs the term hashes, which keeps hashes consistent with == comparing terms.
    /// </summary>
    public override int GetHashCode()
    {
        return (denominator.GetHashCode() ^ numerator.GetHashCode());
    }

    public void SetZero()
    {
        numerator = 0;
        denominator = 1;
    }

    public string ToSlashString()
    {
        return string.Format(StringTable.Get(-142426254), (numerator), (denominator));
    }

    /// <summary>
    /// Takes the text before the first slash as numerator and everything after it as denominator,
    /// as in "3/4". Without a slash, Substring(0, -1) throws ArgumentOutOfRangeException. The
    /// numerator is set first, so a failing denominator leaves the new numerator in place.
    /// </summary>
    public void ParseSlashText(string text)
    {
        int slashIndex = text.IndexOf('/');
        numerator = int.Parse(text.Substring(0, slashIndex));
        denominator = int.Parse(text.Substring(slashIndex + 1));
    }

    public string ToDisplayString()
    {
        return ToString();
    }

    public void SetFromText(string text)
    {
        Parse(text);
    }

    /// <summary>
    /// Truncates toward zero: 11/4 gives 2, -7/4 gives -1, and a zero denominator gives 0.
    /// </summary>
    public int GetWholePart()
    {
        if (denominator != 0)
        {
            return numerator / denominator;
        }

        return 0;
    }

    /// <summary>
    /// Returns the fractional numerator. The value's sign is kept only when the whole part is 0, so
    /// the sign shows once: -7/4 gives whole -1 and remainder 3, and 1/-2 gives remainder -1.
    /// </summary>
    public int GetRemainder()
    {
        if (!HasZeroDenominator())
        {
            if (numerator / denominator == 0)
            {
                return numerator % denominator * System.Math.Sign(denominator);
            }

            return System.Math.Abs(numerator) % denominator;
        }

        return 0;
    }

    public int GetAbsDenominator()
    {
        return System.Math.Abs(denominator);
    }

    /// <summary>
    /// A zero denominator gives 0 here instead of an infinity or NaN.
    /// </summary>
    public double ToDouble()
    {
        if (!HasZeroDenominator())
        {
            return (double)numerator / denominator;
        }

        return 0;
    }

    /// <summary>
    /// Uses the instance's current limits. These start at 2 digits and 500, but Parse and
    /// SetDecimalDigits change them.
    /// </summary>
    public void SetFromDecimal(double value)
    {
        ApplyDecimal(value);
    }

    public bool HasZeroDenominator()
    {
        return (denominator == 0);
    }

    public int GetNumerator()
    {
        return numerator;
    }

    public void SetNumerator(int value)
    {
        numerator = value;
    }

    public int GetDenominator()
    {
        return denominator;
    }

    public void SetDenominator(int value)
    {
        denominator = value;
    }

    public int GetMaxDenominator()
    {
        return maxDenominator;
    }

    public void SetMaxDenominator(int value)
    {
        maxDenominator = value;
    }

    public int GetDecimalDigits()
    {
        return decimalDigits;
    }

    /// <summary>
    /// maxDenominator follows as 10^value - 1, capped at 500: 1 gives 9, 2 gives 99, and 3 or more
    /// give 500.
    /// </summary>
    public void SetDecimalDigits(int value)
    {
        decimalDigits = value;
        maxDenominator = (int)System.Math.Pow(10, decimalDigits) - 1;

        if (maxDenominator > 500)
        {
            maxDenominator = 500;
        }
    }
}
