/*
 * Lays a sequence of records out as an object grid, with an optional header row. The constructors
 * call InitTable, which copies the records into Data and takes the property set either from T or
 * from the first record's runtime type. It also builds _map, which links property names to their
 * ExcelColumnAttribute. The Fields, Captions and Comments setters mark that part as Provided, and
 * GetFields, GetCaptions and GetComments then pick between the provided list and one derived from
 * the model. GetDataArray, GetDataArrayNoHeader and GetFirstValue all read the field order from
 * GetFields.
 */
using Efir.DataHub.Models.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static System.SystemExtensions;
using static Common.RowExtensions.RowExtensions;

namespace Common.TableExtensions
{

    /// <summary>
    /// Describes how typed records are laid out as a 2D grid: which fields, their captions, header
    /// style and orientation.
    /// </summary>
    public class TableDefinition<T> : ITableDefinition<T>
        where T : IFields
    {
        /// <summary>
        /// Null when the constructor got null data; the grid methods then return a 0 by 0 array.
        /// </summary>
        public IList<IFields> Data { get; private set; }
        /// <summary>
        /// Holds property keys, not captions, because the Fields setter translates each entry.
        /// </summary>
        private List<string> _fields;

        /// <summary>
        /// The getter returns _fields even after FieldsUsage goes back to FromModel, so callers
        /// should use GetFields to get the fields actually used.
        /// </summary>
        public IEnumerable<string> Fields
        {
            get => _fields;
            set
            {
                // Setting null goes back to the model's fields and leaves any earlier list in
                // _fields.
                if (value == null)
                {
                    FieldsUsage = DataUsage.FromModel;
                    return;
                }
                // Captions given as field names are turned into property keys through _map, and
                // unknown names are kept unchanged.
                _fields = value.Select(f => GetFieldKey(f)).ToList();
                FieldsUsage = DataUsage.Provided;
            } 
        }

        public IEnumerable<string> Formats { get; set; }

        private IEnumerable<string> _captions;
        public IEnumerable<string> Captions
        {
            // Without set captions, each field key maps to its attribute's Name, or stays as the
            // key. For example, key "Price" with an attribute named "Cost" gives "Cost".
            get => _captions ?? GetFields().Select(f =>
                _map.TryGetValue(f, out var ex) ? ex?.Name ?? f : f);
            set
            {
                _captions = value;
                // Setting null keeps the earlier CaptionsUsage, so a Provided usage then yields
                // the generated captions from the getter.
                if (value != null) 
                    CaptionsUsage = DataUsage.Provided;
            }
        }

        private IEnumerable<string> _comments;

        public IEnumerable<string> Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                // Unlike Captions, even null marks comments as Provided, and GetComments then
                // returns null.
                CommentsUsage = DataUsage.Provided;
            }
        }

        public ShowHeader ShowHeader { get; set; }
        public Orientation Orientation { get; set; }
        public bool WithNulls { get; set; }
        public bool HeaderBeforeFormula { get; set; }

        public int Width
        {
            get
            {
                var fields = GetFields();
                return fields == null ? 0 : fields.Count();
            }
        }

        public int Height
        {
            get
            {
                // The extra row is the header. Three records with a header give a Height of 4.
                return (Data?.Count ?? 0) + (ShowHeader.IsHidden() ? 0 : 1);
            }
        }

        /// <summary>
        /// Stays T in Actual mode, so GetFields reads names from T even when Properties came from a
        /// subtype.
        /// </summary>
        public Type DataType => typeof(T);
        public bool HeaderUppercase { get; set; }
        public Dictionary<string, PropertyInfo> Properties { get; private set; }

        public DataUsage FieldsUsage { get; set; } = DataUsage.FromModel;

        public DataUsage CaptionsUsage { get; set; }

        public DataUsage CommentsUsage { get; set; }

        public bool ShowComments { get; set; }
        public int CommentsLocation { get; set; }

        private void InitTable(IEnumerable<T> data, TypeUsage typeUsage)
        {
            if (data is null)
                return;
            
            // The source is enumerated once here; later changes to it don't reach Data.
            Data = data.Cast<IFields>().ToList();
            // With Actual, the runtime type of the first record decides the properties, so a
            // subtype's extra properties become visible.
            var itemType = typeUsage == TypeUsage.Generic 
                ? DataType 
                : Data.FirstOrDefault()?.GetType();
            // An empty sequence leaves no record to inspect, so the generic type supplies the
            // fields explicitly.
            if (itemType == null)
            {
                Properties = typeof(T).GetPropertiesDict();
                // _map must be set before Fields, because the Fields setter resolves names through
                // _map.
                _map = ExcelTableReader.GetNameToCaptionMap<T>();
                Fields = _map.Select(keyValuePair => keyValuePair.Key);
            }
            else
            {
                Properties = itemType?.GetPropertiesDict();
                _map = Properties?.Values.GetNameToCaptionMap();
            }
        }

        public TableDefinition(IEnumerable<T> data)
        {
            InitTable(data, TypeUsage.Actual);
        }

        public TableDefinition(IEnumerable<T> data, TypeUsage typeUsage) 
        {
            InitTable(data, typeUsage);
        }

        public object[,] GetDataArray()
        {
            if (Data is null)
                return new object[0, 0];

            if (ShowHeader.IsHidden())
                return GetDataArrayNoHeader();

            var result = Data
                .Select(row =>
                    WithNulls
                        ? (row as object).GetValuesArrayWithNulls(GetFields(), Properties)
                        : (row as object).GetValuesArray(GetFields(), Properties))
                .ToList();
            // The caption row goes first.
            result.Insert(0, GetCaptions().ToArray());
            // Three records and two fields give a 4 by 2 grid with the captions in row 0.
            return GetValuesArray(result);
        }

        public object[,] GetDataArrayNoHeader()
        {
            return Data == null 
                ? new object[0, 0]
                : WithNulls
                    ? Data.GetValuesArrayWithNulls(GetFields(), Properties)
                    : Data.GetValuesArray(GetFields(), Properties);
        }

        public object GetFirstValue(object nullReplacement = null)
        {
            object GetFirstValueUpper()
            {
                // Inside this method the call binds to the parameterless local GetFirstValue
                // below, so it doesn't recurse.
                var value = GetFirstValue();
                // When the header sits above the formula, the first value is data and is never
                // upper-cased.
                return HeaderUppercase && !HeaderBeforeFormula && !ShowHeader.IsHidden() && value is string v  
                    ? v.ToUpper()
                    : value;
            }

            object GetFirstValue()
            {
                if (ShowHeader.IsHidden() || HeaderBeforeFormula) 
                    return FirstDataValue();

                // With Fields or Captions shown and a null list, the names are read straight from
                // T's attributes or property names instead.
                var header = ShowHeader == ShowHeader.Captions ? GetCaptions() : GetFields();
                var value = (header
                            ?? (ShowHeader == ShowHeader.Captions
                                ? typeof(T).GetColumnCaptions(null)
                                : typeof(T).GetPropertyNames()))
                            .FirstOrDefault();
                return HeaderUppercase ? value?.ToUpper() : value;
            }

            object FirstDataValue()
            {
                if (!Data.HasAny())
                    return null;

                var row = Data.First();
                // A null record yields the "NULL" marker only when WithNulls is set.
                if (row is null) return NullValue();
                var name = GetFields()?.FirstOrDefault();
                if (name is null)
                    return null;
                // A field missing from Properties yields plain null, even with WithNulls. A
                // property whose value is null yields the marker.
                return Properties.TryGetValue(name, out var value)
                    ? value.GetValue(row) ?? NullValue()
                    : null;
            }

            object NullValue()
            {
                return WithNulls ? "NULL" : null;
            }

            // nullReplacement is applied after upper-casing, so it is returned as given.
            return GetFirstValueUpper() ?? nullReplacement;
        }

        private object[,] GetValuesArray(IEnumerable<IEnumerable<object>> data)
        {
            if (!data.HasAny()) return new object[0, 0];

            // Rows are records, as in GetDataArrayNoHeader, so 2 records by 3 fields give a 2 by
            // 3 grid.
            var cellsData = new object[data.Count(), GetFields().Count()];

            var row = 0;
            data.ForEach(r =>
            {
                var col = 0;
                r.ForEach(cell => cellsData[row, col++] = cell);
                ++row;
            });
            return cellsData;
        }

        private string GetFieldKey(string name) 
            => _map?.FirstOrDefault(kv => kv.Value != null && kv.Value.Name.Equals(name)).Key ?? name;

        private Dictionary<string, ExcelColumnAttribute> _map;

        public IEnumerable<string> GetFields()
            => FieldsUsage == DataUsage.Provided
                ? Fields ?? DataType.GetExactPropertyNames() 
                : DataType.GetExactPropertyNames();
          
        public IEnumerable<string> GetCaptions()
            => CaptionsUsage == DataUsage.Provided 
                ? Captions 
                : GetFromModel(CaptionsUsage);

        public IEnumerable<string> GetComments() 
            => CommentsUsage == DataUsage.Provided 
                ? Comments 
                : GetFromModel(CommentsUsage);

        private IEnumerable<string> GetFromModel(DataUsage usage)
        {
            // FromModelAttributes turns fields into attribute captions; any other usage uses the
            // field keys themselves.
            var fields = usage == DataUsage.FromModelAttributes 
                ? DataType.GetColumnCaptions(GetFields()) 
                : GetFields();
            // Upper-casing applies to model-derived captions and comments only, not to provided
            // ones.
            return HeaderUppercase ? fields.Select(c => c.ToUpper()) : fields;
        }
    }
}
