/*
 * Abstract base for leveled logging. Each public write checks a per-severity flag, then opens a
 * writer from the subclass, writes one entry and closes it. Subclasses supply OpenWriter and may
 * return null to drop the entry; CloseWriter can also be overridden. Writes lock the instance, so
 * open, write and close run one at a time per logger. Error entries are built by ParseErr from the
 * exception chain.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security;
using System.Runtime;

using BranoRen;

namespace BranoRen.Log
{
	/// <summary>
	/// 目的：运行记录类。可以派生以使用不同记录输出目标。
	/// </summary>
	public abstract class AbsLog : TigerLog
	{
		/// <summary>
		/// 默认构建函数
		/// </summary>
		public AbsLog()
		{
			// All four severities are recorded until RecordLevel changes them.
			_recordInfo=true;
			_recordDebug=true;
			_recordWarning=true;
			_recordErr=true;
		}

		/// <summary>
		/// 指定记录级别
		/// </summary>
		/// <param name="info">记录信息，一般在用户控制台查看</param>
		/// <param name="debug">记录调试信息</param>
		/// <param name="warning">记录警告</param>
		/// <param name="err">记录错误</param>
		public void RecordLevel(bool info,bool debug,bool warning, bool err)
		{
			_recordInfo=info;
			_recordDebug=debug;
			_recordWarning=warning;
			_recordErr=err;
		}

		/// <summary>
		/// 写入指定级别的信息
		/// </summary>
		/// <param name="msg">信息字符串</param>
		public void WriteInfo(string msg)
		{
			// Plain messages default to Info severity.
			WriteInfo(TigerLogInfoSeverity.Info, msg);
		}
		public void WriteInfo(string msg, params object[] paramList)
		{
			WriteInfo(TigerLogInfoSeverity.Info, msg, paramList);
		}
		public void WriteInfo(TigerLogInfoSeverity sev, string msg)
		{
            // Skipped entries never reach OpenWriter, so no file is opened or rotated for them.
            if (!NeedRecord(sev)) return;

			// Holding the lock across open, write and close keeps concurrent entries from
			// interleaving on the writer.
			lock (this)
			{
				TextWriter w =  OpenWriter(sev);
				if (w != null)
				{
					w.WriteLine(msg);
					CloseWriter(w);											
				}
			}
		}
		public void WriteInfo(TigerLogInfoSeverity sev, string msg, params object[] paramList)
		{
            if (!NeedRecord(sev)) return;

			lock (this)
			{
				TextWriter w =  OpenWriter(sev);
				if (w != null)
				{
					// msg is a composite format string; for example, "{0} rows" with 5 gives "5
					// rows".
					w.WriteLine(String.Format(msg,paramList));
					CloseWriter(w);				
				}
			}
		}

		/// <summary>
		/// 写入错误记录。与调用堆栈跟踪信息写在一起
		/// </summary>
		/// <param name="ex">异常对象</param>
		public void WriteErr(Exception ex)
		{
			// Errors bypass NeedRecord and read the Err flag directly.
			if (!_recordErr) return;

			lock (this)
			{
				TextWriter w =  OpenWriter(TigerLogInfoSeverity.Err);
				if (w != null)
				{
					w.Write(ParseErr(ex));
					CloseWriter(w);
				}
			}
		}

		/// <summary>
		/// 关闭记录
		/// </summary>
		protected virtual void CloseWriter(TextWriter w) 
		{
			// Flush before Close so buffered text reaches the target. This is only reached when
			// OpenWriter returned a non-null writer.
			w.Flush();
			w.Close();
		}
		


		/// <summary>
		/// 打开写入流
		/// </summary>
		/// <param name="sev">信息级别</param>
		/// <returns>写入流。null表示不需要记录</returns>
		protected abstract TextWriter OpenWriter(TigerLogInfoSeverity sev);


		/// <summary>
		/// 转换错误信息
		/// </summary>
		/// <param name="ex">异常对象</param>
		/// <returns></returns>
		protected string ParseErr(Exception ex)
		{
			StringBuilder builder=new StringBuilder(1024);
			Exception oneEx=ex;
			// Walks from the outer exception through each InnerException, writing one line per
			// level as [Source]:Message. ExternalException types also get their ErrorCode
			// appended.
			while (oneEx!=null)
			{
				if (oneEx is System.Runtime.InteropServices.ExternalException)
				{
					System.Runtime.InteropServices.ExternalException ecomEx=(System.Runtime.InteropServices.ExternalException)oneEx;
					builder.AppendFormat("[{0}]:{1}({2})\r\n",ecomEx.Source,ecomEx.Message,ecomEx.ErrorCode);
				}
				else
				{
					builder.AppendFormat("[{0}]:{1}\r\n",oneEx.Source,oneEx.Message);
				}

				oneEx=oneEx.InnerException;
			}

			//为了显示详细的加载组建方面的异常
			Type t=typeof(System.Reflection.ReflectionTypeLoadException);
			// Loader exceptions are listed only when the outermost exception is a
			// ReflectionTypeLoadException or a subclass; inner exceptions are not checked.
			if ( ex.GetType().Equals(t) || ex.GetType().IsSubclassOf(t))
			{
				System.Reflection.ReflectionTypeLoadException rtle=(System.Reflection.ReflectionTypeLoadException)ex;
				foreach (Exception reasonEx in rtle.LoaderExceptions) 
				{
					builder.AppendFormat("[{0}]:{1}\r\n",reasonEx.Source,reasonEx.Message);
				}
			}

			// The stack trace is that of the outermost exception and is included only while Debug
			// recording is on.
			if (_recordDebug)
			{
				//优化跟踪格式
				builder.Append("#######################\r\n");
				builder.Append(ex.StackTrace);
				builder.Append("\r\n#######################\r\n\r\n");
			}

			return builder.ToString();
		}

		/// <summary>
		/// 内部方法，指定级别是否需要记录
		/// </summary>
		private bool NeedRecord(TigerLogInfoSeverity sev)
		{
			// Any severity value outside the four defined ones is not recorded.
			if (sev==TigerLogInfoSeverity.Info)
			{
				return _recordInfo;
			}
			else if (sev==TigerLogInfoSeverity.Debug)
			{
				return _recordDebug;
			}
			else if (sev==TigerLogInfoSeverity.Warning)
			{
				return _recordWarning;
			}
			else if (sev==TigerLogInfoSeverity.Err)
			{
				return _recordErr;
			}

			return false;
		}

		private bool _recordInfo, _recordDebug, _recordWarning ,_recordErr;
	}
}
