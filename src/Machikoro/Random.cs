/*
 * Generates deterministic pseudo-random numbers from four 32-bit words of state, advanced by a
 * shift-and-xor step in Next. The seeded constructors spread one 32-bit value over the four words
 * with a multiply-and-xor recurrence. The ulong constructor first folds its two halves into one
 * with xor.
 */
using System;

namespace Machikoro {
    // ゲーム進行に使用するランダム実装
    // 再現性担保のため、UnityEngine.Random は使用しない
    public class Random {
        private const int MaxValue = 0x7fffffff;
        private UInt32 seed0;
        private UInt32 seed1;
        private UInt32 seed2;
        private UInt32 seed3;

        public Random() {
            this.seed0 = 123456789;
            this.seed1 = 362436069;
            this.seed2 = 521288629;
            this.seed3 = 88675123;
        }

        public Random(int seed) {
            UInt32 seedTmp = (UInt32)seed;
            UInt32 secretNums = 1812433253;
            this.seed0 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30));
            this.seed1 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 1;
            this.seed2 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 2;
            this.seed3 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 3;
        }

        public Random(ulong longSeed) {
            UInt32 seed0 = (UInt32)(longSeed & 0xffffffff);
            UInt32 seed1 = (UInt32)((longSeed >> 32) & 0xffffffff);
            // Because the halves are xored, any ulong seeds whose halves xor to the same value
            // produce the same sequence.
            UInt32 seedTmp = seed0 ^ seed1;

            UInt32 secretNums = 1812433253;
            this.seed0 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30));
            this.seed1 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 1;
            this.seed2 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 2;
            this.seed3 = seedTmp = secretNums * (seedTmp ^ (seedTmp >> 30)) + 3;
        }

        public int Next() {
            UInt32 t = this.seed0 ^ (this.seed0 << 11);
            this.seed0 = this.seed1;
            this.seed1 = this.seed2;
            this.seed2 = this.seed3;
            UInt32 result = this.seed3 = (this.seed3 ^ (this.seed3 >> 19)) ^ (t ^ (t >> 8));
            // Masking clears the sign bit, so results lie in 0..2^31-1.
            return ((int)result) & MaxValue;
        }

        public int Next(int maxValue) {
            // Modulo gives 0..maxValue-1. A maxValue of zero or less returns 0 without advancing
            // the state.
            if (maxValue <= 0) { return 0; }
            return Next() % maxValue;
        }

        public int Next(int minValue, int maxValue) {
            // Example: Next(1, 7) returns 1..6. If maxValue is not above minValue, the result is
            // minValue and the state does not advance.
            return minValue + Next(maxValue - minValue);
        }

        // 現在状態を数値化した値を返す
        public int CurrentState {
            // Exposes only the first of the four words, so different full states can report the
            // same value.
            get { return (int)this.seed0; }
        }
    }
}
