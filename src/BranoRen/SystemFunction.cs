/*
 * Static helpers for an ASP.NET application: value checks and conversions, date formatting and
 * week-of-month numbering, string splitting, file and URL checks, a cache-table writer, a
 * DataSet-to-ADO-recordset XML converter, mail sending, event logging, InfoPath XML output, image
 * resizing, client IP helpers and DataSet expression stripping. Several helpers build on each
 * other: FormatDate uses Right, SendMail splits address lists with SplitString, the configuration
 * flags use IsBoolean, ResizeImage sizes through GetNewSize, and IsLocalMachine compares addresses
 * through ConvertIP2Int. ConvertDStoRS drives four private steps that must write to one
 * XmlTextWriter in a fixed order. ClearDataSetExpression and AddDataSetExpression form a pair that
 * shares a hashtable keyed "table__column". Many members read HttpContext.Current or
 * ConfigurationManager.AppSettings, so they need a live request or the right configuration keys.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Collections.Generic;
using System.Net.Mail;
namespace BranoRen
{
    /// <summary>
    /// Holds no state; every member except the empty constructor is static.
    /// </summary>
    public sealed class SystemFunction
    {
        public SystemFunction()
        {

        }
        /// <summary>
        /// 判断是否是数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumeric(Object value)
        {
            // Null is rejected here because value.ToString() below would otherwise throw.
            if (value == null)
            {
                return false;
            }
            else
            {
               // Optional sign, one or more digits, then an optional dot followed by at least one
               // digit: "-12.5" and "+3" match, while "12.", ".5", "1e3" and " 1" do not. Only '.'
               // is accepted as the decimal mark, whatever the culture.
               return  Regex.IsMatch(value.ToString(), @"^[-+]?\d+(\.\d+)?$");                
            }
        }
        /// <summary>
        /// 判断是否是整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInteger(Object value)
        {
            if (value == null)
            {
                return false;
            }
            else
            {
                try
                {
                    // Convert.ToInt32 parses strings with the current culture and rounds boxed
                    // doubles, so the string "12.5" fails but the double 12.5 passes. Overflow
                    // such as "3000000000" also ends in the catch.
                    Convert.ToInt32(value);
                    return true;
                }
                catch
                {
                    // The bare catch turns any conversion failure, including overflow or an
                    // invalid cast, into false.
                    return false;
                }
            }
        }
        /// <summary>
        /// 将16进制转换成10进制
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static int HexToDecimal(string hex)
        {
            // HexNumber accepts digits and a-f/A-F but no "0x" prefix: "ff" gives 255, and
            // "FFFFFFFF" gives -1 because the bits are read as a signed int. Invalid text throws
            // FormatException.
            return int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }
        /// <summary>
        /// 将10进制转换成16进制
        /// </summary>
        /// <param name="dec"></param>
        /// <returns></returns>
        public static string DecimalToHex(int dec)
        {
            // Uppercase with no padding or prefix: 255 gives "FF", 10 gives "A", and -1 gives
            // "FFFFFFFF", so HexToDecimal reverses it.
            return dec.ToString("X");
        }
        /// <summary>
        /// 判断是否是日期
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDate(Object value)
        {
            if (value == null)
            {
                return false;
            }
            else
            {
                try
                {
                    // Parsing uses the current thread culture, so the same text can pass on one
                    // server and fail on another; only FormatException becomes false.
                    DateTime.Parse(value.ToString());
                    return true;
                }
                catch (System.FormatException)
                {
                    return false;
                }
            }

        }
        /// <summary>
        /// 判断是否是布尔值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBoolean(Object value)
        {
            if (value == null)
            {
                return false;
            }
            else
            {
                try
                {
                    // Boolean.Parse ignores case and surrounding white space, so "TRUE" and "
                    // false " pass, while "1", "yes" and "" fail.
                    Boolean.Parse(value.ToString());
                    return true;
                }
                catch (System.FormatException)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 根据日期生成存储过程中的日期语句
        /// </summary>
        /// <returns></returns>
        public static string SqlDateFormat(DateTime d)
        {

            // Parts are not zero-padded: month 3 and day 5 produce "Y-3-5", the same shape that
            // SaveCacheTable writes for DateTime columns.
            return d.Year + "-" + d.Month + "-" + d.Day;
        }
        /// <summary>
        /// 格式化日期数据
        /// </summary>
        /// <returns></returns>
        public static string FormatDate(DateTime d)
        {
            // Adding 100 and keeping the last two digits pads the month and day: month 3 becomes
            // "103", and Right(..., 2) gives "03". The culture argument only affects how the
            // numbers are formatted.
            return string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0}/{1}/{2}", d.Year, Right((100 + d.Month).ToString(), 2), Right((100 + d.Day).ToString(), 2));
        }
        /// <summary>
        /// 日期时间转字符串 
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string DateTimeFormat(DateTime d)
        {
            // The date part follows the thread culture, while hour and minute are unpadded, so
            // 9:05 is written as "9:5".
            return d.ToShortDateString() + " " + d.Hour + ":" + d.Minute;
        }
        /// <summary>
        /// 判断指定的URL是否正确
        /// </summary>
        /// <param name="psUrl">URL字符串</param>
        /// <returns></returns>
        public static bool IsConnected(string psUrl, ref string psErrMessage)
        {
            // Returns true only for a 200 response. psErrMessage is written only when an exception
            // occurs and is left as passed in otherwise.
            bool IsT = false;
            try
            {
                HttpWebRequest myHttpWR = (HttpWebRequest)WebRequest.Create(psUrl);
                // GetResponse throws WebException for error statuses such as 404 or 500, so those
                // usually reach the first catch with the server's message rather than the else
                // branch.
                HttpWebResponse myHttpWP = (HttpWebResponse)myHttpWR.GetResponse();
                if (myHttpWP.StatusCode == HttpStatusCode.OK)
                    IsT = true;
                else
                    IsT = false;
                // Closing the response releases the underlying connection before the result is
                // returned.
                myHttpWP.Close();
                return IsT;
            }
            catch (WebException wee)
            {
                psErrMessage = wee.Message;
                return false;
            }
            catch (Exception e)
            {
                psErrMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="psDir">文件夹目录</param>
        public static void CreateFolder(string psDir)
        {
            // CreateDirectory also creates any missing parent folders in psDir.
            if (!Directory.Exists(psDir))
                Directory.CreateDirectory(psDir);
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="psFile"></param>
        /// <returns></returns>
        public static bool DiskFileExists(string psFile)
        {

            // File.Exists returns false for directories, null or invalid paths, and files the
            // process cannot see.
            if (File.Exists(psFile))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据URL判断文件是否存在
        /// </summary>
        /// <param name="psURLfile">URL文件路径</param>
        /// <returns></returns>
        public static bool URLFileExists(string psURLfile)
        {
            try
            {
                // MapPath turns an application-relative or virtual path into a physical one; any
                // failure, such as no current HttpContext or a path outside the application, is
                // reported as false by the catch.
                string URLFile = System.Web.HttpContext.Current.Server.MapPath(psURLfile);
                if (File.Exists(URLFile))
                    return true;
                return false;

            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// 装载数据 
        /// </summary>
        /// <returns></returns>
        public static DataSet LoadData(string psPath)
        {
            DataSet l_sds = new DataSet();
            // ReadXml uses a schema embedded in the file or infers one from the elements; a
            // missing or malformed file throws to the caller.
            l_sds.ReadXml(psPath);
            return l_sds;
        }


        #region 通过迭代控件树,返回指定
        /// <summary>
        /// 通过迭代控件树,返回指定
        /// </summary>
        /// <param name="parentControl"></param>
        /// <param name="controlID"></param>
        /// <returns></returns>
        public static System.Web.UI.Control GetControl(System.Web.UI.Control parentControl, string controlID)
        {
            // Get a reference to the control
            System.Web.UI.Control tgtControl = parentControl.FindControl(controlID);
            // FindControl only searches the naming container of parentControl, so a miss falls
            // through to a depth-first walk of every child, with each child again trying
            // FindControl first.
            if (tgtControl != null)
                return tgtControl;
            // Walk through all child controls searching for Control
            for (int i = 0; i < parentControl.Controls.Count; i++)
            {
                // The first match in child order wins and stops the loop; tgtControl stays null
                // when no branch finds the ID.
                System.Web.UI.Control childControl = parentControl.Controls[i];
                // Recursively search the next level of child controls
                tgtControl = GetControl(childControl, controlID);

                // Found it, let's exit
                if (tgtControl != null)
                    break;
            }


            // Not found, return reference to control
            return tgtControl;
        }
        #endregion

        /// <summary>
        /// 分隔字符串
        /// </summary>
        /// <param name="sourceSt"></param>
        /// <returns></returns>
        public static string[] SplitString(string sourceSt)
        {
            // Semicolon is the default separator, matching how SendMail separates address lists.
            return SplitString(sourceSt, ";");
        }

        /// <summary>
        /// add for Split a string with a \ / , . : | - *
        /// </summary>
        /// <param name="sourceSt"></param>
        /// <returns></returns>
        /// 
        public static string[] SplitString(string sourceSt, string splitstr)
        {
            // Regex.Escape makes the separator literal, so "." or "|" split on that character and
            // are not treated as regex metacharacters.
            Regex regex = new Regex(Regex.Escape(splitstr));//定义一个Regex对象实例 
            // Null input yields null rather than an empty array; callers that loop over the result
            // must check for it.
            if (sourceSt == null) return null;
            // One trailing separator is dropped after trimming, so "a;b; " becomes "a;b" and
            // splits into ["a","b"]; "a;;" becomes "a;" and yields ["a",""]. White space is
            // trimmed only in this case.
            if (sourceSt.Trim().EndsWith(splitstr))
            {
                sourceSt = sourceSt.Trim().Substring(0,sourceSt.Trim().Length-1);
            };
            string[] returnStr;
            // With no separator present, the whole string is returned as a single element, so ""
            // gives [""].
            if (regex.IsMatch(sourceSt))
            {
                returnStr = regex.Split(sourceSt);
            }
            else
            {
                returnStr = new string[1];
                returnStr[0] = sourceSt;
            }
            return returnStr;
        }

        /// <summary>
        /// 将一个DataTable存到缓存表中,
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static int SaveCacheTable(DataTable dataTable)
        {
            // A null dsConfig makes GetConnectString fall back to DBClient.strConnection.
            return SaveCacheTable(dataTable, null);

        }
        /// <summary>
        /// 获取启用的链接字符串
        /// </summary>
        /// <param name="dsConfig"></param>
        /// <returns></returns>
        protected static string GetConnectString(string dsConfig)
        {
            // The string is resolved in order: an AppSettings entry named dsConfig; otherwise
            // dsConfig itself when it contains "server" in any case (for example
            // "Server=host;Database=db"); otherwise DBClient.strConnection.
            string connectString = string.Empty;
            if (!string.IsNullOrEmpty(dsConfig))
            {
                if (System.Configuration.ConfigurationManager.AppSettings[dsConfig] != null)
                    connectString = System.Configuration.ConfigurationManager.AppSettings[dsConfig];
            }
            // An AppSettings entry whose value is empty also falls through to the later choices.
            if (connectString.Length == 0)
            {
                if (dsConfig != null && dsConfig.ToLower().Contains("server"))
                {
                    connectString = dsConfig;
                }
                else
                {
                    connectString = DBClient.strConnection;
                }
            }
            return connectString;
        }

        /// <summary>
        /// Reserves one identity from the database, then writes every row of dataTable as an insert
        /// into sycchd tagged with that identity, with columns mapped by position to cdfil0, cdfil1
        /// and so on. It returns the identity so the caller can refer to the stored rows.
        /// </summary>
        public static int SaveCacheTable(DataTable dataTable, string dsConfig)
        {
            //create new Identity ,save table really,return a identity to mark this record

            string identity;
            

            int columnCount;
            string columnText;
            string connectString;
            connectString = GetConnectString(dsConfig);

            // The identity comes from DBClient.GetScalar("ASP_getcacheId", null, ...) and is kept
            // as text for the SQL and converted back to int at the end; a non-integer result makes
            // that conversion throw.
            identity = DBClient.GetScalar("ASP_getcacheId", null, connectString).ToString();
            StringBuilder strTextInsertCol = new StringBuilder();

             

            // For an empty table, no insert is sent, but the identity is still reserved and
            // returned.
            if (dataTable.Rows.Count > 0)
            {
                columnCount = dataTable.Columns.Count;//Count Of columns in Table 

                //Add identity and text to new table

                columnText = "insert sycchd (cdiden";

                // For three columns, the prefix becomes "insert sycchd (cdiden, cdfil0, cdfil1,
                // cdfil2) values (" followed by the identity.
                for (int i = 0; i < columnCount; i++)
                {
                    columnText = columnText + ", cdfil" + i.ToString().Trim();
                }
                columnText = columnText + ") values (" + identity;

                foreach (DataRow drTemp in dataTable.Rows)
                {
                    // Each row repeats the full prefix, and all statements are joined without
                    // separators into one text that is sent in a single NonQuery call.
                    strTextInsertCol.Append(columnText);
                    foreach (DataColumn dc in dataTable.Columns)
                    {
                        // Non-null DateTime values are stored as Y-M-D text with the time dropped;
                        // a DBNull in a DateTime column goes to the else branch and becomes an
                        // empty string.
                        if (dc.DataType == typeof(DateTime) && !(drTemp[dc] is DBNull))
                        {
                            DateTime dt = Convert.ToDateTime(drTemp[dc]);
                            string strDate = dt.Year + "-" + dt.Month + "-" + dt.Day;
                            strTextInsertCol.Append(",N'" +strDate + "'");
                        }
                        else
                        {
                            // Every other value, including DBNull which prints as "", is written
                            // as an N'...' literal with single quotes doubled, so O'Neil becomes
                            // N'O''Neil'.
                            strTextInsertCol.Append(",N'" + drTemp[dc].ToString().Replace("'", "''") + "'");
                        }
                    }
                    strTextInsertCol.Append(")");
                }
                DBClient.NonQuery(strTextInsertCol.ToString(), connectString);
            }

            return Convert.ToInt32(identity);
        }


        /// <summary>
        /// make a table for cache
        /// </summary>
        /// <returns></returns>
        public static DataTable MakeCacheTable(int columnCount)
        {
            // Builds a table of string columns named dc0, dc1 and so on; a columnCount of 0 yields
            // a table with no columns, and a negative count throws when the array is created.
            DataTable dataTable = new DataTable();
            DataColumn[] dc = new DataColumn[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                dc[i] = new DataColumn("dc" + i.ToString().Trim());
                dc[i].DataType = System.Type.GetType("System.String");
                dataTable.Columns.Add(dc[i]);
            }
            return dataTable;
        }

        /// <summary>
        /// 一个不比日期格式地区相关的解析方法,
        /// 不管用户基于什么样的日期格式,此方法都能正确解析
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        public static DateTime GetDate(string dateString)
        {
            // A fixed zh-CN culture, created with user overrides off, makes parsing independent of
            // the server's thread culture.
            CultureInfo provider = new CultureInfo("zh-CN", false);
            return Convert.ToDateTime(dateString, provider);
        }

        public static DateTime GetLocalDate(string dateString)
        {
            // Unlike GetDate, this parses with whatever culture the current thread uses; InitDate
            // uses it with a fixed year-month-day literal.
            return Convert.ToDateTime(dateString, System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        public static DateTime InitDate()
        {
            return GetLocalDate("1980-1-1");
        }


        /// <summary>
        /// A string function that extracts a specific number of 
        /// characters from a string (starting from left).
        /// </summary>
        /// <param name="s">Required. The string to take characters from</param>
        /// <param name="length">Required. The number of characters to extract</param>
        /// <returns>A string that contains a specific number of characters from the left side of a string</returns>
        public static string Left(string s, int length)
        {
            // Null returns an empty string, and a length beyond the string returns the whole
            // string: Left("hello", 2) is "he", and Left("abc", 5) is "abc".
            if (s == null)
            {
                return string.Empty;
            }
            int len = (s.Length < length) ? s.Length : length;

            char[] chars = new char[len];

            int i = 0;
            for (; i < len; i ++)
            {
                chars[i]=s[i];
            }
            string result = new string(chars);
            return result;
        }

        /// <summary>
        /// A string function that extracts a specific number of
        /// characters from a string (starting from right).
        /// </summary>
        /// <param name="s">Required. The string to take characters from</param>
        /// <param name="length">Required. The number of characters to extract</param>
        /// <returns>A string that contains a specific number of characters from the right side of a string</returns>
        public static string Right(string s, int length)
        {
            if (s == null)
            {
                return string.Empty;
            }
            // The count is capped at the string length, and start points at the first kept
            // character: Right("103", 2) has len 2 and start 1, giving "03".
            int len = (s.Length < length) ? s.Length : length;

            char[] chars = new char[len];

            int i = 0,start=s.Length-len;

            // start walks to the end of s while i fills chars from index 0.
            for (; start < s.Length; start++)
            {
                chars[i] = s[start];
                i++;
            }
            string result = new string(chars);
            return result;
        }

        #region 将Dataset转成ADO Recordset格式
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="xslfile"></param>
        /// <returns></returns>
        public static string ConvertDStoRS(System.Data.DataSet ds, string dbname, string xslfile)
        {
            try
            {


                StringWriter wrt = new System.IO.StringWriter();
                MemoryStream BaseMs;

                //Create the xmlTextWriter.
                XmlTextWriter writer = new XmlTextWriter(wrt);

                //Call the subroutines to complete various tasks.
                WriteADONamespaces(ref writer); // Open xml element and add the reqd namespaces.
                WriteSchemaElement(ds, dbname, ref writer);	// Write the Schema part eg. columninfo etc...
                BaseMs = TransformData(ds, xslfile); // Write the data part using an xml doc.
                HackADOXML(ref writer, BaseMs); // Write the final part of the ado xml doc to make 2.1 version xml
                writer.Flush();
                writer.Close();
                return wrt.ToString();
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message.
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// Write Namespaces , reqd to make the ADO XML readble 
        /// </summary>
        private static void WriteADONamespaces(ref XmlTextWriter writer)
        {
            // Write the initial tag
            writer.WriteStartElement("", "xml", "");
            // Declaring the s, dt, rs and z prefixes on the root lets later elements that use the
            // same namespace URIs be written with those prefixes and no repeated declarations.
            writer.WriteAttributeString("xmlns", "s", null, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            writer.WriteAttributeString("xmlns", "dt", null, "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
            writer.WriteAttributeString("xmlns", "rs", null, "urn:schemas-microsoft-com:rowset");
            writer.WriteAttributeString("xmlns", "z", null, "#RowsetSchema");
            writer.Flush();
        }
        /// <summary>
        /// Write the Schema tag...similar to the schema xml generated for adoxml
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="writer"></param>
        private static void WriteSchemaElement(System.Data.DataSet ds, string dbname, ref XmlTextWriter writer) 
        {
            //This code first calls WriteStartElement to begin the xml Schema tag.
            writer.WriteStartElement("s", "Schema", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            // The id RowsetSchema is the name that the z prefix points to ("#RowsetSchema") in the
            // declarations on the root.
            writer.WriteAttributeString("id", "RowsetSchema");

            //<s:ElementType name="row" content="eltOnly" rs:updatable="true">
            writer.WriteStartElement("s", "ElementType", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            writer.WriteAttributeString("name", "", "row");
            writer.WriteAttributeString("content", "", "eltOnly");
            // Marks the row type as updatable in the rs namespace.
            writer.WriteAttributeString("rs", "updatable", "urn:schemas-microsoft-com:rowset", "true");

            //Function call to Write the Schema
            WriteSchema(ds, dbname, ref writer);


            //Close the Open Tags
            writer.WriteFullEndElement();
            // The two full end elements close ElementType first, then Schema, so the schema block
            // is complete before the row data is appended.
            writer.WriteFullEndElement();

            writer.Flush();
        }
        /// <summary>
        /// Function to write the Schema element
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="dbname"></param>
        /// <param name="writer"></param>
        private static void WriteSchema(System.Data.DataSet ds, string dbname, ref XmlTextWriter writer)
        {
            // rs:number is the column ordinal starting at 1, in column order of the first table.
            int icount = 1;

            //Since each col will now become an attrib, map it as such
            foreach (System.Data.DataColumn dc in ds.Tables[0].Columns)
            {
                // This changes the caller's DataSet: with attribute mapping, the WriteXml in
                // TransformData emits each column as an attribute of the row element, which the
                // row copying in HackADOXML expects.
                dc.ColumnMapping = System.Data.MappingType.Attribute;

                //<s:AttributeType name="cyear" rs:number="1" rs:baseCatalog="adotest" rs:baseTable="users" rs:keycolumn="false" rs:autoincrement="false">

                writer.WriteStartElement("s", "AttributeType", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
                writer.WriteAttributeString("name", "", dc.ToString());

                writer.WriteAttributeString("rs", "number", "urn:schemas-microsoft-com:rowset", icount.ToString());
                writer.WriteAttributeString("rs", "baseCatalog", "urn:schemas-microsoft-com:rowset", dbname);
                writer.WriteAttributeString("rs", "baseTable", "urn:schemas-microsoft-com:rowset", dc.Table.TableName);
                // Unique and AutoIncrement are written with bool.ToString, so the values are
                // "True" or "False".
                writer.WriteAttributeString("rs", "keycolumn", "urn:schemas-microsoft-com:rowset", dc.Unique.ToString());
                writer.WriteAttributeString("rs", "autoincrement", "urn:schemas-microsoft-com:rowset", dc.AutoIncrement.ToString());

                //write the datatype nodes
                //<s:datatype dt:type="string" dt:maxLength="4"/> 
                writer.WriteStartElement("s", "datatype", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
                writer.WriteAttributeString("dt", "type", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", GetDatatype(dc.DataType.ToString()));
                // MaxLength is -1 for columns with no length set, including non-string columns.
                writer.WriteAttributeString("dt", "maxlength", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", dc.MaxLength.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                icount++;
            }

        }
        /// <summary>
        /// Returns a datatype as per the datatype needed for Microsoft ADO. 
        /// </summary>
        /// <param name="dtype"></param>
        /// <returns></returns>
        private static String GetDatatype(String dtype)
        {
            // Only Int32 and DateTime get their own ADO type names; every other type, such as
            // System.Decimal or System.Boolean, is declared as "string".
            string constype = String.Empty;
            switch (dtype)
            {
                case "System.Int32":
                    constype = "int";
                    break;
                case "System.DateTime":
                    constype = "dateTime";
                    break;
                default:
                    constype = "string";
                    break;
            }
            return constype;
        }
        /// <summary>
        /// Function to perform the transform of Dataset to ADO-optimized XML
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private static MemoryStream TransformData(System.Data.DataSet ds, string xslfile)
        {
            MemoryStream BaseMs = new MemoryStream();
            MemoryStream Ms1 = new MemoryStream();

            // IgnoreSchema writes only the data, so the stylesheet sees the row elements with the
            // column attributes set up by WriteSchema.
            ds.WriteXml(BaseMs, System.Data.XmlWriteMode.IgnoreSchema);

            //Take the data written above and then Transform
            BaseMs.Position = 0;

            // The stylesheet is loaded from xslfile on every call.
            System.Xml.Xsl.XslTransform xslT = new System.Xml.Xsl.XslTransform();

            xslT.Load(xslfile);

            XmlTextReader tr = new XmlTextReader(BaseMs);
            XPathDocument xpd = new XPathDocument(tr);
            XPathNavigator xpn = xpd.CreateNavigator();
            XsltArgumentList xsltArg = new XsltArgumentList();
            // The stylesheet receives the first table's name as the parameter "tablename" in the
            // empty namespace.
            xsltArg.AddParam("tablename", "", ds.Tables[0].TableName);
            // The output stays in Ms1, positioned at its end; HackADOXML rewinds it before
            // reading.
            xslT.Transform(xpn, xsltArg, Ms1);

            //Release Objects
            BaseMs = null;
            xslT = null;
            xpd = null;
            xpn = null;
            return Ms1;
        }
        /// <summary>
        /// Used to add the xml:space="preserve" , reqd to pull it into a ado recordset.
        /// </summary>
        /// <param name="wrt"></param>
        /// <param name="ADOXmlStream"></param>
        /// <returns></returns>
        private static void HackADOXML(ref XmlTextWriter wrt, MemoryStream ADOXmlStream)
        {
            // Rewinding is needed because TransformData leaves the stream positioned after the
            // written output.
            ADOXmlStream.Position = 0;
            XmlTextReader xmlR = new System.Xml.XmlTextReader(ADOXmlStream);
            MemoryStream msA = new System.IO.MemoryStream();
            // MoveToContent skips the XML declaration and leading white space so the loop starts
            // on the first element.
            xmlR.MoveToContent();
            while (xmlR.ReadState != System.Xml.ReadState.EndOfFile)
            {
                // An s:Schema element in the transform output is copied whole, with its subtree,
                // through WriteNode.
                if (xmlR.Name == "s:Schema")
                {
                    //Write Schema Node
                    wrt.WriteNode(xmlR, false);
                    wrt.Flush();
                }
                else if (xmlR.Name == "z:row" && xmlR.NodeType == XmlNodeType.Element)
                {
                    //Write the start of Data block
                    wrt.WriteStartElement("z", "row", "#RowsetSchema");

                    //Get To First Attribute in This Tag
                    xmlR.MoveToFirstAttribute();

                    //write
                    wrt.WriteAttributes(xmlR, false);
                    wrt.Flush();
                }
                else if (xmlR.Name == "z:row" && xmlR.NodeType == XmlNodeType.EndElement)
                {
                    //Write the data block End tag
                    wrt.WriteEndElement();
                    wrt.Flush();
                }
                else if (xmlR.Name == "rs:data" && xmlR.NodeType == XmlNodeType.Element)
                {
                    // The rs:data start and end tags are mirrored so the copied rows sit inside
                    // the data block.
                    wrt.WriteStartElement("rs", "data", "urn:schemas-microsoft-com:rowset");
                    wrt.Flush();
                }
                else if (xmlR.Name == "rs:data" && xmlR.NodeType == XmlNodeType.EndElement)
                {
                    wrt.WriteEndElement();
                    wrt.Flush();
                }
                xmlR.Read();
            }
            // Closes the root element opened in WriteADONamespaces; the schema elements were
            // already closed by WriteSchemaElement.
            wrt.WriteEndElement();
            wrt.Flush();
        }
        #endregion




        public static void SendMail(string from, string to, string cc, string subject, string body)
        {
            // Routes to the ten-argument overload with no bcc or attachments, the fixed user
            // "mailuser" and domain "maildomain", and the password from AppSettings
            // "SmtpPassword"; the server comes from AppSettings "SmtpServer".
            SendMail(from, to, cc, null, subject, body, null, "mailuser", ConfigurationManager.AppSettings["SmtpPassword"],"maildomain");
        }

        public static void SendMail(string from, string to, string cc, string subject, string body,string user,string password,string domain)
        {
            // An empty bcc and no attachments, with the SmtpServer setting as host; a missing
            // SmtpServer key throws NullReferenceException at ToString.
            SendMail(from, to, cc, string.Empty, subject, body, null, ConfigurationManager.AppSettings["SmtpServer"].ToString(), user, password, domain);
        }
        public static void SendMail(string from, string to, string cc, string bcc, string subject, string body)
        {
            SendMail(from, to, cc, bcc, subject, body, null);
        }

        public static void SendMail(string from, string to, string cc, string bcc, string subject, string body, string[] attatchFilesPath)
        {
            // Empty user, password and domain mean no credentials are set on the SmtpClient.
            SendMail(from, to, cc, bcc, subject, body, attatchFilesPath,
                 ConfigurationManager.AppSettings["SmtpServer"].ToString(), string.Empty, string.Empty, string.Empty);
        }

        public static void SendMail(string from, string to, string cc, string bcc, string subject, string body, string[] attatchFilesPath, string user, string password, string domain)
        {
            SendMail(from, to, cc, bcc, subject, body, attatchFilesPath,
                  ConfigurationManager.AppSettings["SmtpServer"].ToString(), user, password, domain);
        }

        /// <summary>
        /// Builds and sends one HTML message. Address lists are ";"-separated strings split with
        /// SplitString; from and to are required, while cc, bcc and attachments are optional.
        /// </summary>
        public static void SendMail(string from, string to, string cc, string bcc, string subject, string body, string[] attatchFilesPath, string mailServer, string user, string password, string domain)
        {
            SmtpClient smtp = new SmtpClient();
            smtp.Host = mailServer;

            // Credentials are attached only when a user name is given; otherwise the SmtpClient
            // keeps its default, anonymous behaviour.
            if (!string.IsNullOrEmpty(user))
            {
                System.Net.NetworkCredential nc = new System.Net.NetworkCredential();
                nc.UserName = user;
                nc.Password = password;
                nc.Domain = domain;
                smtp.Credentials = nc;
            }

            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            // from is trimmed; an empty or malformed address makes MailAddress throw before
            // anything is sent.
            System.Net.Mail.MailAddress fromAddress = new System.Net.Mail.MailAddress(from.Trim());

            msg.From = fromAddress;
            // For "a@x; b@y;", the trailing ";" is dropped and the parts " b@y" and "a@x" are
            // trimmed before being added; blank parts are skipped.
            string[] toAddresses = SplitString(to, ";");
            foreach (string ems in toAddresses)
            {
                if (ems.Trim().Length > 0)
                {
                    msg.To.Add(ems.Trim());
                }
            }

            // cc and bcc are split the same way but only when non-empty.
            if (!string.IsNullOrEmpty(cc))
            {
                string[] ccAddresses = SplitString(cc, ";");
                foreach (string ems in ccAddresses)
                {
                    if (ems.Trim().Length > 0)
                        msg.CC.Add(ems.Trim());
                }
            }

            if (!string.IsNullOrEmpty(bcc))
            {
                string[] bccAddresses = SplitString(bcc, ";");
                foreach (string ems in bccAddresses)
                {
                    if (ems.Trim().Length > 0)
                    {
                        msg.Bcc.Add(ems.Trim());
                    }
                }
            }
            // The body is sent as UTF-8 and always marked as HTML, so plain text with line breaks
            // is shown without them.
            msg.BodyEncoding = Encoding.UTF8;
            msg.IsBodyHtml = true;

            //add for mail's attactement
            if (attatchFilesPath != null)
            {
                // Blank paths are skipped; each remaining path is opened as a file attachment when
                // the Attachment is created.
                foreach (string file in attatchFilesPath)
                {
                    if (file.Trim().Length > 0)
                    {
                        Attachment at = new Attachment(file);
                        msg.Attachments.Add(at);
                    }
                }
            }

            msg.Subject = subject;
            msg.Body = body;
           
            try
            {
                smtp.Send(msg);                
            }
            catch (Exception e)
            {
                // The message is prefixed without a separator, giving for example "Send Mail
                // ErrorFailure sending mail."; the original exception is not kept.
                throw new Exception("Send Mail Error" + e.Message);
            }
            finally
            {
                smtp = null;
                msg = null;
            }

        }

        /// <summary>
        /// 写腳本給系統
        /// </summary>
        /// <param name="message"></param>
        public static void WritetoEventLog(string message)
        {
            // The one-argument form always logs the entry as an Error.
            WritetoEventLog(message, EventLogEntryType.Error);
        }


        /// <summary>
        /// Entries go under the fixed source ".Net Runtime"; if that source were not registered,
        /// WriteEntry would try to register it, which needs registry rights.
        /// </summary>
        public static void WritetoEventLog(string message, EventLogEntryType type)
        {

            // Write to the event log.
            EventLog.WriteEntry(".Net Runtime", message, type);
        }




        /// <summary>
        /// 判定是否是在全球产品部做开发测试
        /// </summary>
        /// <returns></returns>
        public static bool IsGlobalWeb()
        {
            // A missing key or a value that IsBoolean rejects leaves the result false, so only
            // "true" in any case turns the flag on.
            bool isGlobal = false;

            if (ConfigurationManager.AppSettings["GlobalWeb"] != null)
            {
                if (IsBoolean(ConfigurationManager.AppSettings["GlobalWeb"]))
                {
                    isGlobal = Boolean.Parse(ConfigurationManager.AppSettings["GlobalWeb"].ToUpper());
                }
            }
            return isGlobal;
        }

        /// <summary>
        /// 判定是否是在全球物流 产品部做开发测试
        /// </summary>
        /// <returns></returns>
        public static bool isGlobalLinePlan()
        {
            // Same rule as IsGlobalWeb, but reads the isGlobalLinePlan key.
            bool isGlobal = false;

            if (ConfigurationManager.AppSettings["isGlobalLinePlan"] != null)
            {
                if (IsBoolean(ConfigurationManager.AppSettings["isGlobalLinePlan"]))
                {
                    isGlobal = Boolean.Parse(ConfigurationManager.AppSettings["isGlobalLinePlan"].ToUpper());
                }
            }
            return isGlobal;
        }

        public static string PercentFomat
        {
            get
            {
                // A configured value replaces the default composite format.
                if (ConfigurationManager.AppSettings["PercentFomat"] != null)
                {
                    return ConfigurationManager.AppSettings["PercentFomat"];
                }
                else
                {
                    // "{0:#%}" multiplies by 100 and rounds with no decimals: 0.256 formats as
                    // "26%", and 0 formats as "%" because '#' drops a zero.
                    return "{0:#%}";
                }
            }
        }

        public static string RequestHeader()
        {
            return  "http://" + System.Web.HttpContext.Current.Request.Url.Authority
                    + System.Web.HttpContext.Current.Request.ApplicationPath + "/";
            
        }

        public static string ImageUrlHeader
        {
            get {
                // The id query value is left open for the caller to append.
                return RequestHeader() + "Control/GioImage.aspx?id=";
            }           

        }
 
        public static void OutputInfopathXML(string filePath, string version,
            string url, Hashtable namespaces, Hashtable parameters, Stream output)
        {
            // Supplies a fixed productVersion and otherwise passes every argument through.
            OutputInfopathXML(filePath, version, "11.0.6565", url,namespaces, parameters, output);
        }
        public static void OutputInfopathXML(string filePath, string version, string productVersion,
            string url, Hashtable namespaces, Hashtable parameters, Stream output)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;
            doc.Load(filePath);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // Only top-level nodes are checked, and the first mso-infoPathSolution processing
            // instruction has its data replaced; if none exists, the header is left as it is.
            XmlNode mn = doc.FirstChild;
            while (mn != null)
            {
                if (mn.Name == "mso-infoPathSolution")
                {
                    mn.Value = "solutionVersion=\""
                        + version
                        + "\"  productVersion=\"" + productVersion + "\" PIVersion=\"1.0.0.0\" href=\"" + url + "\"";
                    break;
                }
                mn = mn.NextSibling;
            }

            // namespaces maps prefix to URI so the XPath keys in parameters can use prefixes.
            // Hashtable returns Keys and Values in matching order, which keeps keys[i] paired with
            // arrayValues[i]; keys and values must be strings, or CopyTo into string[] throws.
            if (namespaces != null && namespaces.Count > 0)
            {
                string[] keys = new string[namespaces.Keys.Count];
                namespaces.Keys.CopyTo(keys, 0);

                string[] arrayValues = new string[namespaces.Values.Count];
                namespaces.Values.CopyTo(arrayValues, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    ns.AddNamespace(keys[i], arrayValues[i]);
                }
            }

            if (parameters != null && parameters.Count > 0)
            {
                string[] keys = new string[parameters.Keys.Count];
                parameters.Keys.CopyTo(keys, 0);

                string[] arrayValues = new string[parameters.Values.Count];
                parameters.Values.CopyTo(arrayValues, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    // Each parameter key is an XPath expression; only the first matching node gets
                    // the value as InnerText, and paths that match nothing are ignored.
                    XmlNode mnData = doc.SelectSingleNode(keys[i], ns);
                    if (mnData != null)
                    {
                        mnData.InnerText = arrayValues[i];
                    }
                }
            }

            // The document is written to output, and the stream is left open for the caller.
            doc.Save(output);
        }

        public static string EnCryptString(string value)
        {
            // Sets PublicKey and Modulus on a NorroTro from fixed values and encodes the trimmed
            // input; a null value throws at Trim.
            string E = "3533";
            string N = "11413";

            NorroTro ts = new NorroTro();
            ts.PublicKey = Convert.ToInt32(E);
            ts.Modulus = Convert.ToInt32(N);
            string result=ts.Encode(value.Trim());
            return result;
        }



        public static string DeCryptString(string code)
        {
            // Uses the same Modulus value as EnCryptString together with a PrivateKey, and passes
            // code to Decode without trimming.
            string N = "11413";
            string D = "6597";

            NorroTro ts = new NorroTro();
            ts.PrivateKey=Convert.ToInt32(D);
            ts.Modulus = Convert.ToInt32(N);
            string result = ts.Decode(code);
            return result;
        }


        public static string[] GetCollectionKeys(System.Collections.IDictionary coll)
        {
            // Keys are copied into a string array, so a dictionary with non-string keys throws
            // InvalidCastException.
            string[] retobject2 = new string[coll.Keys.Count];
            coll.Keys.CopyTo(retobject2, 0);
            return retobject2;
        }

        public static object[] GetCollectionValues(System.Collections.IDictionary coll)
        {
            // Values are copied in the dictionary's own enumeration order.
            object[] retobject2 = new object[coll.Values.Count];
            coll.Values.CopyTo(retobject2, 0);
            return retobject2;
        }

        /// <summary>
        /// A week span returned by GetMonthWeeks, with FromDate and ToDate as the Sunday and
        /// Saturday that bound it.
        /// </summary>
        public struct MonthWeek
        {
            public DateTime FromDate;
            public DateTime ToDate;

            public MonthWeek(DateTime fr, DateTime to)
            {
                FromDate = fr;
                ToDate = to;
            }
        }
        /// <summary>
        /// 计算日期在本月的第几周
        /// </summary>
        /// <param name="d"></param>
        /// <returns>返回周次</returns>
        public static int GetDateInMonthWeek(DateTime d)
        {
            //本月第一天
            int month = d.Month;
            // Weeks run Sunday to Saturday (DayOfWeek Sunday is 0). A leading partial week counts
            // as week 1 only when the month starts on Sunday through Wednesday; otherwise its days
            // get 0. Example: a month starting Friday (5) has its first Saturday on day 2, so days
            // 1-2 give 0 and days 3-9 give 1.
            int year = d.Year;

            DateTime firstDayInMonth = new DateTime(year, month, 1);
            DateTime lastDayInMonth = firstDayInMonth.AddMonths(1).AddDays(-1);
            int firstDayofWeek = (int)firstDayInMonth.DayOfWeek;
            int lastDayofWeek = (int)lastDayInMonth.DayOfWeek;

            // 7 minus the weekday of the 1st is the day number of the first Saturday: 7 when the
            // 1st is Sunday, and 4 when it is Wednesday.
            int fFirstRestCount = 7 - firstDayofWeek;
            DateTime firstLastDayInWeekOne = new DateTime(year, month, fFirstRestCount);
            DateTime firstLastDayInWeekTwo = firstLastDayInWeekOne.AddDays(7);
            DateTime firstLastDayInWeekThree = firstLastDayInWeekTwo.AddDays(7);
            DateTime firstLastDayInWeekFour = firstLastDayInWeekThree.AddDays(7);
            DateTime firstLastDayInWeekFive = firstLastDayInWeekFour.AddDays(7);
            // The boundaries are midnight values, and d is compared as a full DateTime, time
            // included.
            int retValue = 0;
            if (d >= firstDayInMonth && d <= firstLastDayInWeekOne)
            {
                //第一周
                if (firstDayofWeek <= 3)
                {
                    retValue = 1;
                }
                else
                {
                    retValue = 0;
                }
            }
            else if (d > firstLastDayInWeekOne && d <= firstLastDayInWeekTwo)
            {
                if (firstDayofWeek <= 3)
                {
                    retValue = 2;
                }
                else
                {
                    retValue = 1;
                }
            }
            else if (d > firstLastDayInWeekTwo && d <= firstLastDayInWeekThree)
            {
                if (firstDayofWeek <= 3)
                {
                    retValue = 3;
                }
                else
                {
                    retValue = 2;
                }
            }
            else if (d > firstLastDayInWeekThree && d <= firstLastDayInWeekFour)
            {
                // From the fourth week on, when no more than 7 days remain until month end, the
                // number depends on whether the month ends on Wednesday or later (lastDayofWeek >=
                // 3) instead of on the first week.
                if ((lastDayInMonth - d).Days > 7)
                {
                    if (firstDayofWeek <= 3)
                    {
                        retValue = 4;
                    }
                    else
                    {
                        retValue = 3;
                    }
                }
                else
                {
                    if (lastDayofWeek >= 3)
                    {
                        retValue = 4;
                    }
                    else
                    {
                        retValue = 3;
                    }
                }
            }
            else if (d > firstLastDayInWeekFour && d <= firstLastDayInWeekFive)
            {
                if ((lastDayInMonth - d).Days > 7)
                {
                    if (firstDayofWeek <= 3)
                    {
                        retValue = 5;
                    }
                    else
                    {
                        retValue = 4;
                    }

                }
                else
                {
                    if (lastDayofWeek >= 3)
                    {
                        retValue = 5;
                    }
                    else
                    {
                        retValue = 4;
                    }
                }
            }
            else
            {
                // Dates after the fifth Saturday boundary give 6, or 5 when the month ends before
                // Wednesday and no more than 7 days remain.
                if ((lastDayInMonth - d).Days > 7)
                {
                    retValue = 6;
                }
                else
                {
                    if (lastDayofWeek >= 3)
                    {
                        retValue = 6;
                    }
                    else
                    {
                        retValue = 5;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Lists the Sunday-to-Saturday spans numbered by GetDateInMonthWeek. Example for a 31-day
        /// month starting Wednesday: the week ending on day 4 (starting three days before the 1st),
        /// then days 5-11, 12-18 and 19-25, and finally day 26 through the Saturday after month
        /// end, because day 31 is a Friday.
        /// </summary>
        public static List<MonthWeek> GetMonthWeeks(DateTime d)
        {
            //本月第一天
            int month = d.Month;
            int year = d.Year;

            DateTime firstDayInMonth = new DateTime(year, month, 1);
            DateTime lastDayInMonth = firstDayInMonth.AddMonths(1).AddDays(-1);
            int firstDayofWeek = (int)firstDayInMonth.DayOfWeek;
            int lastDayofWeek = (int)lastDayInMonth.DayOfWeek;

            int fFirstRestCount = 7 - firstDayofWeek;


            List<MonthWeek> monthWeek = new List<MonthWeek>();
            DateTime fromDate = firstDayInMonth;
            DateTime toDate = new DateTime(year, month, fFirstRestCount);
            // The leading partial week is included only when the month starts Sunday through
            // Wednesday, and its FromDate may fall in the previous month.
            if (firstDayofWeek <= 3)
            {
                fromDate = toDate.AddDays(-6);
                monthWeek.Add(new MonthWeek(fromDate,toDate));
            }

            // Adds up to four more full weeks, stopping before any week whose Saturday reaches or
            // passes the last day.
            for (int i = 2; i < 6; i++)
            {
                fromDate = toDate.AddDays(1);
                toDate = toDate.AddDays(7);

                if (toDate >= lastDayInMonth)
                {
                    break;
                }
                monthWeek.Add(new MonthWeek(fromDate, toDate));
            }
            // The final week, which may end in the next month, is included only when the month
            // ends on Wednesday or later.
            if (lastDayofWeek >= 3)
            {
                monthWeek.Add(new MonthWeek(fromDate, toDate));
            }
            return monthWeek;
        }

        /// <summary>
        /// 转成EXCEL或PS的方格标记例如AZ
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static String GetWords2(int num)
        {
            // Shifts num so that 1 maps to "A": GetWords2(1) calls GetWords(66), giving "A";
            // GetWords2(27) gives "AA"; GetWords2(52) gives "AZ".
            return GetWords(num + 65);
        }

        /// <summary>
        /// 转成R1C1标记例如AZ
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static String GetWords3(int num)
        {
            // GetWords3(n) is GetWords(n + 1), so its first accepted value is 65, which gives "A".
            return GetWords(num + 1);
        }



        public static String GetWords(int num)
        {
            int baseChar;
            int multi;
            // multi is num - 66, so 66 gives "A" and anything below 66 throws.
            baseChar = num - 65;
            multi = baseChar - 1;
            if (multi < 0)
            {
                throw new Exception("invalid parameter");
            }

            List<String> chars = new List<String>();
            // Bijective base 26, where every letter after the first borrows one: multi 51 gives
            // 'Z' (51 % 26 = 25) and leaves 1, which then becomes 0, giving 'A', so the result is
            // "AZ".
            do
            {
                if (chars.Count > 0)
                    multi--;
                chars.Insert(0, ((char)(multi % 26 + 65)).ToString());
                multi = (multi - multi % 26) / 26;
            } while (multi > 0);
            return string.Join(string.Empty, chars.ToArray());
        }
        #region ResizeImage
        /// <summary>
        /// Resize Image
        /// </summary>
        /// <param name="img">source image</param>
        /// <param name="_thumbnailWidth">destination width of image</param>
        /// <param name="_thumbnailHeight">destination height of image</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image img, int _thumbnailWidth, int _thumbnailHeight)
        {
            Image imgTmp = null;
            // A Metafile is first rasterised at its own size onto a 32-bit ARGB bitmap, so the
            // later drawing works on pixels.
            if (img is System.Drawing.Imaging.Metafile)
            {
                System.Drawing.Imaging.Metafile metafile = (System.Drawing.Imaging.Metafile)img;
                Bitmap bmp = new Bitmap(metafile.Width, metafile.Height, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(bmp);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(metafile, 0, 0, metafile.Width, metafile.Height);
                g.Dispose();
                bmp.MakeTransparent(Color.Transparent);
                imgTmp = bmp;
            }
            else
            {
                imgTmp = img;
            }
            ImageFormat imgFormat = imgTmp.RawFormat;

            int thumbnailWidth = _thumbnailWidth;
            int thumbnailHeight = _thumbnailHeight;

            // A zero or negative target dimension is replaced by the source dimension.
            if (thumbnailWidth <= 0) thumbnailWidth = imgTmp.Width;
            if (thumbnailHeight <= 0) thumbnailHeight = img.Height;

            // newSize fits the source inside the target box keeping its aspect ratio; the canvas
            // keeps the full target size, and the image is centred. Example: 400x200 into 100x100
            // gives 100x50 drawn at (0, 25).
            System.Drawing.Size newSize = SystemFunction.GetNewSize(thumbnailWidth, thumbnailHeight, imgTmp.Width, imgTmp.Height);
            // A new 32bpp ARGB bitmap starts fully transparent, so margins around the centred
            // image stay transparent.
            System.Drawing.Bitmap pical = new Bitmap(thumbnailWidth, thumbnailHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g2 = Graphics.FromImage(pical);
            g2.CompositingQuality = CompositingQuality.HighQuality;
            g2.SmoothingMode = SmoothingMode.HighQuality;
            g2.InterpolationMode = InterpolationMode.HighQualityBicubic;
            
            g2.DrawImage(imgTmp, new Rectangle((thumbnailWidth - newSize.Width) / 2, (thumbnailHeight - newSize.Height) / 2, newSize.Width, newSize.Height)
                , 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
            g2.Dispose();

            pical.MakeTransparent(Color.Transparent);
            // The caller owns the returned bitmap; the source image is not disposed here.
            return pical;
        }

        public static System.Drawing.Size GetNewSize(int maxWidth, int maxHeight, int width, int height)
        {
            double newWidth = 0d;
            double newHeight = 0d;
            double orgWidth = Convert.ToDouble(width);
            double orgHeight = Convert.ToDouble(height);
            double destWidth = Convert.ToDouble(maxWidth);
            double destHeight = Convert.ToDouble(maxHeight);

            // Images smaller than the box in both dimensions keep their size and are never
            // enlarged; a dimension equal to the box goes on to scaling.
            if (orgWidth < destWidth && orgHeight < destHeight)
            {
                newWidth = orgWidth;
                newHeight = orgHeight;
            }
            else if ((orgWidth / orgHeight) > (destWidth / destHeight))
            {
                newWidth = maxWidth;
                newHeight = newWidth * orgHeight / orgWidth;
            }
            else
            {
                newHeight = maxHeight;
                newWidth = newHeight * orgWidth / orgHeight;
            }
            return new Size(Convert.ToInt32(newWidth), Convert.ToInt32(newHeight));
        }
        #endregion


        /// <summary>
        /// 判定是否是在中国客户端的电脑上
        /// </summary>
        /// <returns></returns>
        public static bool IsLocalMachine
        {
            get
            {
                string ip = HttpContext.Current.Request.UserHostAddress;
                bool retValue = false;
                // Addresses starting "10." or "127." count as local without further checks.
                if (ip.StartsWith("10."))
                {
                    retValue = true;
                }
                else if (ip.StartsWith("127."))
                {
                    retValue = true;
                }

                if (!retValue)
                {
                    // Otherwise the numeric form of the address is checked against two fixed
                    // inclusive ranges; an address that is not four dotted parts, such as IPv6,
                    // converts to 0 and is outside both.
                    long IPF1 = ConvertIP2Int("203.0.113.96");
                    long IPT1 = ConvertIP2Int("203.0.113.112");
                    long IPF2 = ConvertIP2Int("203.0.113.32");
                    long IPT2 = ConvertIP2Int("203.0.113.48");
                    long IP = ConvertIP2Int(ip); //客户端IP
                    retValue = ((IP >= IPF1 && IP <= IPT1) || (IP >= IPF2 && IP <= IPT2));
                }
            
                return retValue;
            }
        }


        public static string BrowsingIP
        {
            get
            {
                // Prefers the X-Forwarded-For header, then REMOTE_ADDR, then UserHostAddress; the
                // header can hold a comma-separated chain, which is returned as is.
                string sIP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (sIP == null || sIP == "")
                {
                    sIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (sIP == null || sIP == "")
                {
                    sIP = HttpContext.Current.Request.UserHostAddress;
                }
                return sIP;
            }
        }

        public static long ConvertIP2Int(string ip)
        {
            long retValue = 0;
            // Splitting on '.' expects exactly four parts; any other count returns 0.
            string[] items = ip.Split(".".ToCharArray());//分组
            if (items != null && items.Length == 4)
            {
                retValue = (Convert.ToInt64(items[0]) * 16777216) + (Convert.ToInt64(items[1]) * 65536) + (Convert.ToInt64(items[2]) * 256) + (Convert.ToInt64(items[3]));
            }
            return retValue;
        }


        /// <summary>
        /// 清空DataSet中表格的Expression信息，用于表格客户端数据同步操作
        /// </summary>
        /// <param name="top50DS"></param>
        /// <returns></returns>
        public static System.Collections.Hashtable ClearDataSetExpression(DataSet top50DS, string excludeTableNames)
        {
            // Stores each removed column expression under "tableName__columnName" so
            // AddDataSetExpression can restore it later with the same exclusion string.
            Hashtable retTable = new Hashtable();
            int count = top50DS.Tables.Count;
            for (int i = 0; i < count; i++)
            {
                DataTable headerTable = top50DS.Tables[i];
                string tableName = headerTable.TableName;

                // This is a substring test on one string, so a table is skipped when its name
                // appears anywhere in excludeTableNames; "Line" is skipped by "Lines,Header". A
                // null string throws.
                if (excludeTableNames.Contains(tableName))
                {
                    continue;
                }
                int columnCount = headerTable.Columns.Count;
                for (int ii = 0; ii < columnCount; ii++)
                {
                    if (headerTable.Columns[ii].Expression != string.Empty)
                    {
                        retTable.Add(tableName + "__" + headerTable.Columns[ii].ColumnName, headerTable.Columns[ii].Expression);
                        // After the expression is cleared, the column becomes a plain writable
                        // column that accepts nulls, so values can be written into it directly.
                        headerTable.Columns[ii].Expression = string.Empty;
                        headerTable.Columns[ii].AllowDBNull = true;
                        headerTable.Columns[ii].ReadOnly = false;

                    }
                }


            }
            return retTable;
        }

        /// <summary>
        /// 为数据集添加相应的Expression的公式
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="expressionKey"></param>
        public static void AddDataSetExpression(DataSet ds, Hashtable expressionKey, string excludeTableNames)
        {

            int count = ds.Tables.Count;
            for (int i = 0; i < count; i++)
            {
                DataTable headerTable = ds.Tables[i];
                string tableName = headerTable.TableName;

                int columnCount = headerTable.Columns.Count;

                // Uses the same substring exclusion as ClearDataSetExpression, so both calls need
                // the same string for the keys to line up.
                if (excludeTableNames.Contains(tableName))
                {
                    continue;
                }
                for (int ii = 0; ii < columnCount; ii++)
                {
                    string searchKey = tableName + "__" + headerTable.Columns[ii].ColumnName;
                    // Only columns with a saved "table__column" entry get an expression back;
                    // other columns are left unchanged.
                    if (expressionKey.Contains(searchKey))
                    {

                        // The stored value is cast to string, so the hashtable must hold the
                        // strings saved by ClearDataSetExpression.
                        headerTable.Columns[ii].Expression = (string)expressionKey[searchKey];
                    }
                }


            }

        }



        /// <summary>
        /// 
        /// </summary>
        /// <param name="shtml"></param>
        /// <returns></returns>
        public static string CompressString(string shtml)
        {
            //去除标签之间的空格 
            shtml = Regex.Replace(shtml, @">\s+?<", @"><");
            //去除换行符
            shtml = Regex.Replace(shtml, @"\r\n\s*", "  ");
            //去除注释 
            shtml = Regex.Replace(shtml, @"<!--.*?-->", "");
            //去除多余空白 
            shtml = Regex.Replace(shtml, "<body([\\s|\\S]*?)>([\\s|\\S]*?)</body>", "<body $1>$2</body>", RegexOptions.IgnoreCase);
            //最后返回处理后的html字符串
            return shtml;
        }

 


    }
}
