/*
 * Holds a set of UTF-16 strings packed into one byte array and hands each out by a fixed byte
 * offset and length. The static constructor runs once, before any member is first used. It passes
 * the embedded byte table through DecodeBytes, which reverses a position-keyed XOR in place, and
 * only then sets the encoding, so every accessor reads already-decoded bytes. Each accessor slices
 * the shared array with Encoding.GetString, so a slice length in bytes is twice its length in
 * characters. Laid end to end, the slices cover offsets 0 through 778 with no gaps or overlaps.
 */
using NineRays.Decompiler;
using System.Text;
namespace Crypto
{
    [NotDecompile()]
    internal sealed class ResourceStrings
    {
        /// <summary>
        /// Decoded once by the static constructor and then only read. Every accessor indexes into
        /// this same array, so writing to it would change every string taken from the affected
        /// range.
        /// </summary>
        internal static byte[] encodedStrings;
        /// <summary>
        /// Set to UTF-16 little-endian after the bytes are decoded. The offsets and counts below
        /// are byte positions, so all of them are even and each count is two bytes per character.
        /// </summary>
        internal static Encoding encoding;

        /// <summary>
        /// Supplies the exception text thrown by the getBytes and openDataInputStream members that
        /// the segment classes do not support; its 86 bytes decode to 43 characters.
        /// </summary>
        internal static string UnsupportedOperationMessage() 
        {
            return encoding.GetString(encodedStrings, 422, 86);
        }
        internal static string ResourceTextAt206() 
        {
            return encoding.GetString(encodedStrings, 206, 26);
        }

        internal static string ResourceTextAt406() 
        {
            return encoding.GetString(encodedStrings, 406, 16);
        }

        internal static string ResourceTextAt400() 
        {
            return encoding.GetString(encodedStrings, 400, 4);
        }

        internal static string ResourceTextAt286() 
        {
            return encoding.GetString(encodedStrings, 286, 26);
        }

        internal static string ResourceTextAt632() 
        {
            return encoding.GetString(encodedStrings, 632, 42);
        }

        internal static string ResourceTextAt674() 
        {
            return encoding.GetString(encodedStrings, 674, 44);
        }

        internal static string ResourceTextAt718() 
        {
            return encoding.GetString(encodedStrings, 718, 46);
        }

        internal static string ResourceTextAt232() 
        {
            return encoding.GetString(encodedStrings, 232, 54);
        }

        internal static string ResourceTextAt0() 
        {
            return encoding.GetString(encodedStrings, 0, 44);
        }

        internal static string ResourceTextAt556() 
        {
            return encoding.GetString(encodedStrings, 556, 46);
        }

        internal static string ResourceTextAt508() 
        {
            return encoding.GetString(encodedStrings, 508, 48);
        }        

        internal static string ResourceTextAt312() 
        {
            return encoding.GetString(encodedStrings, 312, 40);
        }        

        internal static string ResourceTextAt352() 
        {
            return encoding.GetString(encodedStrings, 352, 48);
        }        

        internal static string ResourceTextAt404() 
        {
            return encoding.GetString(encodedStrings, 404, 2);
        }

        internal static string ResourceTextAt198() 
        {
            return encoding.GetString(encodedStrings, 198, 8);
        }        

        internal static string ResourceTextAt764() 
        {
            return encoding.GetString(encodedStrings, 764, 14);
        }        

        /// <summary>
        /// Message for the ArgumentException that XteaCipher.ToKey throws when a key is not exactly
        /// 16 bytes.
        /// </summary>
        internal static string InvalidKeyLengthMessage() 
        {
            return encoding.GetString(encodedStrings, 44, 90);
        }

        /// <summary>
        /// Message for the ApplicationException that SingleChoiceItem.SelectedItem throws when the
        /// value is not below the option count.
        /// </summary>
        internal static string SelectionOutOfRangeMessage() 
        {
            return encoding.GetString(encodedStrings, 134, 64);
        }

        /// <summary>
        /// Message thrown by ImageItem.WriteResponse, which has no response form.
        /// </summary>
        internal static string ResponseNotSupportedMessage() 
        {
            return encoding.GetString(encodedStrings, 602, 30);
        }        

        static ResourceStrings() 
        {
            // DecodeBytes rewrites this fresh array literal in place and returns the same array,
            // so no second copy is kept; nothing reads either field until the constructor has
            // finished.
            encodedStrings = ResourceStrings.DecodeBytes(new byte[] { 47, 1, 97, 3, 104, 5, 111, 7, 109, 9, 100, 11, 120, 13, 33, 15, 96, 17, 38, 19, 59, 21, 100, 23, 125, 25, 124, 27, 110, 29, 123, 31, 83, 33, 74, 35, 10, 37, 71, 39, 91, 41, 90, 43, 97, 45, 91, 47, 67, 49, 70, 51, 20, 53, 84, 55, 93, 57, 26, 59, 94, 61, 91, 63, 52, 65, 53, 67, 33, 69, 35, 71, 38, 73, 106, 75, 125, 77, 110, 79, 49, 81, 60, 83, 48, 85, 118, 87, 105, 89, 108, 91, 124, 93, 61, 95, 8, 97, 3, 99, 22, 101, 7, 103, 11, 105, 30, 107, 9, 109, 28, 111, 3, 113, 82, 115, 29, 117, 24, 119, 88, 121, 22, 123, 25, 125, 16, 127, 231, 129, 246, 131, 236, 133, 197, 135, 224, 137, 229, 139, 229, 141, 237, 143, 245, 145, 178, 147, 221, 149, 226, 151, 253, 153, 247, 155, 188, 157, 164, 159, 128, 161, 235, 163, 202, 165, 194, 167, 205, 169, 210, 171, 140, 173, 193, 175, 197, 177, 198, 179, 148, 181, 217, 183, 222, 185, 154, 187, 206, 189, 223, 191, 174, 193, 165, 195, 161, 197, 150, 199, 135, 201, 153, 203, 152, 205, 128, 207, 191, 209, 242, 211, 157, 213, 184, 215, 172, 217, 191, 219, 174, 221, 173, 223, 148, 225, 131, 227, 144, 229, 131, 231, 128, 233, 158, 235, 152, 237, 158, 239, 202, 241, 221, 243, 219, 245, 149, 247, 148, 249, 147, 251, 153, 253, 144, 255, 116, 1, 49, 3, 42, 5, 107, 7, 112, 9, 110, 11, 109, 13, 122, 15, 113, 17, 60, 19, 119, 21, 121, 23, 54, 25, 111, 27, 119, 29, 118, 31, 84, 33, 86, 35, 84, 37, 28, 39, 7, 41, 5, 43, 72, 45, 75, 47, 70, 49, 68, 51, 93, 53, 95, 55, 118, 57, 79, 59, 80, 61, 82, 63, 96, 65, 10, 67, 48, 69, 50, 71, 56, 73, 29, 75, 41, 77, 44, 79, 2, 81, 55, 83, 39, 85, 38, 87, 55, 89, 52, 91, 47, 93, 59, 95, 1, 97, 18, 99, 20, 101, 10, 103, 1, 105, 9, 107, 13, 109, 26, 111, 25, 113, 29, 115, 26, 117, 89, 119, 23, 121, 25, 123, 8, 125, 27, 127, 244, 129, 175, 131, 247, 133, 242, 135, 250, 137, 239, 139, 237, 141, 227, 143, 168, 145, 162, 147, 174, 149, 216, 151, 247, 153, 186, 155, 221, 157, 240, 159, 199, 161, 206, 163, 193, 165, 242, 167, 192, 169, 207, 171, 140, 173, 195, 175, 213, 177, 198, 179, 220, 181, 217, 183, 220, 185, 154, 187, 211, 189, 204, 191, 224, 193, 173, 195, 180, 197, 163, 199, 186, 201, 171, 203, 184, 205, 167, 207, 191, 209, 188, 211, 244, 213, 191, 215, 171, 217, 250, 219, 178, 221, 177, 223, 148, 225, 194, 227, 141, 229, 139, 231, 152, 233, 134, 235, 137, 237, 131, 239, 149, 241, 156, 243, 128, 245, 147, 247, 156, 249, 212, 251, 211, 253, 157, 255, 108, 1, 107, 3, 97, 5, 104, 7, 124, 9, 37, 11, 124, 13, 58, 15, 63, 17, 96, 19, 113, 21, 101, 23, 104, 25, 117, 27, 114, 29, 109, 31, 69, 33, 122, 35, 10, 37, 71, 39, 91, 41, 90, 43, 3, 45, 77, 47, 92, 49, 91, 51, 81, 53, 88, 55, 76, 57, 21, 59, 76, 61, 10, 63, 111, 65, 48, 67, 33, 69, 53, 71, 56, 73, 37, 75, 34, 77, 61, 79, 53, 81, 124, 83, 53, 85, 37, 87, 40, 89, 20, 91, 51, 93, 42, 95, 64, 97, 11, 99, 9, 101, 22, 103, 4, 105, 15, 107, 1, 109, 11, 111, 30, 113, 6, 115, 17, 117, 18, 119, 87, 121, 10, 123, 29, 125, 18, 127, 237, 129, 246, 131, 225, 133, 245, 135, 252, 137, 165, 139, 254, 141, 235, 143, 246, 145, 224, 147, 241, 149, 229, 151, 240, 153, 180, 155, 253, 157, 237, 159, 208, 161, 141, 163, 212, 165, 199, 167, 196, 169, 199, 171, 216, 173, 203, 175, 195, 177, 198, 179, 155, 181, 196, 183, 221, 185, 201, 187, 204, 189, 209, 191, 174, 193, 177, 195, 161, 197, 232, 199, 169, 201, 185, 203, 188, 205, 225, 207, 160, 209, 179, 211, 184, 213, 187, 215, 172, 217, 191, 219, 175, 221, 170, 223, 207, 225, 144, 227, 129, 229, 149, 231, 152, 233, 133, 235, 130, 237, 157, 239, 149, 241, 170, 243, 218, 245, 151, 247, 139, 249, 138, 251, 148, 253, 138, 255, 116, 1, 114, 3, 62, 5, 41, 7, 39, 9 });
            encoding = Encoding.Unicode;
        }

        /// <summary>
        /// Reverses the XOR applied to each byte with its own position: byte i is XORed with i, and
        /// the cast to byte keeps only the low 8 bits, so index 300 uses 44 (300 - 256). The array
        /// is changed in place and also returned. Running it twice on the same array gives back the
        /// input, because XOR with the same value cancels.
        /// </summary>
        internal static byte[] DecodeBytes(byte[] data) 
        {
            for (int i = 0; i < data.Length; i++) 
            {
                data[i] = (byte)(data[i] ^ i);
            }
            return data;
        }
    }
}
