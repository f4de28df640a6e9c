/*
 * Adapts a System.Random to IFenleZo, returning its non-negative Next() values from NextInt.
 */
using System;

namespace BrivaRo.Random
{
    public class FFSystemRandom : IFenleZo
    {
        System.Random mRandom;

        public FFSystemRandom(System.Random random)
        {
            mRandom = random;
        }

        public int NextInt()
        {
            return mRandom.Next();
        }
    }
}
