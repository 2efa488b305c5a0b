/*
 * Loads multilingual strings from the database into a process-wide cache and serves them by
 * resource ID and 1-based language number. The static constructor reads the language list, the
 * language count and all resource rows once. Later lookups go to the synchronized Hashtable, and
 * on a miss they query that single ID and store its array. All state is static, so CurrentLang is
 * shared by every caller.
 */
using System;
using System.Data;

namespace BranoRen
{
	/// <summary>
	/// 公共部分
	/// LangResource 的摘要说明。
	/// </summary>
	public class LangResource
	{
		/// <summary>
		/// 1-based language number. GetString(resID) subtracts 1 to index the per-resource array,
		/// so the default 1 selects slot 0.
		/// </summary>
		private static int _currentLang = 1; // 缺省1
		/// <summary>
		/// One row per language: column 0 holds lnflag and column 1 holds lndesc.
		/// </summary>
		private static string [,] _langType;
		private static int _langCount;
		
		/// <summary>
		/// Maps a resource ID to a string array of length _langCount, indexed by language number
		/// minus 1.
		/// </summary>
		private static System.Collections.Hashtable _langResource = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

		/// <summary>
		/// 静态构造函数 初始化语种信息
		/// </summary>
		static LangResource()
		{
			DataSet ds = DBClient.GetDBData("aspx_LangType");
			DataTable dt = ds.Tables[0];
			int type_Count = dt.Rows.Count;
			_langType = new string[type_Count,2];
			int i=0;
			foreach(DataRow row in dt.Rows)
			{
				// 0 语种ID 1 语种描述
				_langType[i,0] = row["lnflag"].ToString();
				_langType[i,1] = row["lndesc"].ToString();
				i++;
			}
			_langCount = Convert.ToInt16(DBClient.GetScalar("aspx_LangCount"));
			string [] array = new String[_langCount];
			ds = DBClient.GetDBData("aspx_LangResource");
			dt = ds.Tables[0];
			if (dt.Rows.Count > 0)
			{
				// Rows are grouped by lriden. The array fills until the next row's ID differs,
				// then it is stored and a fresh one is started. This relies on rows with the same
				// lriden being adjacent, since Hashtable.Add throws on a repeated key.
				int id = Convert.ToInt16(dt.Rows[0]["lriden"]);
				i = 0;
				while(i < dt.Rows.Count)
				{
					// lrlang is 1-based, so lrlang 2 goes to index 1.
					int lang = Convert.ToInt16(dt.Rows[i]["lrlang"]) - 1;
					array[lang] = dt.Rows[i]["lrmsge"].ToString();
					i ++;
					if (i < dt.Rows.Count)
					{
						if (id != Convert.ToInt16(dt.Rows[i]["lriden"]))
						{
							_langResource.Add(id,array);
							array = new String[_langCount];
							id = Convert.ToInt16(dt.Rows[i]["lriden"]);
						}
					}
					else
					{
						// The last group has no following row to trigger the store, so it is added
						// here.
						_langResource.Add(id,array);
					}
				}
			}
		}

		#region 公共属性

		/// <summary>
		/// 返回语种信息
		/// </summary>
		public static string [,] LangType
		{
			get{ 
				return _langType; 
			}
		}

		/// <summary>
		/// 当前语种
		/// </summary>
		public static int CurrentLang	
		{
			get{ 
				return _currentLang; 
			}

			set{
				_currentLang = value;
			}
		}

		#endregion



		#region 公共方法

		/// <summary>
		/// 获取指定语种的资源字符串
		/// </summary>
		/// <param name="langId"></param>
		/// <param name="resID"></param>
		/// <returns></returns>
		public static string GetString( int langId, int resID )
		{
			// langId is 1-based here, like CurrentLang.
			return GetResource(langId - 1, resID);
		}

		/// <summary>
		/// 获取资源字符串
		/// </summary>
		/// <param name="resID"></param>
		/// <returns></returns>
		public static string GetString( int resID )
		{
			return GetResource(_currentLang - 1, resID);
		}

		/// <summary>
		/// 获取资源字符数组
		/// </summary>
		/// <param name="resId"></param>
		/// <returns></returns>
		public static string [] GetStringArray( int resId )
		{
			return GetResourceArray(resId);
		}

		#endregion



		#region 内部代码

		private static string GetResource(int langId, int resID)
		{
			// Returned when the ID is neither cached nor found in the database.
			string retval = "??";
			if (_langResource.Contains(resID))
			{
				string [] resource = (string [])_langResource[resID];
				retval = resource[langId];
			}
			else
			{
				// Cache miss: fetch only this ID's rows, fill a full array for the cache, and pick
				// out the requested language along the way.
				string sql = "aspx_LangResource " + resID.ToString();
				DataSet ds = DBClient.GetDBData(sql);
				DataTable dt = ds.Tables[0];

				if (dt.Rows.Count > 0)
				{
					string [] strArray = new String[_langCount];
					foreach(DataRow row in dt.Rows)
					{
						int lang = Convert.ToInt16(row["lrlang"] );
						strArray[lang - 1] = row["lrmsge"].ToString();
						if (langId == lang - 1)
							retval = row["lrmsge"].ToString();
					}
					// Indexer assignment adds or replaces the entry, unlike Add in the
					// constructor.
					_langResource[resID] = strArray;
				}
			}
			return retval;
		}

		private static string [] GetResourceArray(int resID)
		{
			string [] retval = new String[_langCount];
			if (_langResource.Contains(resID))
			{
				// Copies the cached array, so the caller receives its own array rather than the
				// cached one.
				System.Array.Copy((string [])_langResource[resID],retval,_langCount);
			}
			 else
			{
				string sql = "aspx_LangResource " + resID.ToString();
				DataSet ds = DBClient.GetDBData(sql);
				DataTable dt = ds.Tables[0];

				if (dt.Rows.Count > 0)
				{
					foreach(DataRow row in dt.Rows)
					{
						int lang = Convert.ToInt16(row["lrlang"] );
						retval[lang - 1] = row["lrmsge"].ToString();
					}
					_langResource[resID] = retval;
				}
			}
		
			return retval;
		}


		#endregion



	}
}
