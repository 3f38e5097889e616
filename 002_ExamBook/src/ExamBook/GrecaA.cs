/*
 * Encrypts and decrypts short strings with a Rijndael key and IV taken from one anchor row; Greca
 * uses it for its anchor id. The row is chosen by the length of the machine identifier string, and
 * the text format (UTF-7, encrypt, base64) matches Greca's string methods.
 */
using System;
using System.Security.Cryptography;
using System.Data;
using System.Data.Common;
using System.Text;

namespace ExamBook
{
    internal class GrecaA
    {
        public GrecaA()
        {
            // A 24-character machine identifier selects anchor row 24. That row must exist, or
            // Init cannot read a key.
            id = Code.Computing.GetComputingIndividual().Length;
            Init();
        }

        public string Encrypt(string text)
        {
            byte[] input = utf7.GetBytes(text);
            byte[] output = Greca.Transform(input, codec.CreateEncryptor(codec.Key, codec.IV));
            return Convert.ToBase64String(output);
        }

        public string Decrypt(string text)
        {
            byte[] input = Convert.FromBase64String(text);
            byte[] output = Greca.Transform(input, codec.CreateDecryptor(codec.Key, codec.IV));
            return utf7.GetString(output);
        }
        #region private
        private void Init()
        {
            codec = new RijndaelManaged();

            // This reuses Greca's static lookup, which returns null when no row matches.
            DbDataRecord rec = Greca.GetRecordAnchor(id);

            codec.Key = (byte[])rec["key"];
            codec.IV = (byte[])rec["iv"];
        }

        private UTF7Encoding utf7 = new UTF7Encoding();

        private int id;
        private SymmetricAlgorithm codec;
        #endregion
    }
}
