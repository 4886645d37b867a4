/*
 * Turns separator-delimited attribute strings into WPF Thickness and FigureLength values. Both
 * methods split on the same Separators set, read numbers with the invariant culture, and return a
 * zero value when the input is null or empty or the number cannot be read.
 */
using System;
using System.Globalization;
using System.Windows;

using dalnetix.Core.Extension;

namespace dalnetix.UI.Util
{
    public static class XmlWpfConversionUtils
    {
        /// <summary>
        /// Any of these characters separates parts, and they may be mixed, so "1;2|3" splits into
        /// three parts.
        /// </summary>
        public static readonly char[] Separators = new[] { ',', ':', ';', '|' };

        public static Thickness CreateThickness(string definition)
        {
            if (!string.IsNullOrEmpty(definition))
            {
                // "4" gives 4 on all sides; "4,2" gives left/right 4 and top/bottom 2; a missing
                // fourth part (bottom) is 0.
                string[] numbers = definition.Split(Separators);

                if (numbers.Length > 0)
                {
                    // The array has at least four slots, so values[3] exists even for shorter
                    // input; for example "1,2,3" gives left 1, top 2, right 3 and bottom 0.
                    double[] values = new double[Math.Max(numbers.Length, 4)];

                    for (int i = 0; i < numbers.Length; i++)
                    {
                        // Unparsable parts become 0 and negatives become positive, so "-3" gives
                        // 3; parsing uses the invariant culture, as for figure lengths.
                        double.TryParse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
                        values[i] = Math.Abs(values[i]);
                    }

                    switch (numbers.Length)
                    {
                        case 1:
                            return new Thickness(values[0]);

                        case 2:
                            return new Thickness(values[0], values[1], values[0], values[1]);

                        // Three or more parts map to left, top, right and bottom, and parts past
                        // the fourth are ignored, so "1,2,3,4,5" gives 1, 2, 3, 4.
                        default:
                            return new Thickness(values[0], values[1], values[2], values[3]);
                    }
                }
            }

            return new Thickness(0);
        }

        public static FigureLength CreateFigureLength(string definition)
        {
            if (!string.IsNullOrEmpty(definition))
            {
                string[] values = definition.Split(Separators);

                double value;
                
                // Exactly two parts are needed, the number first and the unit name second, as in
                // "2|Column". A single part such as "100", three parts, or an unreadable number
                // all fall through to the zero length below. A decimal comma splits the number, so
                // "1,5|Pixel" has three parts.
                if (values.Length == 2 && double.TryParse(
                    values[0],
                    NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    var type = FigureUnitType.Auto;

                    type = type.Parse<FigureUnitType>(values[1]);

                    return new FigureLength(value, type);
                }
            }

            return new FigureLength(0);
        }
    }
}
