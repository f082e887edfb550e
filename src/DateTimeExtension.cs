/*
 * Formats a date as MM/dd when its year is the current local year, and as yyyy/MM/dd otherwise.
 */
using System;
using UnityEngine;
using Zephyr.Utility;

public static class DateTimeExtension
{
	public static string ToPrettyDateString (this DateTime dt)
	{
		if (dt.Year == DateTime.Now.Year) {
			return dt.ToString ("MM/dd");
		} else {
			return dt.ToString ("yyyy/MM/dd");
		}
	}
}
