/*
 * Defines three worksheet helpers that handle Excel empty cells, missing arguments and errors
 * instead of letting them spread. Each is a static method on its own class, whose constructor only
 * passes requirements to the base class.
 */
using System;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    class SafeDivideFunction : BaseFunction
    {
        public SafeDivideFunction(FunctionRequirements requirements)
            : base(requirements)
        {
        }

        [ExcelFunction(Description = "Безопасное деление", Category = "EFIR Helpers", IsVolatile = false)]
        public static object SafeDivide([ExcelArgument(Name = "Делимое")] object numerator, 
            [ExcelArgument(Name = "Делитель")] object denominator,
            [ExcelArgument(Name = "Результат при делении на 0")] object alternateResult)
        {
            // Arithmetic happens only when both arguments arrive as boxed doubles.
            if (numerator is double && denominator is double)
            {
                double n = (double)numerator;
                double d = (double)denominator;
                // double.Epsilon is the smallest positive double, so this is true only for a
                // divisor of exactly zero. A tiny divisor such as 1e-320 still divides.
                if (Math.Abs(d) < double.Epsilon)
                {
                    // A null or omitted alternate gives #DIV/0!; any supplied value, including an
                    // error, is returned as is.
                    if (alternateResult == null || alternateResult is ExcelMissing)
                    {
                        return ExcelDna.Integration.ExcelError.ExcelErrorDiv0;
                    }
                    else
                    {
                        return alternateResult;
                    }
                }
                else
                {
                    return n / d;    
                }
            }
            else if (numerator is ExcelEmpty || denominator is ExcelEmpty)
            {
                // An empty cell in either argument gives an empty string. Any other non-numeric
                // combination falls through to null.
                return string.Empty;
            }

            return null;
        }

    }

    class SafeMultiplyFunction : BaseFunction
    {
        public SafeMultiplyFunction(FunctionRequirements requirements)
            : base(requirements)
        {
        }

        [ExcelFunction(Description = "Безопасное умножение с учетом пустых множителей", Category = "EFIR Helpers", IsVolatile = false)]
        public static object SafeMultiply([ExcelArgument(Name = "Множитель 1")] object multiplier1,
            [ExcelArgument(Name = "Множитель 2")] object multiplier2)
        {
            // The product is computed only for two doubles; the operand order does not change the
            // result.
            if (multiplier1 is double && multiplier2 is double)
            {
                double n = (double)multiplier2;
                double d = (double)multiplier1;

                return d * n;
            }
            else if (multiplier1 is ExcelEmpty ||
                    (multiplier1 is string && string.IsNullOrEmpty(multiplier1 as string)) ||
                    multiplier2 is ExcelEmpty ||
                    (multiplier2 is string && string.IsNullOrEmpty(multiplier2 as string))
                    )
            {
                return string.Empty;
            }

            return null;
        }

    }

    class SafeValueFunction : BaseFunction
    {
        public SafeValueFunction(FunctionRequirements requirements)
            : base(requirements)
        {
        }

        [ExcelFunction(Description = "Безопасное значение", Category = "EFIR Helpers", IsVolatile = false)]
        public static object SafeValue([ExcelArgument(Name = "Value", Description = "Значение, проверяемое на ошибку")] object value,
            [ExcelArgument(Name = "Alternate Result", Description = "Результат в случае ошибки")] object alternateResult)
        {
            // Only an Excel error is replaced, and only when an alternate is given. For example,
            // #N/A with alternate 0 gives 0, while #N/A with no alternate passes through
            // unchanged.
            if (value is ExcelError && !(alternateResult is ExcelMissing))
            {
                return alternateResult;
            }

            return value;
        }
    }

}
