// Stand-in for UnityEngine.Random: a deterministic generator (32-bit PCG state; seed reads and writes that state,
// so saving and restoring seed resumes the same sequence).
namespace UnityEngine
{
    public static class Random
    {
        static uint state;
        static Random() { Host.OnReset(() => state = 0); }

        public static int seed { get => (int)state; set => state = (uint)value; }

        static uint Next()
        {
            state = state * 747796405u + 2891336453u;
            uint w = ((state >> (int)((state >> 28) + 4)) ^ state) * 277803737u;
            return (w >> 22) ^ w;
        }

        public static float value => (Next() >> 9) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) =>
            max <= min ? min : min + (int)(((ulong)Next() * (ulong)((long)max - min)) >> 32);
    }
}
