/*
 * Json.NET converter that only reads DateTime and DateTime? values. A token the reader has already
 * parsed as a date passes through unchanged. Text is tried against DateTimeFormats in list order,
 * then with invariant-culture DateTime.Parse, which throws when no format fits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Common
{
	/// <summary>
	/// Читает даты JSON, записанные в любом из форматов <see cref="DateTimeFormats"/>
	/// </summary>
	public class MultiFormatDateConverter : JsonConverter
	{
		/// <summary>
		/// Допустимые форматы дат, по порядку проверки
		/// </summary>
		public List<string> DateTimeFormats { get; set; } = new List<string>();

		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType)
			=> objectType == typeof(DateTime) || objectType == typeof(DateTime?);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.Value is DateTime date)
				return date;

			var text = reader.Value?.ToString();
			// Blank or missing text gives default(DateTime) for a non-nullable target and null for
			// a nullable one.
			if (string.IsNullOrWhiteSpace(text))
				return objectType == typeof(DateTime) ? default(DateTime) : (DateTime?)null;

			return DateTime.TryParseExact(text, DateTimeFormats.ToArray(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				? date
				: DateTime.Parse(text, CultureInfo.InvariantCulture);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			=> throw new NotSupportedException();
	}
}
