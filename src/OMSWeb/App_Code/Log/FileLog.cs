/*
 * Writes log entries by appending to one file. Before each open, the file is rotated once it
 * passes 16 MiB, so at most four numbered backups are kept beside it.
 */
using System.IO;

using BranoRen;

namespace BranoRen.Log
{
	/// <summary>
	/// 目的：记录日志到指定文件。会自动轮询备份。
	/// </summary>
	public class FileLog : AbsLog
	{
		/// <summary>
		/// 指定记录文件构建记录类
		/// </summary>
		/// <param name="file">文件全名</param>
		public FileLog(string file)
		{
			_logFile=file;
		}


		/// <summary>
		/// 打开文件记录
		/// </summary>
		protected override TextWriter OpenWriter(TigerLogInfoSeverity sev)
		{
			//首先判断当前文件是否超大
			FileInfo curInfo=new FileInfo(_logFile);
			// Creates the parent directory when needed so the append below can create the file.
			SysUtil.InsureDirExists(curInfo.Directory);

			if (curInfo.Exists && curInfo.Length>MAX_LOG_SIZE)
			{
				// Shifts backups upward (.3 to .4, .2 to .3, .1 to .2), deleting each target first
				// since MoveTo will not overwrite. The old .4 is dropped.
				for (int i=MAX_LOG_FILE;i>1;i--)
				{
					FileInfo f=new FileInfo(_logFile+"."+i);
					FileInfo c=new FileInfo(_logFile+"."+(i-1));

					if (c.Exists)
					{
						if (f.Exists)
						{
							f.Delete();
						}

						c.MoveTo(f.FullName);
					}
				}
                curInfo.MoveTo(_logFile+".1"); 
			}

			// Append mode creates the file if it is absent.
			return new StreamWriter(new FileStream(_logFile,FileMode.Append,FileAccess.Write));
		}
		private const int MAX_LOG_SIZE=16*1024*1024;
		private const int MAX_LOG_FILE=4;
		private string _logFile;
	}
}
