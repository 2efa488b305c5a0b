/*
 * Defines the logging contract that AbsLog implements, plus the four severities. AbsLog maps each
 * severity to its own on/off flag, set by RecordLevel.
 */
using System;

namespace BranoRen.Log
{
    public interface TigerLog
    {
        void RecordLevel(bool info, bool debug, bool warning, bool err);

        void WriteInfo(string msg);
        void WriteInfo(string msg, params object[] paramList);

        void WriteInfo(TigerLogInfoSeverity sev, string msg);
        void WriteInfo(TigerLogInfoSeverity sev, string msg, params object[] paramList);

        void WriteErr(Exception ex);
    }

    public enum TigerLogInfoSeverity
    {
        Info = 0,
        Debug = 1,
        Warning = 2,
        Err = 3
    }


}
