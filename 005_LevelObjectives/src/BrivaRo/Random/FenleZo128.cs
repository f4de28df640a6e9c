/*
 * A xorshift128 pseudorandom generator over four 32-bit signed ints, implementing IFenleZo. Its
 * state starts from a fixed seed and can be replaced by four ints or by a 32-character hex string.
 * ExportSeedHash writes the current state in that same hex form, so a saved string passed back to
 * ReSeed(string) resumes the same sequence. NextAsBytes and the FenleZoUtils shuffles draw from
 * NextInt.
 */
using System;
using System.Text;

namespace BrivaRo.Random
{
    public class FenleZo128 : IFenleZo
    {
        //"Shift registers" used to generate pseudorandom values
        int x, y, z, w;
        //"Return value"
        int t;

        //Initialise to some dummy seed
        private void Init()
        {
            x = 123456789;
            y = 362436069;
            z = 521288629;
            w = 88675123;
        }

        public FenleZo128()
        {
            Init();
        }

        /// <summary>
        /// Set the current seed of the random number generator by hexadecimal encoded string
        /// </summary>
        /// <param name="seed">32 character hexadecimal encoded string</param>
        public void ReSeed(string seed)
        {
            if (seed.Length != 32)
            {
                throw new SeedNotAcceptableException("Hexadecimal seed must be 32 characters long");
            }

            int[] seedNumbers = new int[4];

            for (int i = 0; i < seedNumbers.Length; i++)
            {
                // Each 8-character slice becomes one int; Convert.ToInt32 with base 16 reads
                // values above 7FFFFFFF as negative, e.g. "FFFFFFFF" gives -1, matching how
                // ExportSeedHash writes negative state.
                seedNumbers[i] = Convert.ToInt32(seed.Substring(i * 8, 8), 16);
            }

            this.ReSeed(seedNumbers);
        }

        /// <summary>
        /// Set the current seed of the random number generator using integer seed
        /// </summary>
        /// <param name="seed">integer array with length 4 containing seed values</param>
        public void ReSeed(int[] seed)
        {
            if (seed.Length != 4)
            {
                throw new SeedNotAcceptableException("Integer seed must have exactly 4 values");
            }

            // An all-zero state would never change: t and w both compute to 0, so every later
            // output would be 0.
            if (seed[0] == 0 && seed[1] == 0 && seed[2] == 0 && seed[3] == 0)
            {
                throw new SeedNotAcceptableException("All 4 values cannot be 0");
            }

            x = seed[0];
            y = seed[1];
            z = seed[2];
            w = seed[3];

            // t only holds a temporary from the last step, and NextInt recomputes it before use,
            // so resetting it does not change the sequence.
            t = 0;
        }        

        public int NextInt()
        {
            // The shifts work on signed ints, so >> copies the sign bit into the vacated high
            // bits, and outputs span the whole int range, negatives included.
            t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            return w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
        }

        public byte[] NextAsBytes()
        {
            byte[] byteArray = new byte[4];

            int seed = NextInt();

            // Big-endian order: an output of 0x01020304 gives the bytes 1, 2, 3, 4.
            byteArray[0] = (byte)((seed >> 24) & 255);
            byteArray[1] = (byte)((seed >> 16) & 255);
            byteArray[2] = (byte)((seed >> 8) & 255);
            byteArray[3] = (byte)(seed & 255);

            return byteArray;
        }

        public string ExportSeedHash()
        {
            StringBuilder sb = new StringBuilder();

            // Convert.ToString with base 16 writes negatives in two's complement, so each field is
            // at most 8 digits; padding to 8 keeps the 32-character layout that ReSeed(string)
            // requires.
            sb.Append(Convert.ToString(x, 16).PadLeft(8, '0'));
            sb.Append(Convert.ToString(y, 16).PadLeft(8, '0'));
            sb.Append(Convert.ToString(z, 16).PadLeft(8, '0'));
            sb.Append(Convert.ToString(w, 16).PadLeft(8, '0'));

            return sb.ToString();
        }
        
        public class SeedNotAcceptableException : Exception
        {
            protected string _Message;

            public SeedNotAcceptableException(string message)
            {
                _Message = message;
            }

            /// <summary>
            /// The message is kept in a field and returned here because the base Exception
            /// constructor is called without it.
            /// </summary>
            public override string Message
            {
                get
                {
                    return _Message;
                }
            }
        }
    }
}
