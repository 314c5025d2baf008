// Stand-in for the Cassandra server's Murmur3Partitioner: the token of a partition key.
using System;
using System.Buffers.Binary;
using System.Text;

namespace Cassandra
{
    internal static class Murmur3
    {
        private const ulong C1 = 0x87c37b91114253d5UL;
        private const ulong C2 = 0x4cf5ad432745937fUL;

        /// <summary>
        /// The first 64 bits of MurmurHash3 x64 128 (seed 0) over the key's UTF-8 bytes, with
        /// long.MinValue turned into long.MaxValue.
        /// </summary>
        public static long Token(string key)
        {
            // Keys are always hashed as UTF-8 text, while the partitioner hashes serialized key
            // bytes, which differ for non-text key types.
            var hash = (long)Hash(Encoding.UTF8.GetBytes(key));
            return hash == long.MinValue ? long.MaxValue : hash;
        }

        private static ulong Hash(byte[] data)
        {
            ulong h1 = 0, h2 = 0;
            var blocks = data.Length / 16;
            for (var i = 0; i < blocks; i++)
            {
                h1 ^= MixK1(BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(i * 16)));
                h1 = Rotl(h1, 27) + h2;
                h1 = h1 * 5 + 0x52dce729;
                h2 ^= MixK2(BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(i * 16 + 8)));
                h2 = Rotl(h2, 31) + h1;
                h2 = h2 * 5 + 0x38495ab5;
            }

            // As the partitioner does, tail bytes are taken as signed and sign-extended.
            ulong k1 = 0, k2 = 0;
            var tail = blocks * 16;
            var rest = data.Length - tail;
            for (var j = rest - 1; j >= 8; j--) k2 ^= (ulong)(sbyte)data[tail + j] << ((j - 8) * 8);
            for (var j = Math.Min(rest, 8) - 1; j >= 0; j--) k1 ^= (ulong)(sbyte)data[tail + j] << (j * 8);
            if (rest > 8) h2 ^= MixK2(k2);
            if (rest > 0) h1 ^= MixK1(k1);

            h1 ^= (ulong)data.Length;
            h2 ^= (ulong)data.Length;
            h1 += h2;
            h2 += h1;
            h1 = Fmix(h1);
            h2 = Fmix(h2);
            return h1 + h2;
        }

        private static ulong MixK1(ulong k) => Rotl(k * C1, 31) * C2;

        private static ulong MixK2(ulong k) => Rotl(k * C2, 33) * C1;

        private static ulong Rotl(ulong x, int r) => (x << r) | (x >> (64 - r));

        private static ulong Fmix(ulong k)
        {
            k ^= k >> 33;
            k *= 0xff51afd7ed558ccdUL;
            k ^= k >> 33;
            k *= 0xc4ceb9fe1a85ec53UL;
            k ^= k >> 33;
            return k;
        }
    }
}
