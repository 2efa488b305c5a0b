/*
 * Lazily creates a single settings object on the first read of Value, and repeats the null check
 * inside the lock so that threads racing past the first check construct it only once.
 */
namespace BranoRen.Properties
{
    public class Settings : System.Configuration.ApplicationSettingsBase
    {
        static Settings m_Value = null;
        static object m_SyncObject = new object();
        public static Settings Value
        {
            get
            {
                if (m_Value == null)
                {
                    lock (m_SyncObject)
                    {
                        if (m_Value == null)
                        {
                            m_Value = new Settings();
                        }
                    }
                }
                return m_Value;
            }
        }
    }
}
