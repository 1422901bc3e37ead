/*
 * Encrypts and decrypts byte arrays with the XTEA block cipher, using 32 cycles on 64-bit blocks
 * with a 128-bit key. Encrypt pads the input to whole 8-byte blocks, prefixes the original length
 * and enciphers each pair of 32-bit words. Decrypt reads that prefix back, deciphers every block
 * and trims the output to the stored length. Both methods turn the key into four words with ToKey
 * and read and write words little-endian.
 */
namespace Crypto
{
	using System;
    using System.IO;

	internal class XteaCipher
	{
        internal byte[] Encrypt(byte[] data, byte[] key) 
        {
            Int32 len = data.Length;
            Int32 resid = (len % 8);
            // Padding always adds 8 - (len % 8) zero bytes, so a whole block is added even when
            // len is a multiple of 8: 13 bytes become 16, and 16 become 24.
            byte[] padded = new Byte[len + (8 - resid)];
            data.CopyTo(padded, 0);            
            UInt32[] keyWords = ToKey(key);
            System.IO.MemoryStream memoryStreamReader = new System.IO.MemoryStream(padded);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(memoryStreamReader);
            System.IO.MemoryStream memoryStreamWriter = new System.IO.MemoryStream();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(memoryStreamWriter);
            // The original length goes first as a 4-byte little-endian int, so the output is 4
            // bytes longer than the padded data; Decrypt depends on this prefix.
            writer.Write(len);
            UInt32[] block = new UInt32[2];
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                block[0] = reader.ReadUInt32();
                block[1] = reader.ReadUInt32();                
                EncryptBlock(block, keyWords);
                writer.Write(block[0]);
                writer.Write(block[1]);
            }

            return memoryStreamWriter.ToArray();
        }

        internal byte[] Decrypt(byte[] data, byte[] key) 
        {
            UInt32[] keyWords = ToKey(key);
            MemoryStream memoryStreamReader = new System.IO.MemoryStream(data);
            BinaryReader rreader = new System.IO.BinaryReader(memoryStreamReader);
            MemoryStream memoryStreamWriter = new System.IO.MemoryStream();
            BinaryWriter writer = new BinaryWriter(memoryStreamWriter);
            Int32 len = rreader.ReadInt32();
            UInt32[] block = new UInt32[2];
            while (rreader.BaseStream.Position < rreader.BaseStream.Length)
            {
                block[0] = rreader.ReadUInt32();
                block[1] = rreader.ReadUInt32();                
                DecryptBlock(block, keyWords);
                writer.Write(block[0]);
                writer.Write(block[1]);
            }
            // Cuts away the zero padding. The decrypted stream holds whole blocks, and setting its
            // length to the stored prefix keeps only the original bytes; for example, 24 decrypted
            // bytes with a prefix of 16 give 16.
            memoryStreamWriter.SetLength(len);

            return memoryStreamWriter.ToArray();
        }

        private void EncryptBlock(UInt32[] v, UInt32[] k) 
        {
            UInt32 v0 = v[0];
            UInt32 v1 = v[1];
            UInt32 sum = 0;
            UInt32 delta = 0x9e3779b9;
            UInt32 rounds = 32;
            while (rounds-- > 0) 
            {
                v0 += (v1 << 4 ^ v1 >> 5) + v1 ^ sum + k[sum & 3];
                sum += delta;
                v1 += (v0 << 4 ^ v0 >> 5) + v0 ^ sum + k[sum >> 11 & 3];
            }
            v[0] = v0;
            v[1] = v1;
        }

        private void DecryptBlock(UInt32[] v, UInt32[] k) 
        {
            UInt32 rounds = 32;
            UInt32 sum;
            UInt32 v0 = v[0];
            UInt32 v1 = v[1];

            UInt32 delta = 0x9e3779b9;

            // Starts sum where EncryptBlock ends it: 32 additions of delta equal delta << 5 modulo
            // 2^32, and the rounds then undo the encryption steps in reverse order.
            sum = delta << 5;
            while (rounds-- > 0) 
            {
                v1 -= (v0 << 4 ^ v0 >> 5) + v0 ^ sum + k[sum >> 11 & 3];
                sum -= delta;
                v0 -= (v1 << 4 ^ v1 >> 5) + v1 ^ sum + k[sum & 3];
            }
            v[0] = v0;
            v[1] = v1;
        }
        private UInt32[] ToKey(byte[] key) 
        {
            if (key.Length != 16) 
            {
                throw new ArgumentException(ResourceStrings.InvalidKeyLengthMessage());
            }

            UInt32[] words = new UInt32[4];
            Int32 c = 0;
            for (Int32 i = 0; i < key.Length; i += 4) 
            {
                // Packs each group of four bytes little-endian, first byte lowest, so bytes 01 02
                // 03 04 give 0x04030201.
                words[c++] = ToUInt32(key[i], key[i + 1], key[i + 2], key[i + 3]);                
            }

            return words;
        }

        private static UInt32 ToUInt32(byte byte1, byte byte2, byte byte3, byte byte4) 
        {
            UInt32 n = byte1;
            n += (UInt32)byte2 << 8;
            n += (UInt32)byte3 << 16;
            n += (UInt32)byte4 << 24;
            return n;
        }
	}
}
