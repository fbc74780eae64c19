/*
 * Exposes the RefCompany worksheet function, which writes one company's reference data into the
 * sheet around the calling cell, with optional group and field headers. PrepareCall validates the
 * arguments and the provider turns them into a request. When no ID is given, the old output is
 * cleared and an error is returned. Otherwise, inside ReturnCall, the data table is fetched and
 * the function checks that there is room for the headers. It then builds merge requests for groups
 * and captions and checks the target cells for overlaps. Finally it clears the old area and runs
 * formatting, data output and merges as one macro, returning the first value to the calling cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra;
using Common;
using Common.TableExtensions;

namespace RennoTra.EfirFunctions
{
    class RefCompanyFunction : BaseTableFunction
    {
        private readonly IRefCompanyProvider _refCompanyProvider;

        #region Constructors (1) 

        public RefCompanyFunction(FunctionRequirements requirements, IRefCompanyProvider refCompanyProvider, IOperationsFactory factory)
            : base(requirements, factory)
        {
            _refCompanyProvider = refCompanyProvider;
        }

        #endregion Constructors 

        [ExcelFunction(Description = "Справочные данные по одной организации", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object RefCompany([ExcelArgument(Name = "ID", Description = "Компания (УИН)")] object companyId
            , [ExcelArgument(Name = "Type ID", Description = "(необязательный) Тип УИН")] [DefaultValue((string)null)] object idType
            , [ExcelArgument(Name = "Fields", Description = "Список полей или групп полей", AllowReference=true)] object fields
            , [ExcelArgument(Name = "Is Group", Description = "(необязательный) Группировка:\nпусто или 0 - показ в порядке заданном пользователем,\n1 - группировка полей по группам справочника")] [DefaultValue(false)] object isGroup
            ,
            [ExcelArgument(Name = "Lang", Description = "(необязательный) Язык надписей:\nпусто или 0 - русский,\n1 - английский")] [DefaultValue(Models.Language.Russian)] object lang
            , [ExcelArgument(Name = "Show Title", Description = "(необязательный) Показ заголовков:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")] [DefaultValue(Models.CaptionShowMode.None)] object showTitle
            , [ExcelArgument(Name = "Show Group", Description = "(необязательный) Показ групп заголовков:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")] [DefaultValue(Models.CaptionShowMode.None)] object showGroup
            , [ExcelArgument(Name = "Show Notes", Description = "(необязательный) Показ примечаний:\nпусто или 0 - не показывать,\n1 - показывать")] [DefaultValue(false)] object showNotes
            , [ExcelArgument(Name = "Is String", Description = "(необязательный) Компоновка: пусто или 0 - столбец (по умолчанию),\n1 - строка")] [DefaultValue(false)] object isString
            , [ExcelArgument(Name = "Auto Clean", Description = "(необязательный) Очистка области с данными:\n0 - не чистить,\nпусто или 1 - чистить")] [DefaultValue(true)] object autoClean)
        {
            // A missing ID is remembered and replaced with a placeholder, so that PrepareCall and
            // TryCreateRequest still build a request whose resolved fields size the area to clear.
            bool missingId = companyId.IsMissing();
            if (missingId)
                companyId = "MISSING";

            var prepared = PrepareCall(MethodBase.GetCurrentMethod()
                    , companyId
                    , idType
                    , fields
                    , isGroup
                    , lang
                    , showTitle
                    , showGroup
                    , showNotes
                    , isString
                    , autoClean);

            if (prepared.HasError)
                return prepared.Error;

            // When the request cannot be created, the request itself is handed to ErrorReport.
            if (!_refCompanyProvider.TryCreateRequest(prepared, out var request))
                return ErrorReport(request);

            // The placeholder ID is never queried: with AutoClean the previous output is cleared,
            // and the error says the company code is not given.
            if (missingId)
            {
                if (request.AutoClean)
                    BaseFunctionExt.ClearDataArea(request, Factory, request.ResolvedFields.Count());

                return GenericError(prepared, $"Код компании не указан");
            }

            return ReturnCall(prepared, request, () =>
            {
                ITableDefinition table = _refCompanyProvider.GetData(request);

                // A null table yields #N/A before anything is checked, cleared or written.
                if (table == null)
                    return ExcelError.ExcelErrorNA;

                if (request.ShowAny)
                {
                    // Headers sit before the data. In string layout the caller must not be in the
                    // first column and needs at least Shift rows above it; in column layout the
                    // two axes swap. For example, column layout with ColumnFirst 1 and Shift 2
                    // gives 1 - 2 < 0, so the function reports that there is no room for headers.
                    if ((request.IsString && (request.Caller.ColumnFirst == 0 || request.Caller.RowFirst - request.Shift < 0))
                         || (!request.IsString && (request.Caller.RowFirst == 0 || request.Caller.ColumnFirst - request.Shift < 0)))
                        return GenericError(prepared, "Нет места для вывода заголовков");
                }

                var merges = new List<MergeCellsRequest>();

                // билдим группы
                 {
                    if (request.ShowGroup != Models.CaptionShowMode.None)
                    {
                        // With IsGroup there is one merge per distinct group, sized by how many
                        // resolved fields belong to it. Without it there is one single-cell merge
                        // per field. For example, fields in groups A, A, B give merges A(2), B(1)
                        // when grouped, and A(1), A(1), B(1) when not.
                        merges.AddRange(request.IsGroup
                            ? request.ResolvedFields.Select(f => f.CompanyColumnGroup).Distinct().Select(g => BuildGroup(g, request.ResolvedFields.Count(f => f.CompanyColumnGroup == g)))
                            : request.ResolvedFields.Select(f => f.CompanyColumnGroup).Select(g => BuildGroup(g, 1)));
                        
                        // сдвигаем группы чтобы расчитать корректно их размещение
                        int groupShift = 0;
                        merges.ForEach(mr =>
                        {
                            // Every merge starts Shift cells before the caller along the table
                            // orientation. It is then pushed along its own orientation by the
                            // sizes of the merges before it, so merges of size 2 and 1 get offsets
                            // 0 and 2 and lie end to end.
                            mr.StartCell = request.Caller.CellsBefore(table.Orientation, request.Shift).CellsAfter(mr.Orientation, groupShift);
                            groupShift += mr.MergeSize;
                        });
                    }
                }

                // билдим заголовки
                 {
                    if (request.ShowAny)
                    {
                        // Captions go on the axis across the data, which is the opposite of the
                        // table orientation.
                        var redirection = table.Orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;

                        var captions = new List<MergeCellsRequest>();

                        // The "Value" caption is added whenever any header is shown. It goes in
                        // the cell just before the caller across the data, right-aligned for
                        // vertical tables and centred otherwise.
                        captions.Add(new MergeCellsRequest { Value = request.Lang == Models.Language.Russian ? "Значение" : "Value", StartCell = request.Caller.CellBefore(redirection), MergeSize = 1, HorizontalAlignment = table.Orientation == Orientation.Vertical ? NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight : NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter, VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter, SheetId = request.OutSheet });

                        if (request.ShowTitle != Models.CaptionShowMode.None)
                        {
                            // The field caption sits one more cell back along the table
                            // orientation, beside the "Value" caption.
                            captions.Add(new MergeCellsRequest { Value = request.Lang == Models.Language.Russian ? "Поле" : "Field", StartCell = request.Caller.CellBefore(redirection).CellBefore(table.Orientation), MergeSize = 1, HorizontalAlignment = table.Orientation == Orientation.Vertical ? NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight : NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter, VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter, SheetId = request.OutSheet });
                        }
                        if (request.ShowGroup != Models.CaptionShowMode.None)
                        {
                            // The group caption sits Shift cells back along the table orientation,
                            // on the same line where the group merges start.
                            captions.Add(new MergeCellsRequest { Value = request.Lang == Models.Language.Russian ? "Группа" : "Group", StartCell = request.Caller.CellBefore(redirection).CellsBefore(table.Orientation, request.Shift), MergeSize = 1, HorizontalAlignment = table.Orientation == Orientation.Vertical ? NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight : NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter, VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter, SheetId = request.OutSheet });
                        }

                        merges.AddRange(captions);
                    }
                }

                // The overlap check covers the start cell of each merge plus the whole table area
                // anchored at the caller.
                var checkRanges = merges.Select(mr => mr.StartCell).ToList();
                checkRanges.Add(table.GetEntireRange(request.Caller));

                // On overlap the function returns before anything on the sheet is cleared or
                // written.
                if (request.IntersectsWith(checkRanges))
                    return IntersectionError(prepared);

                // Clearing happens only after every check has passed, so a failed call leaves
                // earlier output untouched.
                if (request.AutoClean)
                    BaseFunctionExt.ClearDataArea(request, Factory, request.ResolvedFields.Count());

                // вывод результата запроса
                var rtot = Factory.RowsToTableOperation(request.Caller, table);
                // The rows operation is told to take cell values from the table's value column.
                rtot.ValueProperty = ValuePropertyUsage.ValueColumn;

                // Formats, data rows and merges run together as one macro in this list order.
                new List<IExcelOperation> { Factory.ApplyFormatsOperation(request.Caller, table), rtot, Factory.MergeOperation(merges) }.PerformOperationsAsMacro();

                // The calling cell shows the table's first value, with string.Empty passed to
                // GetFirstValue.
                return table.GetFirstValue(string.Empty);
            });

            // BuildGroup captures the request. It picks the title by the ShowGroup mode and the
            // language, and adds the group description as a cell comment only when ShowNotes is
            // set. The merge runs horizontally in string layout and vertically otherwise.
            MergeCellsRequest BuildGroup(Models.CompanyColumnGroup group, int mergSize)
            {
                return new MergeCellsRequest
                {
                    Value = group.GetTitle(request.ShowGroup, request.Lang),
                    Comment = request.ShowNotes ? group.GetDescription(request.Lang) : null,
                    MergeSize = mergSize,
                    Orientation = request.IsString ? Orientation.Horizontal : Orientation.Vertical,
                    HorizontalAlignment = request.IsString ? NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter : NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight,
                    VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter,
                    SheetId = request.OutSheet
                };
            }
        }
    }
}
