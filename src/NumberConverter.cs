/*
 * Converts a boxed Int64 or Double to another numeric type, returning null where the conversion
 * would overflow. A static constructor builds a table of converters keyed by source and target
 * TypeCode, then groups them by source type. Convert looks up the group for the input's type and
 * runs the first converter whose target matches. Integer targets are range-checked before
 * System.Convert runs, so out-of-range input yields null rather than an exception.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class NumberConverter
{
    /// <summary>
    /// Pairs a source and target TypeCode with the function that converts; the function takes the
    /// boxed input and returns a boxed result or null.
    /// </summary>
    class Converter
    {
        public TypeCode fromTypeCode;
        public TypeCode toTypeCode;
        private ConverterFunc converterFunc;
        
        public Converter(TypeCode fromTypeCode, TypeCode toTypeCode, ConverterFunc func)
        {
            this.fromTypeCode = fromTypeCode;
            this.toTypeCode = toTypeCode;
            converterFunc = func;
        }
        
        public object Convert(object input)
        {
            return converterFunc(input);
        }
    }
    
    delegate object ConverterFunc(object input);
    
    /// <summary>
    /// The flat list is read only while the grouped dictionary below is built.
    /// </summary>
    private static List<Converter> converters;
    private static Dictionary<TypeCode, List<Converter>> optimizedConverters;
    
    static NumberConverter()
    {
        // Only Int64 and Double appear as sources, so inputs of any other type, such as Int32 or
        // Single, find no group and convert to null. Same-type entries hand back the input object
        // itself.
        converters = new List<Converter>() {
            /* Unmodified */
            new Converter(TypeCode.Int64, TypeCode.Int64,
                delegate(object input) { return input; }),
            new Converter(TypeCode.Double, TypeCode.Double,
                delegate(object input) { return input; }),
            
            /* Int64 -> xxx */
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.Int32, Int32.MinValue, Int32.MaxValue,
                input => System.Convert.ToInt32((System.Int64)input)),
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.UInt32, UInt32.MinValue, UInt32.MaxValue,
                input => System.Convert.ToUInt32((System.Int64)input)),
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.Int16, Int16.MinValue, Int16.MaxValue,
                input => System.Convert.ToInt16((System.Int64)input)),
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.UInt16, UInt16.MinValue, UInt16.MaxValue,
                input => System.Convert.ToUInt16((System.Int64)input)),
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.SByte, SByte.MinValue, SByte.MaxValue,
                input => System.Convert.ToSByte((System.Int64)input)),
            IntDownConverter<Int64>(TypeCode.Int64, TypeCode.Byte, Byte.MinValue, Byte.MaxValue,
                input => System.Convert.ToByte((System.Int64)input)),
            new Converter(TypeCode.Int64, TypeCode.UInt64,
                input => (System.Int64)input < 0 ? null : (object)System.Convert.ToUInt64((System.Int64)input)),
            new Converter(TypeCode.Int64, TypeCode.Single,
                input => System.Convert.ToSingle((System.Int64)input)),
            new Converter(TypeCode.Int64, TypeCode.Double,
                input => System.Convert.ToDouble((System.Int64)input)),
            
            /* Double -> xxx */
            IntDownConverter<double>(TypeCode.Double, TypeCode.Int64, Int64.MinValue, Int64.MaxValue,
                input => (double)input >= (double)Int64.MaxValue ? null : (object)System.Convert.ToInt64((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.UInt64, 0, UInt64.MaxValue,
                input => (double)input >= (double)UInt64.MaxValue ? null : (object)System.Convert.ToUInt64((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.Int32, Int32.MinValue, Int32.MaxValue,
                input => System.Convert.ToInt32((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.UInt32, UInt32.MinValue, UInt32.MaxValue,
                input => System.Convert.ToUInt32((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.Int16, Int16.MinValue, Int16.MaxValue,
                input => System.Convert.ToInt16((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.UInt16, UInt16.MinValue, UInt16.MaxValue,
                input => System.Convert.ToUInt16((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.SByte, SByte.MinValue, SByte.MaxValue,
                input => System.Convert.ToSByte((double)input)),
            IntDownConverter<double>(TypeCode.Double, TypeCode.Byte, Byte.MinValue, Byte.MaxValue,
                input => System.Convert.ToByte((double)input)),
            new Converter(TypeCode.Double, TypeCode.Single,
                input => System.Convert.ToSingle((double)input))
        };
        
        // Grouping by source type means Convert scans only the ten converters listed for the
        // input's type.
        optimizedConverters = new Dictionary<TypeCode, List<Converter>>();
        foreach (Converter converter in converters)
        {
            List<Converter> typeCodeConverters;
            if (!optimizedConverters.TryGetValue(converter.fromTypeCode, out typeCodeConverters))
            {
                typeCodeConverters = new List<Converter>();
                optimizedConverters[converter.fromTypeCode] = typeCodeConverters;
            }
            typeCodeConverters.Add(converter);
        }
    }
    
    /// <summary>
    /// Down converts any possibly overflow number into a smaller integer
    /// </summary>
    private static Converter IntDownConverter<T>(TypeCode fromTypeCode, TypeCode toTypeCode,
            T min, T max, ConverterFunc func) where T: IComparable
    {
        // Wraps func in a check that the input lies in the inclusive range [min, max]; outside it,
        // null is returned without calling func. For example 300L to Byte is compared against
        // 0..255 and gives null, while 255L gives (byte)255. A Double NaN compares below every
        // value, so it also gives null.
        return new Converter(fromTypeCode, toTypeCode,
            delegate(object input) {
                // Unboxing needs the exact boxed type, which holds because an entry is only
                // reached through the group for the input's own TypeCode.
                T typedInput = (T)input;
                if (typedInput.CompareTo(min) < 0 || typedInput.CompareTo(max) > 0)
                {
                    return null;
                }
                return func(input);
            });
    }
    
    /// <summary>
    /// Convert an input number to another number
    /// </summary>
    public static object Convert(object input, System.Type toType)
    {
        if (input == null)
        {
            return null;
        }
        
        TypeCode fromTypeCode = Type.GetTypeCode(input.GetType());
        
        List<Converter> typeCodeConverters;
        if (!optimizedConverters.TryGetValue(fromTypeCode, out typeCodeConverters))
        {
            // not found
            return null;
        }
        
        // The target is matched by TypeCode alone, so an enum target whose underlying type is
        // Int32 matches the Int32 converter.
        TypeCode toTypeCode = Type.GetTypeCode(toType);
        
        // Optimized converters by input type
        for (int i = 0; i < typeCodeConverters.Count; ++i)
        {
            Converter converter = typeCodeConverters[i];
            if (converter.toTypeCode == toTypeCode)
            {
                // Double-to-integer entries use System.Convert, which rounds to the nearest
                // integer with ties to even: 2.5 gives 2 and 3.5 gives 4.
                return converter.Convert(input);
            }
        }
        // Reached when the source group has no entry for the target, for example Double to
        // Decimal.
        return null; // not found
    }
    
    /// <summary>
    /// Returns if the type is a number (e.g. Int32, Double)
    /// </summary>
    public static bool IsNumeric(System.Type type)
    {
        // Decimal, Char and Boolean are not in the list and report false.
        TypeCode typeCode = Type.GetTypeCode(type);
        switch (typeCode)
        {
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
                return true;
        }
        return false;
    }
}
