/*
 * Implements an Excel worksheet function, exposed through Excel-DNA, that lists the organisations
 * and their roles for one instrument and lays the result out around the calling cell. The
 * arguments pass through PrepareCall, and the provider then turns them into an
 * IssueOrgAndRolesRequest that drives every later step: clearing the old output area when asked,
 * fetching the tables, and placing caption cells. Inside ReturnCall the tables are written by a
 * multi-table operation and formatted. Captions for fields, field groups, roles and role groups
 * are built as merge requests, and everything is queued and run together as one macro. The calling
 * cell itself receives the first value of the first table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions
{
    /// <summary>
    /// Worksheet function class; the shared call preparation, error reporting and operation factory
    /// come from BaseTableFunction, while request building and data loading are handed to the
    /// injected provider.
    /// </summary>
    internal class IssueOrgAndRolesFunction : BaseTableFunction
    {
        /// <summary>
        /// Builds the request from the prepared call and supplies the tables; set once in the
        /// constructor and used for both steps.
        /// </summary>
        readonly IIssueOrgAndRolesProvider _issueOrgAndRolesProvider;

        public IssueOrgAndRolesFunction(FunctionRequirements requirements, IIssueOrgAndRolesProvider issueOrgAndRolesProvider, IOperationsFactory factory) : base(requirements, factory)
        {
            _issueOrgAndRolesProvider = issueOrgAndRolesProvider;
        }

        /// <summary>
        /// Entry point called by Excel. Arguments arrive as plain objects so that empty cells and
        /// defaults can be resolved by PrepareCall and the provider rather than by Excel's type
        /// conversion.
        /// </summary>
        [ExcelFunction(Description = "Организации и их роли применительно к заданному инструменту", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object IssueOrgAndRoles(
            [ExcelArgument(Name = "ID", Description = "Выпуск (ISIN, RegCode или FintoolID)")]
            object id,
            [ExcelArgument(Name = "Roles", Description = "(необязательный) Роли: задаются кодами или идентификаторами ролей, либо кодами групп ролей.\n* - все роли, # - все заполненные роли")]
            [DefaultValue("")]
            object roles,
            [ExcelArgument(Name = "Group Roles", Description = "(необязательный) Группировка ролей:\nпусто или 0 - показ в порядке заданном пользователем,\n1 - объединение ролей по группам")]
            [DefaultValue(false)]
            object isGroupRoles,
            [ExcelArgument(Name = "Role Title", Description = "(необязательный) Показ заголовков ролей:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")]
            [DefaultValue(CaptionShowMode.None)]
            object showRoleTitle,
            [ExcelArgument(Name = "Role Group Title", Description = "(необязательный) Показ групп ролей:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")]
            [DefaultValue(CaptionShowMode.None)]
            object showRoleGroup,
            [ExcelArgument(Name = "Org Fields", Description = "(необязательный) Поля организации. По умолчанию выводится только короткое русское название")]
            [DefaultValue("SHORTNAME_RUS")]
            object orgFields,
            [ExcelArgument(Name = "Group Fields", Description = "(необязательный) Группировка полей:\nпусто или 0 - показ в порядке заданном пользователем,\n1 - объединение полей по группам")]
            [DefaultValue(false)]
            object isGroupFields,
            [ExcelArgument(Name = "Field Title", Description = "(необязательный) Показ заголовков полей:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")]
            [DefaultValue(CaptionShowMode.None)]
            object showFieldTitle,
            [ExcelArgument(Name = "Field Group Title", Description = "(необязательный) Показ групп полей:\nпусто или 0 - не показывать,\n1 - код, 2 - краткое, 3 - полное")]
            [DefaultValue(CaptionShowMode.None)]
            object showFieldGroup,
            [ExcelArgument(Name = "Lang", Description = "(необязательный) Язык надписей:\nпусто или 0 - русский,\n1 - английский")]
            [DefaultValue(Language.RU)]
            object lang,
            [ExcelArgument(Name = "Show Notes", Description = "(необязательный) Показ примечаний:\nпусто или 0 - не показывать,\n1 - показывать")]
            [DefaultValue(false)]
            object showNotes,
            [ExcelArgument(Name = "Layout", Description = "(необязательный) Компоновка: 0 - столбец,\nпусто или 1 - строка, 2 - таблица вертикальная,\n3 - таблица горизонтальная")]
            [DefaultValue(DataLayout.Line)]
            object layout,
            [ExcelArgument(Name = "Auto Clean", Description = "(необязательный) Очистка области с данными:\n0 - не чистить,\nпусто или 1 - чистить")]
            [DefaultValue(true)]
            object autoClean)
        {
            // Passes the current method so the base class can read this method's parameter
            // metadata together with the raw argument values, in the same order as declared.
            CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(),
                id, roles, isGroupRoles, showRoleTitle, showRoleGroup, orgFields, isGroupFields, showFieldTitle, showFieldGroup, lang, showNotes, layout,
                autoClean);
            // Argument problems found during preparation are returned to the cell at once, before
            // any request is built.
            if (prepared.HasError) return prepared.Error;

            // When the request cannot be built, the partially filled request is still passed to
            // ErrorReport so it can describe what failed.
            if (!_issueOrgAndRolesProvider.TryCreateRequest(prepared, out var request))
                return ErrorReport(request);

            // Clearing runs before the empty-ID check below, so a cell whose ID was removed still
            // wipes its previous output.
            if (request.AutoClean) AutoClean(request);

            // An empty ID is not treated as a data error; ErrorReport receives an empty message,
            // and nothing is fetched or drawn.
            if (request.Id.IsNone())
                return ErrorReport(request, "");

            // The body is passed as a delegate, so ReturnCall decides when, or whether, it runs.
            return ReturnCall(prepared, request,
                () =>
                {
                    // Waits synchronously for the provider's async load, because an Excel
                    // worksheet function must return a value directly.
                    var tables = Task.Run(async () => await _issueOrgAndRolesProvider.GetTable(request)).Result;
                    // A null result from the provider is shown as Excel's #VALUE! error, and
                    // nothing is written to the sheet.
                    if (tables == null) return ExcelError.ExcelErrorValue;

                    // Anchor cells for the four caption kinds. Each stays null when its caption
                    // mode is None, and every caption builder below checks for null before using
                    // it.
                    ExcelReference refFields = null,
                        refFieldGroups = null,
                        refRoles = null,
                        refRoleGroups = null;
                    // Line and Column layouts place every organisation's fields in one strip; the
                    // two table layouts use a two-dimensional grid instead.
                    var isLineLayout = request.Layout == DataLayout.Line || request.Layout == DataLayout.Column;
                    var generalOrientation = request.GeneralOrientation;
                    // Captions in line layouts stack across the data strip, so they need the
                    // orientation perpendicular to the data.
                    var oppositeOrientation = generalOrientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical;

                    var multi = Factory.MultiTableOperation(request.Caller, tables);
                    multi.Orientation = request.GeneralOrientation;
                    multi.HeaderHAlign = request.FieldsHAlign();
                    multi.HeaderVAlign = request.FieldsVAlign();
                    // Operations must be prepared before GetEntireArea can report the full area
                    // the tables will cover.
                    multi.PrepareOperations();
                    // When the output area would overlap the request's own cells, nothing is
                    // written and an intersection error is returned instead.
                    if (request.IntersectsWith(multi.Operations.GetEntireArea()))
                        return IntersectionError(prepared);

                    // Without a caller cell no anchors are set, so every caption builder below
                    // adds nothing.
                    if (request.Caller != null)
                    {
                        // In line layouts each enabled caption takes the next cell back from the
                        // caller in a fixed order: field title, field group, role title, role
                        // group. For example, with only the field title and role title shown,
                        // refFields is one cell before the caller and refRoles is two cells before
                        // it.
                        if (isLineLayout)
                        {
                            var curCell = request.Caller;
                            if (request.ShowFieldTitle != CaptionShowMode.None) refFields = CellBefore(ref curCell);
                            if (request.ShowFieldGroup != CaptionShowMode.None) refFieldGroups = CellBefore(ref curCell);
                            if (request.ShowRoleTitle != CaptionShowMode.None) refRoles = CellBefore(ref curCell);
                            if (request.ShowRoleGroup != CaptionShowMode.None) refRoleGroups = CellBefore(ref curCell);

                            // Moves the shared cursor one cell back and returns it, so each later
                            // call lands one cell further from the caller.
                            ExcelReference CellBefore(ref ExcelReference c)
                            {
                                c = c.CellBefore(oppositeOrientation);
                                return c;
                            }
                        }
                        else
                        {
                            // In table layouts field captions sit before the caller along the
                            // general orientation, and role captions sit before it along the
                            // opposite one.
                            if (request.ShowFieldTitle != CaptionShowMode.None) refFields = request.Caller.CellBefore(generalOrientation);
                            // The field-group row sits one cell beyond the field-title row when
                            // that row is shown, and directly before the caller when it is not.
                            if (request.ShowFieldGroup != CaptionShowMode.None) refFieldGroups = (refFields != null ? refFields.CellBefore(generalOrientation) : request.Caller.CellBefore(generalOrientation));
                            if (request.ShowRoleTitle != CaptionShowMode.None) refRoles = request.Caller.CellBefore(oppositeOrientation);
                            // Role groups follow the same rule as field groups, stepping past
                            // refRoles only when role titles are shown.
                            if (request.ShowRoleGroup != CaptionShowMode.None) refRoleGroups = (refRoles != null ? refRoles.CellBefore(oppositeOrientation) : request.Caller.CellBefore(oppositeOrientation));
                        }
                    }

                    // Builds one caption for a field group at offset idx from refFieldGroups. It
                    // is only called from the field-group branch, where refFieldGroups is
                    // non-null. Line layouts step along the general orientation and table layouts
                    // along the request's table orientation.
                    MergeCellsRequest GetAggregationRequest(CompanyColumnGroup columnGroup, int idx)
                    {
                        return new MergeCellsRequest
                        {
                            Value = columnGroup.GetTitle(request.ShowFieldGroup, request.Lang),
                            Comment = GetComment(request, columnGroup),
                            StartCell = refFieldGroups.CellsAfter(isLineLayout ? generalOrientation : request.TableOrientation, idx),
                            VerticalAlignment = request.FieldsVAlign(),
                            HorizontalAlignment = request.FieldsHAlign(),
                            SheetId = request.OutSheet
                        };
                    }

                    // Collects every caption merge request for the anchors set above, working
                    // through fields, field groups, roles and role groups in that order.
                    IEnumerable<MergeCellsRequest> CaptionsRequests()
                    {
                        var res = new List<MergeCellsRequest>();
                        var fields = request.Data.Fields;
                        // In line layouts each organisation occupies one cell per field, so a role
                        // caption has to cover that many cells. In table layouts an organisation
                        // is a single row or column, so the step is 1.
                        var step = isLineLayout ? fields.Count() : 1;
                            
                        var emitents = request.Data.Emitents;
                        #region refFields
                        // Field titles are written only when a field-title anchor exists.
                        if (refFields != null)
                        {
                            if (isLineLayout)
                            {
                                // Repeats the field titles once per organisation. With 3 fields
                                // and 2 organisations the offsets run 0 to 5; the second
                                // organisation's third field lands at 1 * 3 + 2 = 5.
                                IEnumerable<MergeCellsRequest> FieldsCaptionsLine() => emitents
                                    .SelectMany((emitent, index) => fields
                                        .Select((column, fieldIndex) => new MergeCellsRequest
                                        {
                                            Value = column.GetTitle(request.ShowFieldTitle, request.Lang),
                                            Comment = GetComment(request, column),
                                            StartCell = refFields.CellsAfter(generalOrientation, index * fields.Count() + fieldIndex),
                                            VerticalAlignment = request.FieldsVAlign(),
                                            HorizontalAlignment = request.FieldsHAlign(),
                                            SheetId = request.OutSheet
                                        })
                                    );
                                res.AddRange(FieldsCaptionsLine());
                            }
                            else
                            {
                                // In table layouts each field gets one caption, placed along the
                                // opposite orientation from refFields.
                                IEnumerable<MergeCellsRequest> FieldsCaptionsColumn() => fields.Select((field, index) =>
                                {
                                    var rf = refFields.CellsAfter(oppositeOrientation, index);
                                    // A caption that would fall on the caller cell is returned as
                                    // null and removed by NoNulls, so the function's own cell is
                                    // never overwritten.
                                    if (rf.IntersectsWith(request.Caller)) return null;
                                    return new MergeCellsRequest
                                    {
                                        Value = field.GetTitle(request.ShowFieldTitle, request.Lang),
                                        Comment = GetComment(request, field),
                                        StartCell = rf,
                                        VerticalAlignment = request.FieldsVAlign(),
                                        HorizontalAlignment = request.FieldsHAlign(),
                                        SheetId = request.OutSheet
                                    };
                                }).NoNulls();
                                res.AddRange(FieldsCaptionsColumn());
                            }
                        }
                        #endregion
                        #region refFieldGroups
                        // Field-group captions are written only when a field-group anchor exists.
                        if (refFieldGroups != null)
                        {
                            // When fields are grouped, each selected group is merged over as many
                            // cells as it has fields; otherwise each field gets its own group
                            // caption.
                            if (request.IsGroupFields)
                            {
                                // The running index is captured by the lazy sequences returned
                                // here and moved on as they are enumerated, so each sequence must
                                // be enumerated only once, as AddRange does.
                                IEnumerable<MergeCellsRequest> GroupCaptionsLine()
                                {
                                    var fieldGroups = request.Data.FieldGroups;
                                    int index = 0;
                                    // Table layouts need one caption per group, and requests that
                                    // collide with the request's cells are dropped.
                                    if (!isLineLayout)
                                        return fieldGroups
                                            .Select(GroupRequestsFromGroup).NoNulls();

                                    // Adapts a selected group to GroupRequest so it can be used as
                                    // a Select projection.
                                    MergeCellsRequest GroupRequestsFromGroup(IssueOrgAndRolesProvider.SelectedFieldGroups fg)
                                    {
                                        return GroupRequest(fg.MergeCount, fg.Name, fg.Comment);
                                    }
                                    return emitents
                                        .SelectMany(emitent => fieldGroups.Select(fg => GroupRequest(fg.MergeCount, fg.Name, fg.Comment)));

                                    // Merges mergeCount cells starting where the previous group
                                    // ended. With merge counts 2 and then 3, the index becomes 2
                                    // and then 5, so the start offsets are 0 and 2. In line
                                    // layouts the index keeps growing across organisations.
                                    MergeCellsRequest GroupRequest(int mergeCount, string name, string comment)
                                    {
                                        index += mergeCount;
                                        var orientation = isLineLayout ? generalOrientation : oppositeOrientation;
                                        var cell = refFieldGroups.CellsAfter(orientation, index - mergeCount);
                                        // A group caption that would overlap the request's cells
                                        // is skipped by returning null.
                                        if (request.IntersectsWith(cell)) return null;
                                        return new MergeCellsRequest(cell, orientation, mergeCount, request.OutSheet)
                                        {
                                            Value = name,
                                            Comment = request.ShowNotes ? comment : null,
                                            VerticalAlignment = request.FieldsVAlign(),
                                            HorizontalAlignment = request.FieldsHAlign()
                                        };
                                    }
                                }

                                res.AddRange(GroupCaptionsLine());
                            }
                            else
                            {
                                // Without field grouping, each field is captioned with the group
                                // it belongs to, so neighbouring fields of one group repeat the
                                // same group title.
                                IEnumerable<MergeCellsRequest> GroupCaptionsLine()
                                {
                                    var companyFieldGroups = request.Data.CompanyFieldGroups;
                                    // First throws when a field has no matching group, so every
                                    // selected field needs a group in CompanyFieldGroups.
                                    var captionGroupFields = fields.Select(
                                        f => companyFieldGroups.First(cfg => request.AreEqualCodes(f, cfg))
                                    );

                                    // Starts at -1 because GroupRequest pre-increments it, giving
                                    // offset 0 to the first caption.
                                    var index = -1;
                                    // The Select overload with an index passes each field's
                                    // position as idx, placing one group caption per field.
                                    if (!isLineLayout)
                                        return captionGroupFields.Select(GetAggregationRequest);

                                    // In line layouts the sequence of field groups repeats for
                                    // each organisation, and the offsets run on across all of
                                    // them.
                                    return emitents
                                        .SelectMany(emitent => fields.Select(f => companyFieldGroups.First(cfg => cfg.Code == f.GroupCode)))
                                        .Select(GroupRequest);

                                    MergeCellsRequest GroupRequest(CompanyColumnGroup ccg)
                                    {
                                        return GetAggregationRequest(ccg, ++index);
                                    }
                                }
                                res.AddRange(GroupCaptionsLine());
                            }
                        }
                        #endregion
                        #region refRoles
                        // Grouped roles merge one caption over all organisations that share a
                        // role; ungrouped roles get one caption cell for each data cell.
                        if (request.IsGroupRoles)
                        {
                            if (refRoles != null)
                            {
                                void RolesCaptionsColumns()
                                {
                                    var index = 0;
                                    // GroupBy yields one group per distinct role, in order of
                                    // first appearance, and the running index places each group
                                    // directly after the previous one.
                                    IEnumerable<MergeCellsRequest> CaptGroupedRolesRequests() =>
                                        emitents
                                            .GroupBy(ds => ds.Role, ds => ds, (role, orgs) =>
                                            {
                                                // Each group spans organisations times step cells.
                                                // With step 3, two organisations in role A and one
                                                // in role B give A 6 cells at offset 0 and B 3 cells
                                                // at offset 6.
                                                var count = orgs.Count() * step;
                                                index += count;
                                                return new MergeCellsRequest(
                                                    refRoles.CellsAfter(generalOrientation, index - count),
                                                    generalOrientation, count, request.OutSheet)
                                                {
                                                    Value = role.GetTitle(request.ShowRoleTitle, request.Lang),
                                                    Comment = request.ShowNotes ? role.GetDescription(request.Lang) : null,
                                                    VerticalAlignment = request.RolesVAlign(),
                                                    HorizontalAlignment = request.RolesHAlign()
                                                };
                                            });
                                    res.AddRange(CaptGroupedRolesRequests());
                                }
                                RolesCaptionsColumns();
                            }

                            // Role groups are merged the same way as roles, but keyed by the
                            // role's group.
                            if (refRoleGroups != null)
                            {
                                void RoleGroupsCaptionsColumns()
                                {
                                    var index = 0;
                                    IEnumerable<MergeCellsRequest> CaptRolesGroupsRequests() =>
                                        emitents
                                            .GroupBy(ds => ds.Role.Group, ds =>  ds, (grp, orgs) =>
                                            {
                                                var count = orgs.Count() * step;
                                                index += count;
                                                return new MergeCellsRequest(
                                                    refRoleGroups.CellsAfter(generalOrientation, index - count),
                                                    generalOrientation, count, request.OutSheet)
                                                {
                                                    Value = grp.GetTitle(request.ShowRoleGroup, request.Lang),
                                                    Comment = request.ShowNotes ? grp.GetDescription(request.Lang) : null,
                                                    VerticalAlignment = request.RolesVAlign(),
                                                    HorizontalAlignment = request.RolesHAlign()
                                                };
                                            });
                                    res.AddRange(CaptRolesGroupsRequests());
                                }

                                RoleGroupsCaptionsColumns();
                            }
                        }
                        else
                        {
                            // Without role grouping, every data cell gets its own role caption.
                            if (refRoles != null)
                            {

                                void RolesCaptionsColumns()
                                {
                                    var index = 0;
                                    // Writes the organisation's role title step times in a row,
                                    // and the shared index advances by one cell for each caption.
                                    IEnumerable<MergeCellsRequest> CaptRolesRequests() =>
                                        emitents
                                            .SelectMany(org => Enumerable
                                                .Range(0, step)
                                                .Select(i => new MergeCellsRequest
                                                {
                                                    Value = org.Role.GetTitle(request.ShowRoleTitle,
                                                        request.Lang),
                                                    Comment = request.ShowNotes ? org.Role.GetDescription(request.Lang) : null,
                                                    StartCell = refRoles.CellsAfter(generalOrientation, index++),
                                                    VerticalAlignment = request.RolesVAlign(),
                                                    HorizontalAlignment = request.RolesHAlign(),
                                                    SheetId = request.OutSheet
                                                }));
                                    res.AddRange(CaptRolesRequests());
                                }
                                RolesCaptionsColumns();
                            }

                            // Repeats the role-group title for each data cell, in the same pattern
                            // as the ungrouped role captions above.
                            if (refRoleGroups != null)
                            {
                                void RoleGroupsCaptionsColumns()
                                {
                                    var index = 0;
                                    IEnumerable<MergeCellsRequest> CaptRolesRequests() =>
                                        emitents
                                            .SelectMany(org => Enumerable
                                                .Range(0, step)
                                                .Select(i => new MergeCellsRequest
                                                {
                                                    Value = org.Role.Group.GetTitle(request.ShowRoleGroup,
                                                        request.Lang),
                                                    Comment = request.ShowNotes ? org.Role.Group.GetDescription(request.Lang) : null,
                                                    StartCell = refRoleGroups.CellsAfter(generalOrientation, index++),
                                                    VerticalAlignment = request.RolesVAlign(),
                                                    HorizontalAlignment = request.RolesHAlign(),
                                                    SheetId = request.OutSheet
                                                }));
                                    res.AddRange(CaptRolesRequests());
                                }
                                RoleGroupsCaptionsColumns();
                            }
                        }
                        #endregion
                        return res;
                    }

                    // Queues one format operation per prepared table area, then the table write
                    // itself, then the caption merges. All of these run together as one macro call
                    // below.
                    var operations = new List<IExcelOperation>(multi.Operations.Select(op => Factory.ApplyFormatsOperation(op.Reference, op.TableDef)));
                    operations.Add(multi);

                    // CaptionsRequests runs here, after the anchor cells have been resolved above.
                    var caption = Factory.MergeOperation(CaptionsRequests());
                    operations.Add(caption);

                    // Worksheet changes go through a macro call, since the calling function cannot
                    // write cells itself.
                    operations.PerformOperationsAsMacro();
                    // With no tables, or a null first value, the cell shows an empty string.
                    return StripApostrophe(tables.FirstOrDefault()?.GetFirstValue()) ?? "";
                });
        }

        /// <summary>
        /// Field description in the requested language, or null when notes are turned off.
        /// </summary>
        static string GetComment(IssueOrgAndRolesRequest request, CompanyColumn field)
        {
            if (!request.ShowNotes) return null;
            return field.GetDescription(request.Lang);
        }

        /// <summary>
        /// Field-group description in the requested language, or null when notes are turned off.
        /// </summary>
        static string GetComment(IssueOrgAndRolesRequest request, CompanyColumnGroup columnGroup)
        {
            if (!request.ShowNotes) return null;
            return columnGroup.GetDescription(request.Lang);
        }

        /// <summary>
        /// Counts the caption rows or columns that are shown; for example, a field title and a role
        /// title give 2.
        /// </summary>
        private static int HeaderSize(params CaptionShowMode[] headers)
        {
            return headers.Count(h => h != CaptionShowMode.None);
        }

        /// <summary>
        /// Clears the area the previous output could have covered, based on role and field counts,
        /// caption size and the cells already in use around the caller.
        /// </summary>
        void AutoClean(IssueOrgAndRolesRequest request)
        {
            // Each resolved role entry carries a count, and their sum gives the number of
            // organisation slots to clear.
            var rolesQty = request.ResolvedRoles.Sum(rr => rr.Count);
            var fieldsQty = request.OrgFields.Length;
            // The used extent around the caller keeps the cleared area at least as large as what
            // is already on the sheet, even when the new result is smaller.
            var (usedRows, usedCols) = request.UsedAroundCells;
            var headerSize = HeaderSize(request.ShowFieldGroup, request.ShowFieldTitle, request.ShowRoleGroup, request.ShowRoleTitle);
            var caller = request.Caller;
            // Builds the rectangle to clear for the current layout, using the Excel-DNA order of
            // first row, last row, first column, last column.
            ExcelReference RefByLayout()
            {
                switch (request.Layout)
                {
                    // Column layout runs down from the caller and widens to the left for the
                    // captions. With caller row 10, 4 roles and 3 fields, rows 10 to 21 are
                    // cleared unless usedRows is larger.
                    case DataLayout.Column:
                        return new ExcelReference(
                            caller.RowFirst,
                            Math.Max(caller.RowFirst + rolesQty * fieldsQty - 1, usedRows),
                            caller.ColumnFirst - headerSize,
                            caller.ColumnLast,
                            caller.SheetId);
                    // Line layout runs right from the caller and grows upward for the captions,
                    // keeping the larger of the computed and used last column.
                    case DataLayout.Line:
                        return new ExcelReference(
                            caller.RowFirst - headerSize,
                            caller.RowFirst,
                            caller.ColumnFirst,
                            Math.Max(caller.ColumnLast + rolesQty * fieldsQty - 1, usedCols),
                            caller.SheetId);
                    // Vertical table has one row per role and one column per field, starting at
                    // the caller, with no space set aside for captions.
                    case DataLayout.VerticalTable:
                        return new ExcelReference(
                            caller.RowFirst,
                            caller.RowFirst + rolesQty - 1,
                            caller.ColumnFirst,
                            caller.ColumnLast + fieldsQty - 1,
                            caller.SheetId);
                    // Horizontal table swaps the vertical table's shape: one row per field and one
                    // column per role.
                    case DataLayout.HorizonalTable:
                        return new ExcelReference(
                            caller.RowFirst,
                            caller.RowFirst + fieldsQty - 1,
                            caller.ColumnFirst,
                            caller.ColumnLast + rolesQty - 1,
                            caller.SheetId);
                    // Any other layout gives null, which is passed on to ClearSheetArea unchanged.
                    default: return null;
                }
            }
            // The clearing runs through the caller cell and the operation factory on the rectangle
            // built above.
            caller.ClearSheetArea(RefByLayout(), Factory);
        }

        /// <summary>
        /// Removes the text prefix apostrophe from the value returned to the cell.
        /// </summary>
        internal static object StripApostrophe(object value)
        {
            // Values that are not strings, or that do not start with an apostrophe, are returned
            // unchanged, null included. TrimStart removes every leading apostrophe, so "''abc"
            // becomes "abc".
            if (!(value is string text) || !text.StartsWith("'")) return value;
            return text.TrimStart('\'');
        }
    }
}
