// Stand-in for the phone's runtime: the device's properties. This machine is the device, and its
// unique id is the SHA-1 hash of the machine's name, 20 bytes, the same in every run.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            if (propertyName != "DeviceUniqueId")
            {
                return null;
            }
            return SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
        }
    }
}
