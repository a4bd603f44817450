// Stand-in for MapWinGIS, the GIS component the plug-in reads and writes shapefiles through.
// Written from its callers here, not from the maker's code: only the members they use.
// Shapefiles are read and written for real, on disk, through NetTopologySuite.IO.Esri.Shapefile;
// a shapefile is held in memory while open and written back whole when its edits are applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace MapWinGIS
{
    public enum tkCursor
    {
        crsrMapDefault,
        crsrWait
    }

    public enum ShpfileType
    {
        SHP_POINT,
        SHP_POLYLINE,
        SHP_POLYGON
    }

    public enum FieldType
    {
        STRING_FIELD,
        INTEGER_FIELD,
        DOUBLE_FIELD
    }

    /// <summary>
    /// an attribute field of a shapefile
    /// </summary>
    public class Field
    {
        public string Name { get; set; }
        public FieldType Type { get; set; }
        public int Width { get; set; }
        public int Precision { get; set; }
    }

    /// <summary>
    /// one shape, held as a NetTopologySuite geometry
    /// </summary>
    public class Shape
    {
        public Geometry Geometry { get; set; }
    }

    /// <summary>
    /// a shapefile on disk with its attribute table
    /// </summary>
    public class Shapefile
    {
        ShapeType _shapeType = ShapeType.Polygon;
        readonly List<Shape> _shapes = new List<Shape>();
        readonly List<Field> _fields = new List<Field>();
        readonly List<object[]> _rows = new List<object[]>();

        public string Filename { get; private set; }

        /// <summary>
        /// projection (WKT) written beside the shapefile as its .prj
        /// </summary>
        public string Projection { get; set; }

        public int NumShapes { get { return _shapes.Count; } }

        public int NumFields { get { return _fields.Count; } }

        /// <summary>
        /// creates an empty shapefile of that type and writes it to disk
        /// </summary>
        public bool CreateNew(string filename, ShpfileType shapefileType)
        {
            Filename = filename;
            _shapeType = shapefileType == ShpfileType.SHP_POLYGON ? ShapeType.Polygon
                : shapefileType == ShpfileType.SHP_POLYLINE ? ShapeType.PolyLine : ShapeType.Point;
            _shapes.Clear();
            _fields.Clear();
            _rows.Clear();
            return Save();
        }

        public bool Open(string filename, object cBack)
        {
            if (!File.Exists(filename))
            {
                return false;
            }
            Filename = filename;
            _shapes.Clear();
            _fields.Clear();
            _rows.Clear();
            using (var reader = EsriShapefile.OpenRead(filename))
            {
                _shapeType = reader.ShapeType;
                Projection = reader.Projection;
                foreach (DbfField dbf in reader.Fields)
                {
                    _fields.Add(new Field
                    {
                        Name = dbf.Name,
                        Type = dbf.FieldType == DbfType.Character ? FieldType.STRING_FIELD
                            : dbf.NumericScale > 0 ? FieldType.DOUBLE_FIELD : FieldType.INTEGER_FIELD,
                        Width = dbf.Length,
                        Precision = dbf.NumericScale
                    });
                }
                while (reader.Read(out bool deleted))
                {
                    if (deleted)
                    {
                        continue;
                    }
                    _shapes.Add(new Shape { Geometry = reader.Geometry });
                    _rows.Add(reader.Fields.Select(f => ReadValue(f.Value)).ToArray());
                }
            }
            return true;
        }

        public bool Close()
        {
            return true;
        }

        public Field get_Field(int fieldIndex)
        {
            return fieldIndex >= 0 && fieldIndex < _fields.Count ? _fields[fieldIndex] : null;
        }

        public Shape get_Shape(int shapeIndex)
        {
            return shapeIndex >= 0 && shapeIndex < _shapes.Count ? _shapes[shapeIndex] : null;
        }

        public object get_CellValue(int fieldIndex, int shapeIndex)
        {
            if (fieldIndex < 0 || fieldIndex >= _fields.Count || shapeIndex < 0 || shapeIndex >= _rows.Count)
            {
                return null;
            }
            return _rows[shapeIndex][fieldIndex];
        }

        public bool StartEditingShapes(bool startEditTable, object cBack)
        {
            return true;
        }

        /// <summary>
        /// inserts the shape at shapeIndex (or at the end when it is out of range), with empty attributes
        /// </summary>
        public bool EditInsertShape(Shape shape, ref int shapeIndex)
        {
            if (shapeIndex < 0 || shapeIndex > _shapes.Count)
            {
                shapeIndex = _shapes.Count;
            }
            _shapes.Insert(shapeIndex, shape);
            _rows.Insert(shapeIndex, new object[_fields.Count]);
            return true;
        }

        public bool EditCellValue(int fieldIndex, int shapeIndex, object newVal)
        {
            if (fieldIndex < 0 || fieldIndex >= _fields.Count || shapeIndex < 0 || shapeIndex >= _rows.Count)
            {
                return false;
            }
            _rows[shapeIndex][fieldIndex] = newVal;
            return true;
        }

        /// <summary>
        /// inserts the field at fieldIndex (or at the end when it is out of range), empty in every row
        /// </summary>
        public bool EditInsertField(Field newField, ref int fieldIndex, object cBack)
        {
            if (fieldIndex < 0 || fieldIndex > _fields.Count)
            {
                fieldIndex = _fields.Count;
            }
            _fields.Insert(fieldIndex, newField);
            for (int i = 0; i < _rows.Count; i++)
            {
                List<object> row = _rows[i].ToList();
                row.Insert(fieldIndex, null);
                _rows[i] = row.ToArray();
            }
            return true;
        }

        /// <summary>
        /// writes the shapes and attributes to disk when applyChanges is true
        /// </summary>
        public bool StopEditingShapes(bool applyChanges, bool stopEditTable, object cBack)
        {
            return !applyChanges || Save();
        }

        bool Save()
        {
            DbfField[] dbfFields = _fields.Select(ToDbfField).ToArray();
            var options = new ShapefileWriterOptions(_shapeType, dbfFields) { Projection = Projection };
            using (var writer = EsriShapefile.OpenWrite(Filename, options))
            {
                for (int i = 0; i < _shapes.Count; i++)
                {
                    writer.Geometry = _shapes[i].Geometry;
                    for (int f = 0; f < _fields.Count; f++)
                    {
                        writer.Fields[f].Value = WriteValue(_fields[f], _rows[i][f]);
                    }
                    writer.Write();
                }
            }
            return true;
        }

        static DbfField ToDbfField(Field field)
        {
            switch (field.Type)
            {
                case FieldType.STRING_FIELD:
                    return new DbfCharacterField(field.Name, field.Width);
                case FieldType.INTEGER_FIELD:
                    return new DbfNumericInt64Field(field.Name, field.Width);
                default:
                    return new DbfNumericDoubleField(field.Name, field.Width, field.Precision);
            }
        }

        static object WriteValue(Field field, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch (field.Type)
            {
                case FieldType.STRING_FIELD:
                    return Convert.ToString(value);
                case FieldType.INTEGER_FIELD:
                    return Convert.ToInt64(value);
                default:
                    return Convert.ToDouble(value);
            }
        }

        /// <summary>
        /// numbers read back as double, text as string
        /// </summary>
        static object ReadValue(object value)
        {
            return value is string || value == null ? value : (object)Convert.ToDouble(value);
        }
    }

    /// <summary>
    /// one break of a shapefile coloring scheme
    /// </summary>
    public class ShapefileColorBreak
    {
        public string Caption { get; set; }
        public object StartValue { get; set; }
        public object EndValue { get; set; }
        public uint StartColor { get; set; }
        public uint EndColor { get; set; }
    }

    /// <summary>
    /// coloring of a shapefile layer by the values of one field
    /// </summary>
    public class ShapefileColorScheme
    {
        public int FieldIndex { get; set; }

        public List<ShapefileColorBreak> Breaks { get; } = new List<ShapefileColorBreak>();

        public int Add(ShapefileColorBreak colorBreak)
        {
            Breaks.Add(colorBreak);
            return Breaks.Count - 1;
        }
    }
}
