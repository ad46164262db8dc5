// Stand-in for HardwareHelperLib, the outside library that enables and disables Windows devices
// through the device installer API. It switches no real device: it keeps, for each device id it
// was given, whether that id is now enabled.
using System;
using System.Collections.Generic;

namespace HardwareHelperLib
{
    public class HH_Lib
    {
        public int OS_SEL;
        private Dictionary<String, Boolean> Device_State = new Dictionary<String, Boolean>();

        public int GetAll(int OS)
        {
            return Device_State.Count;
        }

        public void SetDeviceState(Boolean Enable, String[] Device_Ids)
        {
            foreach (String _id in Device_Ids)
            {
                if (_id.CompareTo("N/A") != 0)
                {
                    Device_State[_id] = Enable;
                }
            }
        }
    }
}
