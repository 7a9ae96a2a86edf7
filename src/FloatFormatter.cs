/*
 * Turns floats into display strings. FormatFloat cuts the default string to length characters, and
 * FormatTime gives "m:ss.mmm", or "s.mmm" below one minute.
 */
using System;

public static class FloatFormatter {
	
	public static string FormatFloat(float floatValue, int length) {
		String val = floatValue.ToString();
		return val.Substring(0, Math.Min(length, val.Length));
	}
	
	public static string FormatTime(float newTime) { // mm:ss.MMM
		String value;
		// For example, 75.25 gives milli 250, second 15 and minute 1, so "1:15.250".
		long milli = ((long) (newTime * 1000)) % 1000;
		long second = ((long) newTime) % 60;
		long minute = ((long) newTime) / 60;

		if(minute > 0) {
			value = String.Format("{0}:{1:00}.{2:000}", minute, second, milli);
		} else {
			value = String.Format("{0}.{1:000}", second, milli);
		}

		return value;
	}

}
