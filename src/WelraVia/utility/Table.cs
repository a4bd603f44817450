using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using MapWinGIS;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace org.renlarex.utility
{
    /// <summary>
    /// attribute tables: the fields of a shapefile, and dBase tables held as rows
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Null unless this instance was made by OpenTable; NumRows then reports 0.
        /// </summary>
        BitFactory.Logging.Logger myLogger = null;
        DataTable _rows = null;

        public Table(BitFactory.Logging.Logger aLogger)
        {
            myLogger = aLogger;
        }

        /// <summary>
        /// number of rows of a table opened with OpenTable
        /// </summary>
        public int NumRows { get { return _rows == null ? 0 : _rows.Rows.Count; } }

        /// <summary>
        /// index of the named field (case-insensitive); -1 when absent
        /// </summary>
        public int GetFieldIndex(Shapefile sf, String fieldName)
        {
            for (int i = 0; i < sf.NumFields; i++)
            {
                // Comparison ignores case, so "area" finds "Area"; the first matching field wins.
                if (String.Compare(sf.get_Field(i).Name, fieldName, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// adds a field of type "STRING", "INTEGER" or "DOUBLE" and saves the shapefile
        /// </summary>
        public bool AddField(Shapefile sf, String fieldName, String fieldType, int width, int precision)
        {
            Field field = new Field();
            field.Name = fieldName;
            // Any type other than exactly "STRING" or "INTEGER", including a lower-case or
            // misspelt one, becomes a double field.
            field.Type = fieldType == "STRING" ? FieldType.STRING_FIELD
                : fieldType == "INTEGER" ? FieldType.INTEGER_FIELD : FieldType.DOUBLE_FIELD;
            field.Width = width;
            field.Precision = precision;

            // Inserting at NumFields appends the field after the existing ones.
            int fieldIndex = sf.NumFields;
            sf.StartEditingShapes(true, null);
            bool rtnval = sf.EditInsertField(field, ref fieldIndex, null);
            // StopEditingShapes is evaluated first, so the shapefile is always saved and left out
            // of edit mode even when the insert failed; true only if both succeeded.
            return sf.StopEditingShapes(true, true, null) && rtnval;
        }

        /// <summary>
        /// writes a value into the named field of one shape and saves the shapefile
        /// </summary>
        public bool InsertStringValueIntoField(Shapefile sf, int shapeIndex, String fieldName, String value)
        {
            int fieldIndex = GetFieldIndex(sf, fieldName);
            if (fieldIndex < 0)
            {
                myLogger.LogError("Table", "Field " + fieldName + " not found in " + sf.Filename);
                return false;
            }
            sf.StartEditingShapes(true, null);
            bool rtnval = sf.EditCellValue(fieldIndex, shapeIndex, value);
            // As in AddField, stopping runs before the cell result is checked, so a failed edit
            // still ends edit mode.
            return sf.StopEditingShapes(true, true, null) && rtnval;
        }

        /// <summary>
        /// reads a dBase file into a new Table; null when the file is missing
        /// </summary>
        public Table OpenTable(String dbfPath)
        {
            if (!File.Exists(dbfPath))
            {
                return null;
            }
            Table tbl = new Table(myLogger);
            // The DataTable is named after the file, e.g. "Subbasins" for "vector/Subbasins.dbf".
            tbl._rows = new DataTable(Path.GetFileNameWithoutExtension(dbfPath));
            using (DbfReader reader = new DbfReader(dbfPath, Encoding.UTF8))
            {
                foreach (DbfField field in reader.Fields)
                {
                    // Character maps to string and Date to DateTime; every other dBase type is
                    // read as double.
                    tbl._rows.Columns.Add(field.Name, field.FieldType == DbfType.Character ? typeof(string)
                        : field.FieldType == DbfType.Date ? typeof(DateTime) : typeof(double));
                }
                // Records flagged deleted are skipped, so NumRows counts live records only.
                while (reader.Read(out bool deleted))
                {
                    if (!deleted)
                    {
                        // Values are added in field order, which matches the column order above; a
                        // null field becomes DBNull.
                        tbl._rows.Rows.Add(reader.Fields.Select(f => f.Value == null ? DBNull.Value
                            : f.FieldType == DbfType.Character || f.FieldType == DbfType.Date ? f.Value : Convert.ToDouble(f.Value)).ToArray());
                    }
                }
            }
            return tbl;
        }

        /// <summary>
        /// the rows of a table opened with OpenTable, as a DataTable of their own
        /// </summary>
        public DataTable GetMapWindowTableAsDataTable(Table tbl)
        {
            // Copy gives a DataTable of its own, so edits to it leave tbl unchanged.
            return tbl._rows.Copy();
        }

        /// <summary>
        /// writes a DataTable to a dBase file: text columns as character fields, dates as date fields, the others as numbers
        /// </summary>
        public bool SaveDataTableAsDBF(DataTable dt, String dbfPath)
        {
            // A character field is as wide as the longest text in its column, at least 1: values
            // "ab" and "abcde" give width 5, and a table with no rows gives 1.
            DbfField[] fields = dt.Columns.Cast<DataColumn>().Select(c => c.DataType == typeof(string)
                ? new DbfCharacterField(c.ColumnName, Math.Max(1, dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[c]).Length).DefaultIfEmpty(1).Max()))
                : c.DataType == typeof(DateTime) ? new DbfDateField(c.ColumnName) : (DbfField)new DbfNumericDoubleField(c.ColumnName)).ToArray();
            using (DbfWriter writer = new DbfWriter(dbfPath, fields, Encoding.UTF8))
            {
                foreach (DataRow row in dt.Rows)
                {
                    for (int i = 0; i < fields.Length; i++)
                    {
                        object value = row[i];
                        // Values go by column position, which lines up with fields because both
                        // come from dt.Columns in order; DBNull is written as null.
                        writer.Fields[i].Value = value is DBNull ? null : fields[i] is DbfCharacterField ? Convert.ToString(value)
                            : fields[i] is DbfDateField ? value : (object)Convert.ToDouble(value);
                    }
                    writer.Write();
                }
            }
            // Only true is returned; a failure surfaces as an exception.
            return true;
        }
    }
}
