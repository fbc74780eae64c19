/*
 * Carries the arguments of a company reference call. IsString is a view over the inherited
 * Orientation rather than state of its own.
 */
using System.Collections.Generic;
using Common;
using Common.TableExtensions;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class RefCompanyRequest : ExcelInvokeParams
    {
        public string CompanyId { get; set; }

        public string IdType { get; set; }

        public string[] Fields { get; set; }

        public bool IsGroup { get; set; }

        public Language Lang { get; set; }

        public CaptionShowMode ShowTitle { get; set; }

        public CaptionShowMode ShowGroup { get; set; }

        public bool ShowNotes { get; set; }

        /// <summary>
        /// True means horizontal output. Setting it rewrites Orientation, and setting Orientation
        /// elsewhere changes what this returns.
        /// </summary>
        public bool IsString
        {
            get
            {
                return Orientation == global::Common.TableExtensions.Orientation.Horizontal;
            }
            set
            {
                Orientation = value ? global::Common.TableExtensions.Orientation.Horizontal : global::Common.TableExtensions.Orientation.Vertical;
            }
        }

        public bool AutoClean { get; set; }

        public IEnumerable<RefCompanyResolvedField> ResolvedFields { get; set; }

        public bool ShowAny => ShowGroup != CaptionShowMode.None || ShowTitle != CaptionShowMode.None;

        /// <summary>
        /// Gives 2 only when both group and title captions are shown, and 1 otherwise, even when
        /// neither is shown and ShowAny is false.
        /// </summary>
        public int Shift =>
            ShowGroup == CaptionShowMode.None || ShowTitle == CaptionShowMode.None
                ? 1
                : 2;
    }

    /// <summary>
    /// Pairs one column with the group it belongs to, so results can be ordered by group Order.
    /// </summary>
    public class RefCompanyResolvedField
    {
        public RefCompanyResolvedField(CompanyColumnGroup companyColumnGroup, CompanyColumn companyColumn)
        {
            CompanyColumnGroup = companyColumnGroup;
            CompanyColumn = companyColumn;
        }

        public CompanyColumnGroup CompanyColumnGroup { get; set; }

        public CompanyColumn CompanyColumn { get; set; }
    }
}
