using System;
using UnityEngine;

public static class EmailValidator
{
	public static bool Validate(string email) {
		if (email == null) { return false; }

		// Split by @
		string[] parts = email.Split('@');
		if (parts.Length != 2) { return false; }
		
		// Ensure non-null values
		for (int i = 0; i < parts.Length; i++) {
			if (string.IsNullOrEmpty(parts[i])) {
				return false;
			}
		}
		
		// Look for a period symbol ('.') in the domain part
		string secondPart = parts[1];
		if (secondPart.Length < 3) { return false; }
		bool endContainsPeriod = false;
		for (int i = secondPart.Length-1; i >= 1; i--) {
			if (secondPart[i] == '.') {
				endContainsPeriod = true;
				break;
			}
		}
		if (!endContainsPeriod) { return false; }
		
		// Passed all checks
		return true; 
	}
}
