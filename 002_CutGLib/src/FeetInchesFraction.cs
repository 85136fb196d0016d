/*
 * Represents a length in inches as a signed improper fraction and converts it to and from
 * feet-and-inches text. Parse splits text such as 5' 3 1/2" into feet, whole inches and a
 * fraction, and folds them into one numerator. Feet are marked by any of several single-quote
 * characters. ToString splits the value back into parts through GetFeet, GetInches and
 * GetRemainder. The operators cross-multiply the stored terms and never reduce. SetFromDecimal
 * passes a double to Fraction.DecimalToFraction, bounded by decimalDigits and maxDenominator;
 * Parse changes decimalDigits, and SetDecimalDigits changes both.
 */
using System;
using System.Runtime;
using System.Windows;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class FeetInchesFraction : System.IComparable
{
    //числитель
    private int numerator = 0;
    //знаменатель
    private int denominator = 0;
    //Максимальный знаменатель пропорции при округлении значения
    private int maxDenominator = 500;
    //Разрешение пропорции - точность округления
    private int decimalDigits = 2;

    public FeetInchesFraction()
    {
        numerator = 0;
        denominator = 1;
    }

    public FeetInchesFraction(int numerator, int denominator)
    {
        this.numerator = numerator;
        this.denominator = denominator;
    }

    public FeetInchesFraction(int feet, int inches, int numerator, int denominator)
    {
        // Feet and inches are whole inches over the denominator; negative whole inches take the
        // fraction with their sign, as GetFeet, GetInches and GetRemainder give it back.
        this.numerator = ((inches + feet * 12 < 0 ? -numerator : numerator) + (inches + feet * 12) * denominator);
        this.denominator = denominator;
    }

    /// <summary>
    /// Reads length characters from start as a whole number. A trailing single-quote character
    /// marks feet and multiplies by 12, so "5'" gives 60. A trailing double quote marks inches and
    /// is dropped. Otherwise the text is read as is, and int.Parse accepts surrounding spaces, as
    /// in "3 ". Any failure, including an empty or out-of-range span, becomes a plain
    /// System.Exception with a StringTable message.
    /// </summary>
    private int ParseInches(string text, int start, int length)
    {
        try
        {
            if (IsSingleQuoteChar(text[start + length - 1]))
            {
                return int.Parse(text.Substring(start, length - 1)) * 12;
            }

            if (IsDoubleQuoteChar(text[start + length - 1]))
            {
                return int.Parse(text.Substring(start, length - 1));
            }

            return int.Parse(text.Substring(start, length));
        }
        catch
        {
            throw new System.Exception(StringTable.Get(-142426289));
        }
    }

    /// <summary>
    /// Works in locals and sets numerator and denominator only at the end, so text that throws
    /// leaves the value unchanged, although decimalDigits may already be updated. Feet end at the
    /// first single quote, whole inches end at the last space of the rest, and a slash splits the
    /// fraction. For "5' 3 1/2\"" this reads 60 from "5'", 3 from "3 ", 1 from between the space
    /// and the slash, and 2 from "2\"".
    /// </summary>
    private void Parse(string text)
    {
        int feetInches = 0;
        int inches = 0;
        int partNumerator = 0;
        int partDenominator = 1;
        int index = IndexOfSingleQuote(text);

        if (index != -1)
        {
            feetInches = ParseInches(text, 0, index + 1);
            // Skips the quote and the spaces after it: "5' 3 1/2\"" and "5'3 1/2\"" both leave
            // "3 1/2\"".
            index++;
            int restLength = text.Length - index;

            if (restLength > 0)
            {
                text = text.Substring(index, restLength).TrimStart();
            }
            else
            {
                text = string.Empty;
            }
        }

        if (text != string.Empty)
        {
            // A space in the rest separates whole inches from the fraction, and index then points
            // past it to where the fraction's numerator starts. With no space index is 0, so
            // "1/2\"" is read as a bare fraction.
            index = text.LastIndexOf(' ');

            if (index != -1)
            {
                index++;
                inches = ParseInches(text, 0, index);
            }
            else
            {
                index = 0;
            }

            int slashIndex = text.IndexOf('/');

            if (slashIndex != -1)
            {
                try
                {
                    partNumerator = int.Parse(text.Substring(index, slashIndex - index));
                }
                catch
                {
                    throw new System.Exception(StringTable.Get(-142426342));
                }

                try
                {
                    // The denominator runs from after the slash to the end of the text, so a
                    // trailing inch mark is dropped by ParseInches.
                    partDenominator = ParseInches(text, slashIndex + 1, (text.Length - slashIndex) - 1);

                    // A zero or negative denominator throws inside this try, so the catch below
                    // replaces that exception; callers see the same exception for an unreadable
                    // denominator and a non-positive one.
                    if (partDenominator <= 0)
                    {
                        throw new System.Exception(StringTable.Get(-142426154));
                    }

                    // decimalDigits becomes the denominator's digit count. For 16, ceil(1.20)
                    // gives 2. For 10 the log is exactly 1, so the check below raises it from 1 to
                    // 2. For 1 it goes from 0 to 1.
                    decimalDigits = (int)System.Math.Ceiling(System.Math.Log10(partDenominator));

                    if (System.Math.Pow(10, decimalDigits) == partDenominator)
                    {
                        decimalDigits++;
                    }
                }
                catch
                {
                    throw new System.Exception(StringTable.Get(-142426198));
                }
            }
            else
            {
                // Without a slash there are no fractional digits. With no space either, the whole
                // rest is read as inches, so "7\"" gives 7. When there was a space, the inches
                // before it have already been read.
                decimalDigits = 0;

                if (index == 0)
                {
                    try
                    {
                        inches = ParseInches(text, 0, text.Length);
                    }
                    catch
                    {
                        throw new System.Exception(StringTable.Get(-142426289));
                    }
                }
            }
        }

        // Feet-in-inches and inches are folded into one improper fraction of inches: 5' 3 1/2"
        // gives (60+3)*2+1 = 127 over 2. Negative whole inches take the fraction with their sign.
        numerator = ((feetInches + inches) * partDenominator + (feetInches + inches < 0 ? -partNumerator : partNumerator));
        denominator = partDenominator;
    }

    private void ApplyDecimal(double value)
    {
        Fraction.DecimalToFraction(value, decimalDigits, GetMaxDenominator(), ref numerator, ref denominator);
    }

    /// <summary>
    /// Compares values by cross-multiplying: 1/2 &gt; 1/3 because 1*3 &gt; 1*2. Equal values with
    /// different terms, such as 1/2 and 2/4, are neither greater nor less.
    /// </summary>
    public static bool operator >(FeetInchesFraction left, FeetInchesFraction right)
    {
        return (left.numerator * right.denominator > right.numerator * left.denominator);
    }

    public static bool operator <(FeetInchesFraction left, FeetInchesFraction right)
    {
        return (left.numerator * right.denominator < right.numerator * left.denominator);
    }

    /// <summary>
    /// Compares the stored terms, not the values, so 1/2 == 2/4 is false even though CompareTo
    /// gives 0 for them. Two nulls are equal; a null and an instance are not.
    /// </summary>
    public static bool operator ==(FeetInchesFraction left, FeetInchesFraction right)
    {
        if ((object)left == null || (object)right == null)
        {
            return ((object)left == (object)right);
        }

        return (left.numerator == right.numerator && left.denominator == right.denominator);
    }

    public static bool operator !=(FeetInchesFraction left, FeetInchesFraction right)
    {
        return !(left == right);
    }

    /// <summary>
    /// With equal denominators the numerators are summed over that denominator. Otherwise the
    /// result is over the product of the denominators and is left unreduced: 1/2 + 1/4 gives 6/8,
    /// and 1/4 + 3/4 gives 4/4.
    /// </summary>
    public static FeetInchesFraction operator +(FeetInchesFraction left, FeetInchesFraction right)
    {
        FeetInchesFraction result = new FeetInchesFraction();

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
    /// Uses the same scheme as addition: 3/4 - 1/2 gives (6 - 4) over 8, which is 2/8.
    /// </summary>
    public static FeetInchesFraction operator -(FeetInchesFraction left, FeetInchesFraction right)
    {
        FeetInchesFraction result = new FeetInchesFraction();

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
    /// Multiplies the terms pairwise with no reduction: 1/2 * 2/3 gives 2/6.
    /// </summary>
    public static FeetInchesFraction operator *(FeetInchesFraction left, FeetInchesFraction right)
    {
        FeetInchesFraction result = new FeetInchesFraction();
        result.numerator = (left.numerator * right.numerator);
        result.denominator = (left.denominator * right.denominator);
        return result;
    }

    /// <summary>
    /// Scales only the numerator: 3 * 1/4 gives 3/4, keeping right's denominator.
    /// </summary>
    public static FeetInchesFraction operator *(int left, FeetInchesFraction right)
    {
        FeetInchesFraction result = new FeetInchesFraction();
        result.numerator = (left * right.numerator);
        result.denominator = right.denominator;
        return result;
    }

    public static FeetInchesFraction operator *(FeetInchesFraction left, int right)
    {
        return right * left;
    }

    /// <summary>
    /// Multiplies by the reciprocal of right, so 1/2 / 3/4 gives 4/6. Dividing by a zero-valued
    /// fraction gives a zero denominator, which HasZeroDenominator reports.
    /// </summary>
    public static FeetInchesFraction operator /(FeetInchesFraction left, FeetInchesFraction right)
    {
        FeetInchesFraction result = new FeetInchesFraction();
        result.numerator = (left.numerator * right.denominator);
        result.denominator = (left.denominator * right.numerator);
        return result;
    }

    /// <summary>
    /// Treats the apostrophe, the backtick and four typographic single-quote forms as a foot mark.
    /// </summary>
    public static bool IsSingleQuoteChar(char value)
    {
        switch (value)
        {
            case '\'':
            case '\u2018':
            case '`':
            case '\u201B':
            case '\u201A':
            case '\u2019':
                return (true);
            default:
                break;
        }

        return (false);
    }

    /// <summary>
    /// Treats the ASCII double quote and four typographic double-quote forms as an inch mark.
    /// </summary>
    public static bool IsDoubleQuoteChar(char value)
    {
        switch (value)
        {
            case '"':
            case '\u201C':
            case '\u201D':
            case '\u201E':
            case '\u201F':
                return (true);
            default:
                break;
        }

        return (false);
    }

    /// <summary>
    /// Returns the index of the first foot mark, or -1 if there is none; Parse splits the feet off
    /// at this index.
    /// </summary>
    public static int IndexOfSingleQuote(string text)
    {
        int length = text.Length;

        for (int i = 0; i < length; i++)
        {
            if (IsSingleQuoteChar(text[i]))
            {
                return i;
            }
        }

        return -1;
    }

    public static int IndexOfDoubleQuote(string text)
    {
        int length = text.Length;

        for (int i = 0; i < length; i++)
        {
            if (IsDoubleQuoteChar(text[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Chooses one of six format texts by which of feet, whole inches and remainder are nonzero,
    /// and passes any remainder over the absolute denominator. 127/2 gives feet 5, inches 3,
    /// remainder 1 and denominator 2, which is the first case. When feet and inches are both 0 the
    /// result is empty, whatever the remainder.
    /// </summary>
    public override string ToString()
    {
        int feet = GetFeet();
        int inches = GetInches();
        int remainder = GetRemainder();
        int absDenominator = GetAbsDenominator();

        if (feet != 0)
        {
            if (inches != 0)
            {
                if (remainder != 0)
                {
                    return string.Format(StringTable.Get(-142442396), (feet), (inches), (remainder), (absDenominator));
                }

                return string.Format(StringTable.Get(-142442404), (feet), (inches));
            }

            if (remainder != 0)
            {
                return string.Format(StringTable.Get(-142442420), (feet), (remainder), (absDenominator));
            }

            return string.Format(StringTable.Get(-142442440), (feet));
        }

        if (inches != 0)
        {
            if (remainder != 0)
            {
                return string.Format(StringTable.Get(-142442451), (inches), (remainder), (absDenominator));
            }

            return string.Format(StringTable.Get(-142442470), (inches));
        }

        return string.Empty;
    }

    /// <summary>
    /// An object of another type makes the cast throw, which is caught and returned as false. Null
    /// casts to null and compares unequal.
    /// </summary>
    public override bool Equals(object other)
    {
        try
        {
            return (this == (FeetInchesFraction)other);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Orders by value through the cross-multiplying operators, so 1/2 and 2/4 compare as 0. Any
    /// other type, null included, throws ArgumentException.
    /// </summary>
    public int CompareTo(object other)
    {
        if (!(other is FeetInchesFraction))
        {
            throw new System.ArgumentException(StringTable.Get(-142442481));
        }

        FeetInchesFraction fraction = (FeetInchesFraction)other;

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

    /// <summary>
    /// Divides both terms by what Distance.GreatestCommonDivisor returns for them. Equal nonzero
    /// terms become 1/1 directly, and 0/0 is left alone.
    /// </summary>
    public void Reduce()
    {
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
    /// XORs the two term hashes, so instances equal under == hash alike; so do swapped terms such
    /// as 1/2 and 2/1.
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
        return string.Format(StringTable.Get(-142442264), (numerator), (denominator));
    }

    public void ParseSlashText(string text)
    {
        int slashIndex = text.IndexOf('/');
        numerator = int.Parse(text.Substring(0, slashIndex));
        denominator = int.Parse(text.Substring(slashIndex + 1, (text.Length - slashIndex) - 2));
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
    /// Integer division truncates toward zero: 127/2 gives 63 inches and then 5 feet, and -127/2
    /// gives -5.
    /// </summary>
    public int GetFeet()
    {
        if (denominator != 0)
        {
            return numerator / denominator / 12;
        }

        return 0;
    }

    /// <summary>
    /// Returns the whole inches left after the feet: 127/2 gives 63 - 60 = 3. For negative values
    /// both parts carry the sign, so -127/2 gives -3.
    /// </summary>
    public int GetInches()
    {
        if (denominator != 0)
        {
            return numerator / denominator - GetFeet() * 12;
        }

        return 0;
    }

    /// <summary>
    /// When the total of whole inches, feet included, is nonzero, the remainder is returned without
    /// a sign: 127/2 gives 1. Below one inch the sign stays on the remainder, so -1/2 gives -1.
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
    /// Replaces both terms with DecimalToFraction's result under the current decimalDigits and
    /// maxDenominator; with 2 digits, 3.25 gives 13/4.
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
    /// Also sets maxDenominator to 10^value - 1, capped at 500: 2 gives 99, 3 gives 999 capped to
    /// 500, and 0 gives 0. SetMaxDenominator on its own leaves decimalDigits unchanged.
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
