/*
 * Stores the sound toggle, a data version number and the client version string.
 */
using System;

namespace Data
{
    [Serializable]
    public class SettingsData
    {
        public bool IsSoundOn;
        
        public int DataVersion;
        
        public string ClientVersion;
    }
}
