/*
 * Turns the AreFieldsOnLeft and AreRolesOnLeft flags of an IssueOrgAndRolesRequest into Excel cell
 * alignments for field and role captions. Captions placed on the left are right-aligned and
 * centred vertically. Otherwise they are centred horizontally and aligned to the bottom.
 */
using RennoTra.Providers;
using NetOffice.ExcelApi.Enums;

namespace RennoTra.EfirFunctions
{
	internal static class IssueOrgAndRolesRequestExt
	{
		public static XlVAlign FieldsVAlign(this IssueOrgAndRolesRequest request)
		{
			if (!request.AreFieldsOnLeft)
				return XlVAlign.xlVAlignBottom;
			return XlVAlign.xlVAlignCenter;
		}

		public static XlHAlign FieldsHAlign(this IssueOrgAndRolesRequest request)
		{
			if (!request.AreFieldsOnLeft)
				return XlHAlign.xlHAlignCenter;
			return XlHAlign.xlHAlignRight;
		}

		public static XlVAlign RolesVAlign(this IssueOrgAndRolesRequest request)
		{
			if (!request.AreRolesOnLeft)
				return XlVAlign.xlVAlignBottom;
			return XlVAlign.xlVAlignCenter;
		}

		public static XlHAlign RolesHAlign(this IssueOrgAndRolesRequest request)
		{
			if (!request.AreRolesOnLeft)
				return XlHAlign.xlHAlignCenter;
			return XlHAlign.xlHAlignRight;
		}
	}
}
