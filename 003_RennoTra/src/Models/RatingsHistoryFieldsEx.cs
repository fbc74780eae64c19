/*
 * Turns a rating-history press-release link into a spreadsheet hyperlink formula.
 */
using System;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class RatingsHistoryFieldsEx : RatingsHistoryFields
	{
		public bool EnglishHeaders { get; set; } = false;
		public new string press_release 
		{
			get
			{
				// When a link is present, a value u becomes =HYPERLINK("u","Link") if
				// EnglishHeaders is set, and otherwise gets the Russian label. An absent link
				// returns an empty string.
				if (!base.press_release.IsNone())
					return $"=HYPERLINK(\"{base.press_release}\",\"{(EnglishHeaders ? "Link" : "Ссылка")}\")";
				else
					return "";
			}
			// The setter stores the raw value in the base property, so the formula is built on
			// every read.
			set => base.press_release = value;
		}
	}
}
