using System.IO;
using System.Security;
using System.Runtime;

using BranoRen;

namespace BranoRen.Log
{
	/// <summary>
	/// 目的：不记录日志。
	/// </summary>
	public class FakeLog : AbsLog
	{
		/// <summary>
		/// 默认构建函数
		/// </summary>
		public FakeLog()
		{
		}

		/// <summary>
		/// 不记录日志
		/// </summary>
		protected override TextWriter OpenWriter(TigerLogInfoSeverity sev)
		{
			// A null writer makes every write call skip output, so nothing is logged.
			return null;
		}
		protected override void CloseWriter(TextWriter w) 
		{
		}
	}
}
