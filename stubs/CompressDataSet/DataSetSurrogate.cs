// Stand-in for the outside CompressDataSet library, which no registry serves: a small working
// replacement written from its callers in src/BranoRen/Common.cs (SysUtil.SerializeDataSet2 and
// DeserializeDataSet2). It carries a DataSet's tables, their typed columns and their rows through
// BinaryFormatter as plain arrays.
using System;
using System.Data;

namespace CompressDataSet
{
    /// <summary>
    /// Serializable copy of a DataSet: table names, column names and types, row values.
    /// </summary>
    [Serializable]
    public class DataSetSurrogate
    {
        private string _dataSetName;
        private string[] _tableNames;
        private string[][] _columnNames;
        private string[][] _columnTypes;
        private object[][][] _rows;

        public DataSetSurrogate(DataSet ds)
        {
            int count = ds.Tables.Count;
            _dataSetName = ds.DataSetName;
            _tableNames = new string[count];
            _columnNames = new string[count][];
            _columnTypes = new string[count][];
            _rows = new object[count][][];
            for (int t = 0; t < count; t++)
            {
                DataTable dt = ds.Tables[t];
                _tableNames[t] = dt.TableName;
                _columnNames[t] = new string[dt.Columns.Count];
                _columnTypes[t] = new string[dt.Columns.Count];
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    _columnNames[t][c] = dt.Columns[c].ColumnName;
                    _columnTypes[t][c] = dt.Columns[c].DataType.AssemblyQualifiedName;
                }
                _rows[t] = new object[dt.Rows.Count][];
                for (int r = 0; r < dt.Rows.Count; r++)
                    _rows[t][r] = dt.Rows[r].ItemArray;
            }
        }

        /// <summary>
        /// Builds the DataSet again from the carried tables.
        /// </summary>
        public DataSet ConvertToDataSet()
        {
            DataSet ds = new DataSet(_dataSetName);
            for (int t = 0; t < _tableNames.Length; t++)
            {
                DataTable dt = ds.Tables.Add(_tableNames[t]);
                for (int c = 0; c < _columnNames[t].Length; c++)
                    dt.Columns.Add(_columnNames[t][c], Type.GetType(_columnTypes[t][c]));
                foreach (object[] values in _rows[t])
                    dt.Rows.Add(values);
            }
            // Every row comes back Unchanged here, unlike the library's surrogate, which keeps
            // each row's state.
            ds.AcceptChanges();
            return ds;
        }
    }
}
