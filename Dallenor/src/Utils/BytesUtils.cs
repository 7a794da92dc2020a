/*
 * Byte-array helpers: left-padding with zeros, little-endian conversion of 32-bit integers
 * whatever the platform's byte order, and element-wise equality.
 */
using System;

namespace Dallenor.Utils
{
	public class BytesUtils
	{

		// pads the specified data with zeros to reach the specified length in bytes
		public static byte[] PrependZeros(byte[] data, int length)
		{
			// Input that is already long enough is returned as is, neither copied nor truncated.
			if (data.Length >= length)
				return data;

			var result = new byte[length];

			int resultPos = length - 1;
			int dataPos = data.Length - 1;

			// Copies from the right end, so [01,02] padded to length 4 gives [00,00,01,02].
			while (resultPos >= 0)
			{
				if (dataPos >= 0)
				{
					result[resultPos] = data[dataPos];
				}
				else {
					result[resultPos] = 0;
				}
				--resultPos;
				--dataPos;
			}

			return result;
		}

        public static byte[] ConverToLittleEndian(int value)
        {
            var result = BitConverter.GetBytes(value);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(result);
            }

            return result;
        }

        public static int ConverFromLittleEndian(byte[] value)
        {
            // On big-endian platforms the caller's array is reversed in place, and only its first
            // four bytes are read.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }

            return BitConverter.ToInt32(value, 0);
        }


		public static bool Compare(byte[] arr1, byte[] arr2)
		{
			// Two null arrays also count as different.
			if (arr1 == null || arr2 == null)
			{
				return false;
			}

			if (arr1.Length != arr2.Length)
			{
				return false;
			}

			for (int i = 0; i < arr1.Length; i++)
			{
				if (arr1[i] != arr2[i])
				{
					return false;
				}
			}

			return true;
		}

	}
}
