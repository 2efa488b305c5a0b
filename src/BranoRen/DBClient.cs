/*
 * Runs SQL text against SQL Server through static helpers, with a private constructor so the class
 * is never instantiated. GetDBData and the one-argument GetScalar use the connection string read
 * from appSettings under strConnection; the other overloads take one explicitly. Each call opens
 * its own SqlConnection inside a using block, so the connection is disposed when the call returns
 * or throws.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace BranoRen
{
    /// <summary>
    /// 数据访问：SQL Server 上执行语句与存储过程
    /// </summary>
    public sealed class DBClient
    {
        private DBClient()
        {
        }

        /// <summary>
        /// 缺省连接字符串，取自 appSettings 的 strConnection
        /// </summary>
        public static string strConnection
        {
            // Read on every access, so configuration changes are picked up; a missing key gives
            // null.
            get { return ConfigurationManager.AppSettings["strConnection"]; }
        }

        /// <summary>
        /// 执行语句，返回结果集
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataSet GetDBData(string sql)
        {
            using (SqlConnection conn = new SqlConnection(strConnection))
            {
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself, so no Open call is needed, and the
                // filled DataSet stays usable after the connection is disposed.
                new SqlDataAdapter(sql, conn).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 执行语句，返回第一行第一列
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object GetScalar(string sql)
        {
            // Passes no parameters and the default connection string.
            return GetScalar(sql, null, strConnection);
        }

        public static object GetScalar(string sql, IDataParameter[] sqlParams, string connectString)
        {
            using (SqlConnection conn = new SqlConnection(connectString))
            {
                SqlCommand cmd = new SqlCommand(sql, conn);
                // A null array means the command runs with no parameters.
                if (sqlParams != null)
                {
                    // Each item must be a SqlParameter, since the command's parameter collection
                    // rejects other IDataParameter types.
                    foreach (IDataParameter idp in sqlParams)
                        cmd.Parameters.Add(idp);
                }
                conn.Open();
                // Returns the first column of the first row, null when there are no rows and
                // DBNull.Value when that cell is NULL.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 执行语句，返回影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectString"></param>
        /// <returns></returns>
        public static int NonQuery(string sql, string connectString)
        {
            using (SqlConnection conn = new SqlConnection(connectString))
            {
                conn.Open();
                // The count is -1 for statements that change no rows, such as SELECT or DDL.
                return new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }
    }
}
