using System;
using System.Text;
using System.IO;

namespace MelriNor {
    /// <summary>
    /// Class to encode and decode Base64 strings, primarily to store binary data in
    /// Text XML
    /// </summary>
    public sealed class Base64 {
        private Base64() {}

        /// <summary>
        /// Encodes a string and returns a Base64 encoded string
        /// </summary>
        /// <param name="data">String to encode</param>
        /// <returns>Encoded Base64 string</returns>
        public static string Base64EncodeString(string data) {

            // GetBytes returns a new array, so this presized array is replaced. A null data
            // argument throws.
            byte[] bData = new byte[data.Length];
            bData = System.Text.Encoding.UTF8.GetBytes(data);
            string sReturn = Convert.ToBase64String(bData);
            return sReturn;

        }

        /// <summary>
        /// Decodes a Base64 string into a UTF-8 string
        /// </summary>
        /// <param name="data">Encoded string</param>
        /// <returns>decoded string</returns>
        public static string Base64DecodeString(string data) {
            UTF8Encoding enc = new UTF8Encoding();
            Decoder utf8Decode = enc.GetDecoder();
            byte[] todecode_byte = Convert.FromBase64String(data);
            // A new decoder is created for each call, so no partial-character state carries over
            // between calls. Invalid UTF-8 sequences are replaced, not rejected.
            int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            char[] decoded_char = new char[charCount];
            utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            string result = new String(decoded_char);
            return result;
        }

        /// <summary>
        /// Encodes an array of bytes and returns a Base64 encoded string
        /// </summary>
        /// <param name="data">Bytes to encode</param>
        /// <returns>Encoded Base64 string</returns>
        public static string Base64EncodeBytes(byte[] data) {
            // Base64FormattingOptions.None gives a single unbroken line, with no line breaks
            // inserted.
            string sReturn = System.Convert.ToBase64String(data, 0, data.Length, Base64FormattingOptions.None);
            return sReturn;
        }

        /// <summary>
        /// Decodes a Base64 string into a byte array
        /// </summary>
        /// <param name="data">Encoded string</param>
        /// <returns>decoded bytes</returns>
        public static byte[] Base64DecodeBytes(string data) {
            return System.Convert.FromBase64String(data);
        }

        /// <summary>
        /// Encodes a stream and returns a Base64 encoded string
        /// </summary>
        /// <param name="ms">Stream to encode</param>
        /// <returns>Encoded Base64 string</returns>
        public static string Base64EncodeStream(MemoryStream ms) {
            // GetBuffer can be longer than the written data, so only ms.Length bytes are encoded.
            // It throws if the stream was built over an array without a publicly visible buffer.
            byte[] bData = ms.GetBuffer();
            string sReturn = System.Convert.ToBase64String(bData, 0, (int)ms.Length, Base64FormattingOptions.None);
            return sReturn;
        }

        /// <summary>
        /// Decodes a Base64 string into a Stream
        /// </summary>
        /// <param name="stringToDecode">Encoded string</param>
        /// <returns>decoded stream</returns>
        public static MemoryStream Base64DecodeStream(string stringToDecode) {
            byte[] bb = Convert.FromBase64String(stringToDecode);
            // The returned stream wraps the decoded array at position 0 and cannot be resized.
            MemoryStream ms = new MemoryStream(bb, 0, bb.Length);
            return ms;
        }
    }
}
