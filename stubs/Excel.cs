// Stand-in for the old ExcelDataReader 2.x API (namespace Excel) that SlotConfig reads workbooks
// through. The 2.x line is not served, so this declares only the members SlotConfig calls and hands
// the reading on to ExcelDataReader 3.6.0, converting cells where 3.6.0's getters only cast.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        string Name { get; }
        int FieldCount { get; }
        bool Read();
        bool NextResult();
        bool IsDBNull(int i);
        string GetString(int i);
        int GetInt32(int i);
        double GetDouble(int i);
        float GetFloat(int i);
    }

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            // .xls text is stored in code pages that .NET only knows once this provider is registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return new ExcelBinaryReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }

    /// <summary>
    /// An empty cell, or a column at or past FieldCount, reads as "" or as the type's MinValue.
    /// Numbers and booleans read as invariant text, and numeric text reads as a number.
    /// </summary>
    class ExcelBinaryReader : IExcelDataReader
    {
        readonly ExcelDataReader.IExcelDataReader reader;

        public ExcelBinaryReader(ExcelDataReader.IExcelDataReader reader)
        {
            this.reader = reader;
        }

        public string Name { get { return reader.Name; } }
        public int FieldCount { get { return reader.FieldCount; } }
        public bool Read() { return reader.Read(); }
        public bool NextResult() { return reader.NextResult(); }
        public void Dispose() { reader.Dispose(); }

        object Cell(int i)
        {
            object value = i < reader.FieldCount ? reader.GetValue(i) : null;
            return (value as string) == "" ? null : value;
        }

        public bool IsDBNull(int i) { return Cell(i) == null; }

        public string GetString(int i)
        {
            object value = Cell(i);
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public double GetDouble(int i)
        {
            object value = Cell(i);
            return value == null ? double.MinValue : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public int GetInt32(int i) { return IsDBNull(i) ? int.MinValue : Convert.ToInt32(GetDouble(i)); }
        public float GetFloat(int i) { return IsDBNull(i) ? float.MinValue : (float)GetDouble(i); }
    }
}
