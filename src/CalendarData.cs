/*
 * Builds a six-week, 42-day calendar grid for a month: the days before the 1st back to the
 * preceding Sunday, then days from the 1st until 42 are filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CalendarData
{
	public List<DateTime> Days(DateTime datetime)
	{
		List<DateTime> days = new List<DateTime>();
		DateTime tempDatetime = new DateTime(datetime.Year, datetime.Month, 1);
		DayOfWeek dayOfWeek = tempDatetime.DayOfWeek;
		int fimeDay = (int)dayOfWeek;
		if (fimeDay.Equals(0))
		{
			// A month starting on Sunday gets a full prior week, so the first row never starts on
			// the 1st itself.
			fimeDay = 7;
		}

		for (int i = fimeDay; i > 0; i--)
		{
			days.Add(tempDatetime.AddDays(-i));
		}

		for (int i = 0; i < 42 - fimeDay; i++)
		{
			days.Add(tempDatetime.AddDays(i));
		}

		return days;
	}
}
