/*
 * Checks FileLog's output format, its severity filter and its size-based rotation. Each test
 * writes under its own fresh temp folder, which contains a sub folder that FileLog must create.
 * The log is used through the TigerLog type, and FakeLog is expected to accept the same calls
 * without throwing.
 */
using System;
using System.IO;
using BranoRen.Log;
using Xunit;

namespace BranoRen.Tests
{
    public class LogTests
    {
        private static string NewLogFile()
        {
            // The GUID folder keeps tests apart; neither it nor the sub level is created here.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sub", "app.log");
        }

        [Fact]
        public void FileLogWritesInfoFormattedAndErrorChains()
        {
            string file = NewLogFile();
            TigerLog log = new FileLog(file);
            log.WriteInfo("plain");
            log.WriteInfo("{0} + {1}", 1, 2);
            log.WriteInfo(TigerLogInfoSeverity.Warning, "warn {0}", "x");
            try
            {
                throw new TigerException("outer", new InvalidOperationException("inner"));
            }
            catch (Exception ex)
            {
                log.WriteErr(ex);
            }
            string text = File.ReadAllText(file);
            // Info lines are written one per line, in call order, with the format arguments filled
            // in.
            Assert.StartsWith("plain\n1 + 2\nwarn x\n", text.Replace("\r", ""));
            // An error chain writes each exception's message after "]:", followed by a separator
            // line and a stack trace that names the throwing method.
            Assert.Contains("]:outer\r\n", text);
            Assert.Contains("]:inner\r\n", text);
            Assert.Contains("#######################", text);
            Assert.Contains("FileLogWritesInfoFormattedAndErrorChains", text);
        }

        [Fact]
        public void RecordLevelFiltersSeveritiesAndDropsTheStackWithoutDebug()
        {
            string file = NewLogFile();
            TigerLog log = new FileLog(file);
            // This setting is expected to drop the info and debug lines below and keep the warning
            // and the error. The later setting drops the error "dropped".
            log.RecordLevel(false, false, true, true);
            log.WriteInfo("info");
            log.WriteInfo(TigerLogInfoSeverity.Debug, "debug");
            log.WriteInfo(TigerLogInfoSeverity.Warning, "warning");
            log.WriteErr(new TigerException("failed"));
            log.RecordLevel(true, true, true, false);
            log.WriteErr(new TigerException("dropped"));
            string text = File.ReadAllText(file);
            // Without debug, the error line loses its stack trace and keeps only the bracketed
            // prefix and the message.
            Assert.Equal("warning\n[]:failed\n", text.Replace("\r", ""));

            TigerLog fake = new FakeLog();
            fake.WriteInfo("nothing");
            fake.WriteErr(new TigerException("nothing"));
        }

        [Fact]
        public void FileLogRotatesPastSixteenMegabytesKeepingFourBackups()
        {
            string file = NewLogFile();
            SysUtil.AcquireDirOfFile(file);
            using (FileStream fs = File.Create(file))
                fs.SetLength(16 * 1024 * 1024 + 1);
            for (int i = 1; i <= 4; i++)
                File.WriteAllText(file + "." + i, "backup " + i);
            // Rotation shifts each backup up by one: the full file becomes .1, backup 1 becomes .2
            // and backup 3 becomes .4, while backup 4 is dropped, so no .5 exists.
            new FileLog(file).WriteInfo("fresh");
            Assert.Equal("fresh", File.ReadAllText(file).Trim());
            Assert.Equal(16 * 1024 * 1024 + 1, new FileInfo(file + ".1").Length);
            Assert.Equal("backup 1", File.ReadAllText(file + ".2"));
            Assert.Equal("backup 3", File.ReadAllText(file + ".4"));
            Assert.False(File.Exists(file + ".5"));
        }
    }
}
