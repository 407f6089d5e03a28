/*
 * Derives an integer code from the local adapter's MAC address string with a fixed arithmetic
 * hash.
 */
namespace SignIn
{
	/// <summary>
	/// 取网卡MAC地址等信息
	/// </summary>
	public class mac
	{
        public static int GetMacCode()
        {
            // Each call repeats the full WMI and registry scan.
            AdapterInfo ada = new AdapterInfo();
            AdapterInfo.Adapter ap = ada.LocalAdapter;
            return GetHashCode(ap.MacAddress);
        }

        /// <summary>
        /// Reads the pinned char copy as 32-bit ints, so each loop step consumes four chars into
        /// two rotating accumulators. For a 17-char string i runs 17, 13, 9, 5, 1, and the last
        /// step updates only num.
        /// </summary>
        unsafe private static int GetHashCode(string text)
        {
            fixed (char* str = text.ToCharArray())
            {
                char* chRef = str;
                int num = 0x15051505;
                int num2 = num;

                int* numPtr = (int*)chRef;
                for (int i = text.Length; i > 0; i -= 4)
                {
                    num = (((num << 5) + num) + (num >> 0x1b)) ^ numPtr[0];
                    if (i <= 2) break;
                    num2 = (((num2 << 5) + num2) + (num2 >> 0x1b)) ^ numPtr[1];
                    numPtr += 2;
                }
                return num + (num2 * 0x5d588b65);
            }
        }

	}

}
