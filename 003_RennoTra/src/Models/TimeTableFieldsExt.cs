/*
 * Maps a timetable item's type text to FintoolType, accepting only the exact, case-sensitive
 * values "Bond" and "Share" and throwing on anything else, including null.
 */
using Efir.DataHub.Models.Models.Bond;
using System;

namespace RennoTra.Models
{
	public static class TimeTableFieldsExt
	{
		public static FintoolType GetFintoolType(this TimeTableFieldsFields item)
		{
			switch (item.type)
			{
				case "Bond":
					return FintoolType.Bond;
				case "Share":
					return FintoolType.Share;
			}
			throw new Exception("Неизвестный тип инструмента: \"" + item.type + "\"");
		}
	}
}
