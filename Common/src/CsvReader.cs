/*
 * Reads a delimited text file into objects of T, one per line after an optional header. Each
 * ExcelColumnAttribute supplies the field Number to read and the Property to set, and
 * BaseParamsParser.ParseType converts the text. The reader holds the open file until Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.TableExtensions;

namespace Common
{
    public class CsvReader<T> : IDisposable where T : new()
    {
        public bool HasHeader { get; set; } = true;
        public string ColDelimeter { get; set; } = ";";
        private readonly StreamReader _reader;

        public CsvReader(string file)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Файл не найден", file);
            }

            _reader = File.OpenText(file);
        }

        public IEnumerable<T> ReadFromCsv()
        {
            // Uses the values of the map that ExcelTableReader.GetNameToCaptionMap<T> returns and
            // ignores its keys.
            return ReadFromCsv(ExcelTableReader.GetNameToCaptionMap<T>().Select(v => v.Value).ToList());
        }

        public IEnumerable<T> ReadFromCsv(IEnumerable<ExcelColumnAttribute> map)
        {
            // This method is not an iterator, so the header line is skipped as soon as it is
            // called. A second call would skip another line.
            if (HasHeader && !_reader.EndOfStream)
            {
                _reader.ReadLine();
            }

            return ReadRows(map);
        }

        private IEnumerable<T> ReadRows(IEnumerable<ExcelColumnAttribute> map)
        {
            while (!_reader.EndOfStream)
            {
                // Rows are read lazily, one line per enumeration step, so the reader must stay
                // open until enumeration ends. A line with fewer fields than a mapped Number
                // throws IndexOutOfRangeException.
                var row = _reader.ReadLine().Split(ColDelimeter);
                var t = new T();

                foreach (var m in map)
                {
                    m.Property.SetValue(t, BaseParamsParser.ParseType(m.Property.PropertyType, row[m.Number]));
                }

                yield return t;
            }
        }

        public void Dispose()
        {
            _reader.Close();
            _reader.Dispose();
        }
    }
}
