/*
 * Turns a byte count into a readable string in 1024-based units from KB up to EB, keeping a
 * leading minus sign.
 */
using System;

namespace Maintenance.Diagnostics
{
    class Sizer
    {
        public static String GetReadableSize(long i)
        {
            String sizePrefix = i < 0 ? "-" : "";
            double readableBitSize = i < 0 ? -i : i;
            String units;

            // Tests i itself, not its absolute value, so negative inputs always take the bytes
            // branch.
            if (i >= 1L << 60)
            {
                units = "EB";
                // Each shift leaves the value in the next lower unit, and the shared division by
                // 1024 then gives the fraction. For example, 1,572,864 >> 10 gives 1536, and 1536
                // / 1024 gives "1.5 MB".
                readableBitSize = i >> 50;
            }
            else if (i >= 1L << 50)
            {
                units = "PB";
                readableBitSize = i >> 40;
            }
            else if (i >= 1L << 40)
            {
                units = "TB";
                readableBitSize = i >> 30;
            }
            else if (i >= 1L << 30)
            {
                units = "GB";
                readableBitSize = i >> 20;
            }
            else if (i >= 1L << 20)
            {
                units = "MB";
                readableBitSize = i >> 10;
            }
            else if (i >= 1L << 10)
            {
                units = "KB";
                readableBitSize = i;
            }
            else
            {
                // Values under 1024 print as a whole number followed by " B".
                return i.ToString(sizePrefix + "0 B"); // Less than 1024 bytes
            }
            readableBitSize /= 1024;
            // Keeps up to three decimals and drops trailing zeros, so 2.0 becomes "2 KB".
            return sizePrefix + readableBitSize.ToString("0.### ") + units;
        }
    }
}
