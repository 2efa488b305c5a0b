/*
 * Static helpers: loose equality and number-format checks, a SQL Server reader, array resize,
 * append and remove built on ExpandArray, directory creation for every missing ancestor, and
 * BinaryFormatter serialization. The DataSet serializers first pass the set through
 * ConvertDataSetDateTime. Each byte format is read back only by its matching deserializer:
 * SerializeDataSet and SerializeDataSetBig by DeserializeDataSet, and SerializeDataSet2 by
 * DeserializeDataSet2.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Runtime.Serialization.Formatters.Binary;
using CompressDataSet;
using System.Collections.Generic;


namespace BranoRen
{
    public class SysUtil
    {
        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private SysUtil()
        {
        }

        /// <summary>
        /// Returns 1 when both are the same reference, including both null; 0 when just one is null
        /// or the runtime types differ; and -1 when neither rule decides, leaving the caller to
        /// compare values further.
        /// </summary>
        public static int ObjEquals(object a, object b)
        {
            if (object.ReferenceEquals(a, b))
                return 1;

            if (a == null || b == null)
                return 0;

            if (!a.GetType().Equals(b.GetType()))
                return 0;

            return -1;
        }

        public static bool IsNumeric(string s)
        {
            // Allows surrounding spaces, an optional sign that may be followed by spaces, and
            // digits with at most one dot: "- 12.5" and "3." match, while ".5" and "1e3" do not.
            return Regex.IsMatch(s, @"^\s*[+-]?\s*\d+\.?\d*\s*$");
        }

        public static bool IsInt(string s)
        {
            return Regex.IsMatch(s, @"^\s*[+-]?\s*\d+\s*$");
        }

        public static IDataReader RunSql(string sql, IDataParameter[] sqlParams)
        {
            IDbConnection conn = new SqlConnection(DBClient.strConnection);
            conn.Open();
            IDbCommand cmd = new SqlCommand(sql);
            cmd.Connection = conn;
            cmd.CommandTimeout = 100;
            // sqlParams must not be null; pass an empty array when the query has none.
            foreach (IDataParameter idp in sqlParams)
                cmd.Parameters.Add(idp);
            // With CloseConnection, the connection opened above closes only when the caller closes
            // or disposes the returned reader.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        #region 数组及容器处理
        public static T[] ExpandArray<T>(T[] ary, int ext)
        {
            int newLen;
            // A null array counts as length zero, and a negative ext shrinks the result, e.g.
            // length 3 with ext -1 gives length 2.
            if (ary == null)
                newLen = ext;
            else
                newLen = ary.Length + ext;
            if (newLen < 0)
                throw new TigerException("Can't shrink array to negative size");

            T[] lRet = new T[newLen];
            if (ary != null)
            {
                if (ary.Length > 0)
                {
                    if (ary.Length <= newLen)
                        ary.CopyTo(lRet, 0);
                    else
                    {
                        // Shrinking case: only the first newLen elements fit, so they are copied
                        // one by one; when growing, new slots keep default(T).
                        for (int i = 0; i < newLen; i++)
                            lRet[i] = ary[i];
                    }
                }
            }
            return lRet;
        }

        public static T[] AddElementToArray<T>(T[] ary, T x)
        {
            T[] lRet = ExpandArray<T>(ary, 1);
            lRet[lRet.Length - 1] = x;
            return lRet;
        }

        public static T[] AddElementToArray<T>(T[] ary, T[] extra)
        {
            int extLen = extra.Length;
            T[] lRet = ExpandArray<T>(ary, extLen);
            // Fills the last extLen slots back to front: with ary length 2 and extra length 3, i=1
            // writes extra[2] to index 4 and i=3 writes extra[0] to index 2.
            for (int i = 1; i <= extLen; i++)
                lRet[lRet.Length - i] = extra[extra.Length - i];
            return lRet;
        }

        public static T[] RemoveElementAtArray<T>(T[] ary, int index)
        {
            // Null or empty input is returned as is instead of a new array.
            if (ary == null || ary.Length < 1)
                return ary;
            T[] lRet = new T[ary.Length - 1];
            int i = 0;
            // Copies the elements before index, then shifts the rest down by one: [a,b,c] with
            // index 1 gives [a,c].
            for (; i < index; ++i)
                lRet[i] = ary[i];
            for (i = index + 1; i < ary.Length; ++i)
                lRet[i - 1] = ary[i];
            return lRet;
        }
        #endregion


        #region 目录及文件IO

        /// <summary>
        /// 获取目录，不存在时逐级创建。
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static DirectoryInfo AcquireDir(string dirPath)
        {
            DirectoryInfo pDi = new DirectoryInfo(dirPath);
            InsureDirExists(pDi);
            return pDi;
        }

        public static void InsureDirExists(DirectoryInfo di)
        {
            Stack<DirectoryInfo> pStack = new Stack<DirectoryInfo>();
            // Climbs from the target through its parents, stacking each one that does not exist,
            // and stops at the first existing ancestor or at a null parent.
            while (di != null && !di.Exists)
            {
                pStack.Push(di);
                di = di.Parent;
            }
            // Popping creates the topmost missing directory first, so each Create runs after its
            // parent exists.
            while (pStack.Count > 0)
            {
                di = pStack.Pop();
                di.Create();
            }
        }

        public static DirectoryInfo AcquireDirOfFile(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // Creates the folder that would hold the file, not the file itself.
            InsureDirExists(fi.Directory);
            return fi.Directory;
        }

        #endregion


        #region 序列化反序列化
        public static byte[] SerializeObject(object obj)
        {
            System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, obj);
            byte[] buf = ms.GetBuffer();
            ms.Close();
            return buf;
        }

        public static T DeserializeObject<T>(byte[] data) where T : class
        {
            System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
            MemoryStream ms2 = new MemoryStream(data);
            T another = (T)formatter.Deserialize(ms2);
            ms2.Close();
            return another;
        }

        /// <summary>
        /// 将borland控件返回的“本地时间非精确型”转换为“非时区型”，
        /// 避免序列化传输后DataSet丢失“当地时间属性”
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        public static void ConvertDataSetDateTime<T>(ref T data) where T : DataSet
        {
            // Mutates the DataSet in place: only DateTime columns in UnspecifiedLocal mode switch
            // to Unspecified, which takes them out of the time-zone adjustment UnspecifiedLocal
            // applies when a DataSet is serialized.
            foreach (DataTable dt in data.Tables)
                foreach (DataColumn dtClm in dt.Columns)
                {
                    if (dtClm.DataType == typeof(System.DateTime) && dtClm.DateTimeMode == DataSetDateTime.UnspecifiedLocal)
                    {
                        dtClm.DateTimeMode = DataSetDateTime.Unspecified;
                    }
                }
        }

        public static byte[] SerializeDataSet(DataSet ds)
        {
            ConvertDataSetDateTime<DataSet>(ref ds);
            MemoryStream ms = new MemoryStream();
            // Sets the DataSet's own binary remoting format, which BinaryFormatter then uses; the
            // caller's DataSet keeps this setting afterwards.
            ds.RemotingFormat = SerializationFormat.Binary;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, ds);

            byte[] buf = ms.GetBuffer();
            ms.Close();
            return buf;
        }

        public static byte[] SerializeDataSetBig(DataSet ds)
        {
            ConvertDataSetDateTime<DataSet>(ref ds);
            MemoryStream ms = new MemoryStream();
            ds.RemotingFormat = SerializationFormat.Binary;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, ds);

            byte[] buf = ms.GetBuffer();
            ms.Close();
            return buf;
        }

        public static T DeserializeDataSet<T>(byte[] data) where T : DataSet
        {
            BinaryFormatter bf = new BinaryFormatter();

            MemoryStream ms2 = new MemoryStream(data);
            // format data from byte to DataSet DS2.
            T ds2 = (T)bf.Deserialize(ms2);
            ms2.Close();
            return ds2;
        }


        public static byte[] SerializeDataSet2(DataSet ds)
        {
            ConvertDataSetDateTime<DataSet>(ref ds);
            // Wraps the DataSet in DataSetSurrogate and serializes that wrapper, so only
            // DeserializeDataSet2 can read these bytes back.
            DataSetSurrogate myData = new DataSetSurrogate(ds);
            BinaryFormatter binForm = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream();
            binForm.Serialize(memStream, myData);
            byte[] buf = memStream.ToArray();
            return buf;
        }

        public static T DeserializeDataSet2<T>(byte[] data) where T : DataSet
        {
            BinaryFormatter binForm = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream(data);
            DataSetSurrogate myData2 = (DataSetSurrogate)binForm.Deserialize(memStream);
            // ConvertToDataSet rebuilds the DataSet, and the cast throws if it is not a T.
            T ds2 = (T)myData2.ConvertToDataSet();
            memStream.Close();
            return ds2;
        }
        #endregion



        public static void CloseStream(Stream sx)
        {
            if (sx == null)
                return;
            // Flushes a writable stream before closing, and swallows any exception from either
            // call, so this method never throws.
            try
            {
                if (sx.CanWrite)
                    sx.Flush();
                sx.Close();
            }
            catch (Exception)
            {
            }
        }

    }

}
