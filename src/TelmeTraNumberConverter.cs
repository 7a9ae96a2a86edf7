/*
 * Converts boxed numbers, as parsed from JSON as long or double, into a requested numeric type,
 * and returns null instead of throwing when no conversion exists or the value would not fit. A
 * static table holds converters, each tied to one source and one target TypeCode. The static
 * constructor groups that table by source into a dictionary once. Convert then finds the group for
 * the input's runtime type and runs the first converter whose target matches. IsNumeric lets
 * callers decide whether a conversion is worth trying at all.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Utility class to convert numbers between different types.
/// </summary>
public static class TelmeTraNumberConverter {
	/// <summary>
	/// Pairs one source and target TypeCode with the function that does the work; the function
	/// receives the boxed input and may return null to signal that the value cannot be converted.
	/// </summary>
	private class Converter {
		public TypeCode fromTypeCode;
		public TypeCode toTypeCode;
		private ConverterFunc converterFunc;

		public Converter(TypeCode fromTypeCode, TypeCode toTypeCode, ConverterFunc func) {
			this.fromTypeCode = fromTypeCode;
			this.toTypeCode = toTypeCode;
			converterFunc = func;
		}

		public object Convert(object input) {
			return converterFunc(input);
		}
	}

	private delegate object ConverterFunc(object input);

	/// <summary>
	/// Only Int64 and Double appear as sources, so any other input, such as a boxed int or float,
	/// finds no group and Convert returns null. Within one source the order matters, because
	/// Convert takes the first converter with a matching target.
	/// </summary>
	private static List<Converter> converters =	new List<Converter>() {
		// identity conversions
		new Converter(TypeCode.Int64, TypeCode.Int64, (input) => {
			return input;
		}),
		new Converter(TypeCode.Double, TypeCode.Double, (input) => {
			return input;
		}),

		// long to ints
		IntDownConverter<long>(TypeCode.Int64, TypeCode.Int32, int.MinValue, int.MaxValue, (input) => {
			return System.Convert.ToInt32((long)input);
		}),
		IntDownConverter<long>(TypeCode.Int64, TypeCode.UInt32, 0, uint.MaxValue, (input) => {
			return System.Convert.ToUInt32((long)input);
		}),
		IntDownConverter<long>(TypeCode.Int64, TypeCode.Int16, short.MinValue, short.MaxValue, (input) => {
			return System.Convert.ToInt16((long)input);
		}),
		IntDownConverter<long>(TypeCode.Int64, TypeCode.UInt16, 0, ushort.MaxValue, (input) => {
			return System.Convert.ToUInt16((long)input);
		}),
		IntDownConverter<long>(TypeCode.Int64, TypeCode.SByte, sbyte.MinValue, sbyte.MaxValue, (input) => {
			return System.Convert.ToSByte((long)input);
		}),
		IntDownConverter<long>(TypeCode.Int64, TypeCode.Byte, byte.MinValue, byte.MaxValue, (input) => {
			return System.Convert.ToByte((long)input);
		}),
		new Converter(TypeCode.Int64, TypeCode.UInt64, (input) => {
			// Negative values give null rather than throwing; for example, -1 gives null while 5
			// gives 5UL.
			return (long)input < 0 ? null : (object)System.Convert.ToUInt64((long)input);
		}),

		// long to floats
		new Converter(TypeCode.Int64, TypeCode.Single, (input) => {
			return System.Convert.ToSingle((long)input);
		}),
		new Converter(TypeCode.Int64, TypeCode.Double, (input) => {
			return System.Convert.ToDouble((long)input);
		}),

		// double to integers
		IntDownConverter<double>(TypeCode.Double, TypeCode.Int64, long.MinValue, long.MaxValue, (input) => {
			// System.Convert rounds a double to the nearest integer with halves going to even, so
			// here and in the other double-to-integer converters 2.5 gives 2 and 3.7 gives 4
			// rather than truncating.
			return System.Convert.ToInt64((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.UInt64, 0, ulong.MaxValue, (input) => {
			return System.Convert.ToUInt64((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.Int32, int.MinValue, int.MaxValue, (input) => {
			return System.Convert.ToInt32((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.UInt32, 0, uint.MaxValue, (input) => {
			return System.Convert.ToUInt32((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.Int16, short.MinValue, short.MaxValue, (input) => {
			return System.Convert.ToInt16((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.UInt16, 0, ushort.MaxValue, (input) => {
			return System.Convert.ToUInt16((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.SByte, sbyte.MinValue, sbyte.MaxValue, (input) => {
			return System.Convert.ToSByte((double)input);
		}),
		IntDownConverter<double>(TypeCode.Double, TypeCode.Byte, byte.MinValue, byte.MaxValue, (input) => {
			return System.Convert.ToByte((double)input);
		}),

		// double to floats
		new Converter(TypeCode.Double, TypeCode.Single, (input) => {
			return System.Convert.ToSingle((double)input);
		}),

	};

	/// <summary>
	/// Filled once by the static constructor and only read afterwards; keyed by source TypeCode,
	/// each list keeps the table's order.
	/// </summary>
	private static Dictionary<TypeCode, List<Converter>> optimizedConverters = new Dictionary<TypeCode, List<Converter>>();

	static TelmeTraNumberConverter () {
		foreach (Converter c in converters) {
			List<Converter> cc;
			if (!optimizedConverters.TryGetValue(c.fromTypeCode, out cc)) {
				cc = new List<Converter>();
				optimizedConverters[c.fromTypeCode] = cc;
			}
			cc.Add(c);
		}
	}

	// Creates a converter for reducing the size of integral types
	private static Converter IntDownConverter<T>(
	    TypeCode fromTypeCode, TypeCode toTypeCode, T min, T max, ConverterFunc func)
	    where T : IComparable {
		// Returns null when the input lies outside [min, max], before func ever runs. For example,
		// a long 300 aimed at Byte exceeds 255 and gives null, while 200 passes through to ToByte.
		return new Converter(fromTypeCode, toTypeCode, (input) => {
			// The unboxing cast needs the input to be exactly T, which holds because a converter
			// is only reached through the group for the input's own TypeCode.
			T castInput = (T)input;
			if ( (castInput.CompareTo(min) < 0) || (castInput.CompareTo(max) > 0) ) {
				return null;
			}
			return func(input);
		});
	}

	public static object Convert(object input, Type toType) {
		if (input == null) {
			return null;
		}

		TypeCode fromTypeCode = Type.GetTypeCode(input.GetType());
		List<Converter> converters;
		if (!optimizedConverters.TryGetValue(fromTypeCode, out converters)) {
			return null;
		}

		TypeCode toTypeCode = Type.GetTypeCode(toType);
		for (int i = 0; i < converters.Count; i++) {
			Converter c = converters[i];
			if (c.toTypeCode == toTypeCode) {
				return c.Convert(input);
			}
		}
		return null;
	}

	/// <summary>
	/// Decimal, Char and Boolean count as non-numeric, so callers skip conversion for them.
	/// </summary>
	public static bool IsNumeric(Type type) {
		TypeCode tc = Type.GetTypeCode(type);
		switch (tc) {
			case TypeCode.Byte:
			case TypeCode.SByte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
			case TypeCode.UInt64:
			case TypeCode.Int16:
			case TypeCode.Int32:
			case TypeCode.Int64:
			case TypeCode.Double:
			case TypeCode.Single:
				return true;
			default:
				return false;
		}
	}

}
