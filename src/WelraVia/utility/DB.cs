using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace org.renlarex.utility
{
    /// <summary>
    /// the project's variable store: a DataSet saved as XML in the project folder, read back by later runs
    /// </summary>
    public class DB
    {
        BitFactory.Logging.Logger myLogger = null;
        string _dbPath;
        DataSet _dataSet = new DataSet("threeMRA");
        DataTable _variables;

        public DB(string projectPath, BitFactory.Logging.Logger aLogger)
        {
            myLogger = aLogger;
            _dbPath = projectPath + Path.DirectorySeparatorChar + threeMRAGlobals.DBPath;

            _variables = _dataSet.Tables.Add("StdVariable");
            foreach (string column in new[] { "Category", "TableName", "Name", "Idx", "Value" })
            {
                _variables.Columns.Add(column, typeof(string));
            }
            if (File.Exists(_dbPath))
            {
                _dataSet.ReadXml(_dbPath);
            }
        }

        /// <summary>
        /// the name of a use case in the project catalog
        /// </summary>
        public string getConstructedUCName(string useCaseNumber)
        {
            return "UC" + useCaseNumber;
        }

        /// <summary>
        /// stores a single value under its index; replaces the variable's earlier values
        /// </summary>
        public bool addOrUpdateSingleDimStdVariable(string category, string tableName, string variableName, string index, string value)
        {
            return saveVariable(category, tableName, variableName, new[] { new[] { index, value } });
        }

        /// <summary>
        /// stores each row's last column as a value, indexed by its leading columns (after index, when given);
        /// rows left null are not values, and a later row updates an earlier one of the same index;
        /// replaces the variable's earlier values
        /// </summary>
        public bool addOrUpdateMulitDimStdVariable(string category, string tableName, string variableName, string index, String[,] values)
        {
            int last = values.GetUpperBound(1);
            var rows = new List<string[]>();
            for (int i = 0; i <= values.GetUpperBound(0); i++)
            {
                if (values[i, last] == null)
                {
                    continue;
                }
                IEnumerable<string> lead = Enumerable.Range(0, last).Select(j => values[i, j]);
                if (!String.IsNullOrEmpty(index))
                {
                    lead = new[] { index }.Concat(lead);
                }
                rows.Add(new[] { String.Join(",", lead), values[i, last] });
            }
            return saveVariable(category, tableName, variableName, rows);
        }

        /// <summary>
        /// the stored values of a variable, by index
        /// </summary>
        public Dictionary<string, string> getStdVariableValues(string category, string tableName, string variableName)
        {
            return findRows(category, tableName, variableName).ToDictionary(r => (string)r["Idx"], r => (string)r["Value"]);
        }

        IEnumerable<DataRow> findRows(string category, string tableName, string variableName)
        {
            return _variables.Rows.Cast<DataRow>().Where(r => (string)r["Category"] == category
                && (string)r["TableName"] == tableName && (string)r["Name"] == variableName).ToList();
        }

        bool saveVariable(string category, string tableName, string variableName, IEnumerable<string[]> rows)
        {
            try
            {
                foreach (DataRow old in findRows(category, tableName, variableName))
                {
                    _variables.Rows.Remove(old);
                }
                foreach (string[] row in rows.GroupBy(r => r[0]).Select(g => g.Last()))
                {
                    _variables.Rows.Add(category, tableName, variableName, row[0], row[1]);
                }
                _dataSet.WriteXml(_dbPath);
                return true;
            }
            catch (Exception ex)
            {
                myLogger.LogError("DB", "Could not save " + variableName + " to " + _dbPath + ": " + ex.Message);
                return false;
            }
        }
    }
}
