/*
 * Deterministic pseudo-random generator whose whole state is the single number next, so the same
 * seed always yields the same sequence, and Getpoint and SetPoint save and restore a position in
 * it.
 */
namespace Obnenix.Utils{
	public class ObnenixRand{
        private const uint a = 1103515245;
        private const uint b = 12345;
        private const uint s = 65536;
        private const uint k = 32768;
        private ulong next = 1;

        public ObnenixRand(int _seed)
        {
            this.next = (ulong)_seed;
        }

        private uint GetRand()
        {
            this.next = this.next*ObnenixRand.a + ObnenixRand.b;
            // Each step sets next to next * a + b in unsigned 64-bit arithmetic and returns (next
            // / s) % k, which lies in 0 to 32767; from seed 1, next becomes 1103527590 and the
            // result is 16838.
            return (uint)((this.next / ObnenixRand.s) % ObnenixRand.k);
        }
        public int Rand(int maxnum)
        {
            int num = (int)this.GetRand();
            if (num < 0)
            {
                num = -num;
            }
            // Maps the raw value into 0 to maxnum - 1, so 16838 with maxnum 100 gives 38; a maxnum
            // of 0 throws DivideByZeroException.
            return num % maxnum;
        }

        public ulong Getpoint()
        {
            return this.next;
        }
        public int SetPoint(ulong point)
        {
            this.next = point;
            return 0;
        }
	};

}
