/*
 * Settings for generic column output, adding a first cell and a new-sheet flag to the header and
 * field choices of GenericColumnSettings. ModelFieldsView has no storage of its own. It is a
 * two-way mapping onto HeaderType and WithTooltips.
 */
using System;

namespace RennoTra.Models
{
    public class CommonGenericSettings : GenericColumnSettings, IOutput, IModelFieldsView
    {
        public string FirstCellAddress { get; set; }

        public bool? NewSheet { get; set; }

        [Obsolete("Удалить в релизе 13")]
        public ModelFieldsView? ModelFieldsView
        {
            get
            {
                // A null HeaderType falls through to return default, which is null for this
                // nullable enum.
                if (HeaderType != null)
                    switch (HeaderType)
                    {
                        case HeaderTypes.Code:
                            return RennoTra.Models.ModelFieldsView.Codes;
                        default:
                            // Every HeaderType other than Code maps by the tooltip flag. For
                            // example, RusName with WithTooltips true reads back as
                            // CodesAndComments.
                            return WithTooltips == true ? RennoTra.Models.ModelFieldsView.CodesAndComments : RennoTra.Models.ModelFieldsView.Descriptions;
                    }

                return default;
            }
            set
            {
                // An explicit HeaderType wins. If HeaderType was assigned before this property,
                // for example earlier in deserialization, the legacy value is ignored entirely.
                if (HeaderType != null) return;
                switch (value)
                {
                    case RennoTra.Models.ModelFieldsView.Codes:
                        HeaderType = HeaderTypes.Code;
                        break;
                    case RennoTra.Models.ModelFieldsView.Descriptions:
                        HeaderType = HeaderTypes.RusName;
                        break;
                    // CodesAndComments sets both properties, so the getter returns
                    // CodesAndComments again. Null or unlisted values leave both properties
                    // unchanged.
                    case RennoTra.Models.ModelFieldsView.CodesAndComments:
                        HeaderType = HeaderTypes.RusName;
                        WithTooltips = true;
                        break;
                }
            }
        }

        
}

    public class BondProgramsSettings : CommonGenericSettings
    {
    }

    public class SecuritiesSettings : CommonGenericSettings
    {
    }
}
