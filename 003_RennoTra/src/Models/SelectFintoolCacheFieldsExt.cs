/*
 * Classifies cached instrument records by matching their Russian text fields: instrument type,
 * status, security kind, coupon type and issuer. The type predicates feed two type-name mappers,
 * which test bond, share, depositary receipt and fund in that order, so the first match wins.
 * Correctability combines the bond test, the face currency and a listing level of 1 to 3. When the
 * record's own level fails, it falls back to a caller-supplied lookup by date. Coupon types are
 * resolved through a dictionary that is built once from enum descriptions.
 */
using Efir.DataHub.Models.Models.Moex;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models;

public static class SelectFintoolCacheFieldsExt
{
	public enum CorrectableResult
	{
		Correctable,
		InvalidArgument,
		NotBond,
		IncorrectListingLevel,

		Unknown,
	}

	/// <summary>
	/// Each Description holds the exact text that GetFintoolStatus matches. NullStatus is the
	/// fallback for any other value.
	/// </summary>
	public enum FintoolStatus
	{
		[System.ComponentModel.Description("В обращении")]
		Circulation,
		[System.ComponentModel.Description("Размещен")]
		Posted,
		[System.ComponentModel.Description("Размещается")]
		Posting,
		[System.ComponentModel.Description("Приостановлен")]
		Suspended,
		[System.ComponentModel.Description("Дефолт")]
		Default,
		[System.ComponentModel.Description("Готовится")]
		Preparing,
		[System.ComponentModel.Description("Прекращение")]
		Terminated,
		[System.ComponentModel.Description("Не определено")]
		NotDefined,
		[System.ComponentModel.Description("Погашен")]
		Redeemed,
		[System.ComponentModel.Description("Аннулирован")]
		Canceled,
		[System.ComponentModel.Description("Без статуса (для сортировки)")]
		NullStatus
	}

	/// <summary>
	/// Built once at type load, this keeps only enum items with a non-null Descr and keys them by
	/// that Descr, so GetCouponType can look up the raw coupontype text.
	/// </summary>
	private static readonly Dictionary<string, EnumItem<CouponType>> _couponTypes = EnumExtensions.GetEnumItems<CouponType>().NoNulls((EnumItem<CouponType> v) => v.Descr).ToDictionaryInvariant((EnumItem<CouponType> v) => v.Descr);

	public static bool IsBond(this SelectFintoolCacheFieldsEx fintool)
	{
		// This is a case-insensitive substring test, so any type containing the word matches. A
		// null record or null fintooltype makes the lifted comparison false.
		return fintool?.fintooltype?.IndexOf("облигация", StringComparison.InvariantCultureIgnoreCase) > -1;
	}

	public static bool IsShare(this SelectFintoolCacheFieldsEx fintool)
	{
		if (fintool == null)
		{
			return false;
		}
		return fintool.fintooltype.IsShare();
	}

	private static bool IsShare(this string fintooltype)
	{
		return fintooltype.EqualsInvariant("Акция") || fintooltype.EqualsInvariant("Выпуск акции");
	}

	public static bool IsDepositaryReceipt(this SelectFintoolCacheFieldsEx fintool)
	{
		if (fintool == null)
		{
			return false;
		}
		return fintool.fintooltype.EqualsInvariant("Депозитарная расписка");
	}

	public static bool IsFund(this SelectFintoolCacheFieldsEx fintool)
	{
		// True only when the type equals one of the two values. A null record gives false.
		if ((fintool == null || !fintool.fintooltype.EqualsInvariant("Фонд")) && (fintool == null || !fintool.fintooltype.EqualsInvariant("Ипотечный сертификат")))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requires a non-null bond whose face currency is exactly "RUB". If the record's own
	/// listing_level is not 1 to 3, the delegate is asked for the level on actualDate. A null
	/// delegate gives a null level, which is rejected.
	/// </summary>
	public static bool IsCorrectable(this SelectFintoolCacheFieldsEx fintool, DateTime actualDate, Func<SelectFintoolCacheFieldsEx, DateTime, int?> listingFromDateOptions)
	{
		if (fintool != null && fintool.fintooltype?.IndexOf("облигация", StringComparison.InvariantCultureIgnoreCase) > -1 && IsRub(fintool))
		{
			if (!IsAcceptableListingLevel(fintool.listing_level))
			{
				int? level = listingFromDateOptions?.Invoke(fintool, actualDate) ?? null;
				return IsAcceptableListingLevel(level);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The checks run in this order: null record, then not a bond, then currency, then listing
	/// level. A RUB bond returns Correctable at once. Any other bond must pass the level check,
	/// using its own listing_level first and the awaited delegate second.
	/// </summary>
	public static async Task<CorrectableResult> IsCorrectableAsync(this SelectFintoolCacheFieldsEx fintool, DateTime actualDate, Func<SelectFintoolCacheFieldsEx, DateTime, Task<int?>> listingFromDateOptionsAsync)
	{
		if (fintool == null)
		{
			return CorrectableResult.InvalidArgument;
		}
		if (!fintool.IsBond())
		{
			return CorrectableResult.NotBond;
		}
		if (fintool.IsRub())
		{
			return CorrectableResult.Correctable;
		}
		bool flag = !fintool.listing_level.IsAcceptableListingLevel();
		if (flag)
		{
			flag = !(await listingFromDateOptionsAsync?.Invoke(fintool, actualDate)).IsAcceptableListingLevel();
		}
		if (flag)
		{
			return CorrectableResult.IncorrectListingLevel;
		}
		return CorrectableResult.Correctable;
	}

	/// <summary>
	/// Levels 1, 2 and 3 pass. Null or any other value fails.
	/// </summary>
	private static bool IsAcceptableListingLevel(this int? level)
	{
		if (level != 1 && level != 2)
		{
			return level == 3;
		}
		return true;
	}

	private static bool IsRub(this SelectFintoolCacheFieldsEx fintool)
	{
		return fintool?.faceftname == "RUB";
	}

	/// <summary>
	/// Returns an empty string when none of the four predicates matches.
	/// </summary>
	public static string GetBridaZoFintoolType(this SelectFintoolCacheFieldsEx fintool)
	{
		if (fintool.IsBond())
		{
			return "bonds";
		}
		if (fintool.IsShare())
		{
			return "shares";
		}
		if (fintool.IsDepositaryReceipt())
		{
			return "depo";
		}
		if (fintool.IsFund())
		{
			return "funds";
		}
		return "";
	}

	public static FintoolStatus GetStatus(this SelectFintoolCacheFieldsEx fintool)
	{
		return GetFintoolStatus(fintool.status);
	}

	public static FintoolStatus GetFintoolStatus(string status)
	{
		// The match is exact and case-sensitive, so null, an unknown value or a different casing
		// all map to NullStatus.
		return status switch
		{
			"В обращении" => FintoolStatus.Circulation, 
			"Размещен" => FintoolStatus.Posted, 
			"Размещается" => FintoolStatus.Posting, 
			"Приостановлен" => FintoolStatus.Suspended, 
			"Дефолт" => FintoolStatus.Default, 
			"Готовится" => FintoolStatus.Preparing, 
			"Прекращение" => FintoolStatus.Terminated, 
			"Не определено" => FintoolStatus.NotDefined, 
			"Погашен" => FintoolStatus.Redeemed, 
			"Аннулирован" => FintoolStatus.Canceled, 
			_ => FintoolStatus.NullStatus, 
		};
	}

	public static bool HasAmortisations(this SelectFintoolCacheFieldsEx fintool)
	{
		// Only the value 1 counts. Null or any other value gives false.
		return fintool.amortisedmty == 1;
	}

	public static bool IsMainIssue(this SelectFintoolCacheFieldsEx fintool)
	{
		if (fintool == null)
		{
			return false;
		}
		return fintool.securitykind.EqualsInvariant("Осн-ой");
	}

	public static int GetShareOrder(this SelectFintoolCacheFieldsEx fintool)
	{
		return GetShareOrder(fintool.fintooltype, fintool.securitykind, fintool.status);
	}

	/// <summary>
	/// Returns 0 for every non-share, so 0 alone does not tell a top-ranked share apart from a
	/// non-share. Each flag below adds 1. For example, "Выпуск акции" with "Допол-ый" and a status
	/// other than "В обращении" scores 3, while "Акция" in circulation with another kind scores 0.
	/// </summary>
	public static int GetShareOrder(string fintooltype, string securitykind, string status)
	{
		if (!fintooltype.IsShare())
		{
			return 0;
		}
		// These use exact == comparisons, unlike the EqualsInvariant calls in IsShare.
		int num = ((fintooltype == "Выпуск акции") ? 1 : 0);
		int num2 = ((securitykind == "Допол-ый") ? 1 : 0);
		int num3 = ((!(status == "В обращении")) ? 1 : 0);
		return num + num2 + num3;
	}

	public static CouponType GetCouponType(this SelectFintoolCacheFieldsEx fintool)
	{
		// A null record, a null coupontype or text missing from the dictionary all give
		// CouponType.Unknoun.
		if (fintool?.coupontype != null)
		{
			if (!_couponTypes.TryGetValue(fintool.coupontype, out var value))
			{
				return CouponType.Unknoun;
			}
			return value.Val;
		}
		return CouponType.Unknoun;
	}

	public static bool IsCBIssuer(this SelectFintoolCacheFieldsEx fintool)
	{
		// The issuer matches either by exact name or by INN.
		if (!fintool.issuername.EqualsInvariant("ЦБ РФ - Банк России"))
		{
			return fintool.issuerinn == "7702235133";
		}
		return true;
	}

	public static bool IsKobrBond(this SelectFintoolCacheFieldsEx fintool)
	{
		// All three must hold: a bond, a Floating coupon and the issuer test above.
		if (fintool.IsBond() && fintool.GetCouponType() == CouponType.Floating)
		{
			return fintool.IsCBIssuer();
		}
		return false;
	}

	public static string GetInstrumentType(this SelectFintoolCacheFieldsEx fintool)
	{
		if (fintool.IsBond())
		{
			return "Облигация";
		}
		if (fintool.IsShare())
		{
			return "Акция";
		}
		if (fintool.IsDepositaryReceipt())
		{
			return "Депозитарная расписка";
		}
		if (fintool.IsFund())
		{
			return "Фонд";
		}
		// When no type matches, a record with no update_time gives null, and any other record
		// gives the generic unknown-type text.
		if (!fintool.update_time.HasValue)
		{
			return null;
		}
		return "Неизвестный тип инструмента";
	}
}
