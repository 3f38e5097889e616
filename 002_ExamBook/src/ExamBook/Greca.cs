/*
 * Builds and checks a machine-bound key file, plus a registry marker used as a second check. Each
 * instance picks a row of the anchor table by an encrypted id. From that row it loads a Rijndael
 * key and IV, an expected SHA-1 user hash and an encrypted "send" string, and it hashes the
 * machine identifier from Code.Computing. CreateKeyFile serializes a DataStore of id, user hash
 * and machine hash, then encrypts it with the row's key. CheckKeyFile reverses those steps and
 * compares all three values. The anchor id itself is encrypted by a GrecaA, which reads its key
 * from another anchor row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Configuration;
using System.Data.OleDb;

namespace ExamBook
{
    internal class Greca
    {
        public Greca(string idAnchor)
        {
            int numId;
            try
            {
                // Field initializers run before this body, so codecAnchor already exists here. Any
                // failure sets the id to 0, which forces a fresh random id below: bad base64 (the
                // settings default "0" is one case), bad padding or a non-numeric result.
                numId = int.Parse(codecAnchor.Decrypt(idAnchor));                 
            }
            catch 
            {
                numId = 0;
            }

            int idAnchorCount = AnchorCount();

            // Only ids from 1 to the row count are accepted. With 20 rows, a decrypted "7" keeps
            // the caller's encrypted string unchanged, while "0" or "25" is replaced by a newly
            // encrypted random id.
            if (numId > 0 && numId <= idAnchorCount)
                this.idAnchor = idAnchor;
            else
                this.idAnchor = codecAnchor.Encrypt(IdAnchorGen().ToString());
            
            // Init must run after idAnchor is set, because it decrypts idAnchor to choose the row.
            Init();
        }

        public Greca()
        {
            // Without an id, a random anchor row is always chosen.
            this.idAnchor = codecAnchor.Encrypt(IdAnchorGen().ToString());
            Init();
            
        }

        /// <summary>
        /// This is the encrypted form of the anchor id, the same form the constructor accepts.
        /// </summary>
        public string IdAnchor { get { return idAnchor; } }

        /// <summary>
        /// This is the decrypted "send" column of the chosen anchor row, filled in by Init.
        /// </summary>
        public string Send { get { return send; } }

        /// <summary>
        /// 为保存用户取得的key创建一个key文件
        /// </summary>
        public void CreateKeyFile(string receivedUser)
        {
            // The user string is hashed exactly as in CheckKey (SHA-1 over UTF-7 bytes). The file
            // later passes CheckKeyFile only if this hash equals the row's stored hash.
            DataStore dataStore = new DataStore();
            dataStore.IdAnchor = this.idAnchor;
            dataStore.ReceivedUser = this.SHA1.ComputeHash(utf7.GetBytes(receivedUser));
            dataStore.ComputingIndividual = this.computingIndividual;

            byte[] dst;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, dataStore);

                ms.Flush();

                // GetBuffer returns the whole internal buffer, including unused capacity past the
                // serialized object. Those extra bytes are encrypted too, and deserialization
                // stops after the object.
                dst = this.Encrypt(ms.GetBuffer());
            }

            // The path is resolved against the current working directory, and the Data folder must
            // already exist.
            string nameFile = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), 
                                                     "Data\\ExamBook.key");

            // File.Create overwrites any existing key file.
            using (FileStream fs = System.IO.File.Create(nameFile))
            {
                fs.Write(dst, 0, dst.Length);
                fs.Flush();
            }
        }

        public void CreateKeyFile()
        {
            DataStore dataStore = new DataStore();
            dataStore.IdAnchor = this.idAnchor;
            // This stores the row's own expected hash, so the resulting file passes CheckKeyFile
            // without any user string.
            dataStore.ReceivedUser = this.receivedBase;
            dataStore.ComputingIndividual = this.computingIndividual;

            byte[] dst;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, dataStore);

                ms.Flush();

                dst = this.Encrypt(ms.GetBuffer());
            }

            string nameFile = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(),
                                                     "Data\\ExamBook.key");

            using (FileStream fs = System.IO.File.Create(nameFile))
            {
                fs.Write(dst, 0, dst.Length);
                fs.Flush();
            }
        }

        /// <summary>
        /// 检查key文件是否有效
        /// </summary>
        public bool CheckKeyFile()
        {
            // This must match the path used by CreateKeyFile.
            string nameFile = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(),
                                                     "Data\\ExamBook.key");
            byte[] data;
            try
            {
                using (FileStream fs = System.IO.File.OpenRead(nameFile))
                {
                    data = new byte[fs.Length];
                    fs.Read(data, 0, data.Length);
                }
            }
            catch 
            {
                // A missing or unreadable file means not registered.
                return false;
            }
            
            
            // If decryption or deserialization throws, the empty catch leaves this default
            // DataStore in place, and the comparisons below decide the result.
            DataStore dataStoreFromKeyFile = new DataStore();
            try
            {
                using (MemoryStream ms = new MemoryStream(this.Decrypt(data)))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder rejects any serialized type name other than DataStore's, so the
                    // file can only deserialize to that type.
                    bf.Binder = new DataStoreBinder();
                    dataStoreFromKeyFile = (DataStore)bf.Deserialize(ms);

                    ms.Flush();
                }
            }
            catch 
            {
            }

            //判断是否注册 并计算机是否更改
            if (string.Equals(dataStoreFromKeyFile.IdAnchor, idAnchor) &&
                 string.Equals(BitConverter.ToString(dataStoreFromKeyFile.ComputingIndividual), BitConverter.ToString(computingIndividual)))
                return string.Equals(BitConverter.ToString(dataStoreFromKeyFile.ReceivedUser), BitConverter.ToString(receivedBase));

            // Reached when the anchor id or the machine hash differs, for example when a key file
            // is copied from another machine.
            return false;
        }

        /// <summary>
        /// 检查注册
        /// </summary>
        public bool CheckKey(string received)
        {
            // Byte arrays are compared as hyphenated hex strings from BitConverter, so equal
            // contents give equal strings.
            byte[] receivedData = this.SHA1.ComputeHash(utf7.GetBytes(received));
            return string.Equals(BitConverter.ToString(receivedBase), BitConverter.ToString(receivedData));
        }

        #region Old version

        public string Encrypt(string text)
        {
            byte[] input = utf7.GetBytes(text);
            // The result is UTF-7 bytes encrypted with the row's key and IV, then base64 text.
            // Init uses the matching Decrypt on the "send" column.
            byte[] output = Transform(input, codec.CreateEncryptor(codec.Key, codec.IV));
            return Convert.ToBase64String(output);
        }

        public string Decrypt(string text)
        {
            // This throws on invalid base64, or on bad padding when the text was encrypted under a
            // different key.
            byte[] input = Convert.FromBase64String(text);
            byte[] output = Transform(input, codec.CreateDecryptor(codec.Key, codec.IV));
            return utf7.GetString(output);
        }
        #endregion

        #region New version

        public byte[] Encrypt(byte[] input)
        {
            // The byte form is used for key file contents, which are binary rather than text.
            byte[] output = Transform(input, codec.CreateEncryptor(codec.Key, codec.IV));
            return output;
        }

        public byte[] Decrypt(byte[] input)
        {
            byte[] output = Transform(input, codec.CreateDecryptor(codec.Key, codec.IV));
            return output;
        }
        #endregion

        #region private
        /// <summary>
        /// This is public and static so GrecaA can share it.
        /// </summary>
        public static byte[] Transform(byte[] input, ICryptoTransform cryptoTransform)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            // FlushFinalBlock writes the last padded block. Without it, ms.ToArray would miss the
            // final bytes.
            cs.FlushFinalBlock();
            byte[] result = ms.ToArray();
            ms.Close();
            cs.Close();
            return result;
        }

        private void Init()
        {
            codec = new RijndaelManaged();

            // The decrypted id must match an anchor row. GetRecordAnchor returns null when none
            // does, and then the column reads below cannot succeed.
            DbDataRecord rec = GetRecordAnchor(int.Parse((codecAnchor.Decrypt(idAnchor.Trim()))));

            // The key and IV must have lengths Rijndael accepts, or these assignments throw.
            codec.Key = (byte[])rec["key"];
            codec.IV = (byte[])rec["iv"];
            // Key and IV must be set before this line, because the "send" column is ciphertext
            // under this row's own key.
            send = Decrypt(rec["send"].ToString().Trim());
            receivedBase = (byte[])rec["hash"];

            // This is hashed the same way as UserSettings.ComputingIndividual, so the two values
            // are comparable.
            computingIndividual = this.SHA1.ComputeHash(utf7.GetBytes(Code.Computing.GetComputingIndividual()));
        }

        /// <summary>
        /// The row count is the upper bound for valid ids. The code assumes ids run from 1 to
        /// count.
        /// </summary>
        private int AnchorCount()
        {
            int count = 0;
            OleDbConnection conn = new OleDbConnection(connStrTaskDB);
            OleDbCommand command = new OleDbCommand();
            command.Connection = conn;
            command.CommandText = "SELECT COUNT(*) FROM anchor";
            conn.Open();
            count = (int)command.ExecuteScalar();
            conn.Close();
            return count;
        }

        private int IdAnchorGen()
        {
            int id = 0;
            OleDbConnection conn = new OleDbConnection(connStrTaskDB);
            OleDbCommand command = new OleDbCommand();
            command.Connection = conn;
            command.CommandText = "SELECT COUNT(*) FROM anchor";
            conn.Open();
            int count = (int)command.ExecuteScalar();
            conn.Close();

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] data = new byte[4];
            rng.GetBytes(data);
            // The remainder lies between -(count-1) and count-1, and Abs maps it to 0 to count-1.
            // With count 20, a random -47 gives 7. An empty table makes count 0, and the modulo
            // throws DivideByZeroException.
            id = Math.Abs(BitConverter.ToInt32(data, 0) % count);
            // Zero is mapped to count, so the result is always 1 to count. With count 20, a random
            // 40 gives 20.
            id = id == 0 ? count : id;
            return id;
        }

        public static DbDataRecord GetRecordAnchor(int idAnchor)
        {
            OleDbConnection conn = new OleDbConnection(connStrTaskDB);
            
            OleDbCommand command = new OleDbCommand();
            command.Connection = conn;
            // OleDb binds "?" placeholders by position, so the single parameter added next
            // supplies the id.
            command.CommandText = "SELECT * FROM anchor WHERE id = ?";
            command.Parameters.Add(new OleDbParameter());
            command.Parameters[0].Value = idAnchor;

            DbDataRecord rec = null;
            try
            {
                conn.Open();
                OleDbDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                // If several rows share the id, the last one read is kept.
                foreach (DbDataRecord item in reader)
                {
                    rec = item;
                }
            }
            catch
            {
                // Any open or query error yields null, the same as no matching row.
                rec = null;
            }
            finally { conn.Close(); }
            
            return rec;
        }

        /// <summary>
        /// Сохранить ключ в реестре
        /// </summary>
        public static void SaveRegedit()
        {
            // Despite the variable name, values go under the current user's hive, and CreateSubKey
            // opens or creates the subkey.
            Microsoft.Win32.RegistryKey keyHKLM = Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey adKey = keyHKLM.CreateSubKey(@"Software\Exam-GIBDD\ExamBook");

            try
            {
                string s1 = System.Windows.Forms.Application.StartupPath;
                adKey.SetValue("Path", s1);
                // The stored MAC hash is what the windows compare against
                // Code.Computing.GetHashMacAddress() when the key file check fails.
                adKey.SetValue("Greca", Code.Computing.GetHashMacAddress());
            }
            finally
            {
                if (adKey != null)
                    adKey.Close();
            }
        }

        /// <summary>
        /// Загрузить ключи из реестра 
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> LoadRegedit()
        {
            Microsoft.Win32.RegistryKey keyHKLM = Microsoft.Win32.Registry.CurrentUser;

            // CreateSubKey also creates the key if it is absent, so a first run still reads
            // successfully.
            Microsoft.Win32.RegistryKey adKey = keyHKLM.CreateSubKey(@"Software\Exam-GIBDD\ExamBook");

            System.Collections.Generic.Dictionary<string, string> dict = null;

            try
            {
                string path = (string)adKey.GetValue("Path");
                // Missing values become empty strings.
                path = string.IsNullOrEmpty(path) ? string.Empty : path;
                string greca = (string)adKey.GetValue("Greca");
                greca = string.IsNullOrEmpty(greca) ? string.Empty : greca;
                
                // The dictionary holds both "Greca" and "Path" entries whenever no exception
                // occurs, so callers index "Greca" directly.
                dict =  new System.Collections.Generic.Dictionary<string, string>();
                dict.Add("Greca", greca);
                dict.Add("Path", path);
            }
            finally
            {
                if (adKey != null)
                    adKey.Close();
            }

            return dict;
        }

        private sealed class DataStoreBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type name is checked. The assembly name is ignored.
                if (typeName != typeof(DataStore).FullName)
                    throw new SerializationException();

                return typeof(DataStore);
            }
        }

        /// <summary>
        /// UTF-7 is used for every string-to-byte conversion here. Changing the encoding would
        /// change every hash and ciphertext and invalidate existing key files.
        /// </summary>
        private UTF7Encoding utf7 = new UTF7Encoding();
        private SHA1Managed SHA1 = new SHA1Managed();

        private SymmetricAlgorithm codec;

        /// <summary>
        /// Constructing a GrecaA queries the database during field initialization, before any
        /// constructor body runs.
        /// </summary>
        private GrecaA codecAnchor = new GrecaA();

        /// <summary>
        /// This is read once when the type initializes. A missing "TaskDB" entry makes the class
        /// unusable, because type initialization throws.
        /// </summary>
        private static string connStrTaskDB = ConfigurationManager.ConnectionStrings["TaskDB"].ConnectionString;

        private string idAnchor = string.Empty;
        private string send = string.Empty;
        private byte[] computingIndividual;
        /// <summary>
        /// This holds the row's expected user hash, which CheckKey and CheckKeyFile compare
        /// against.
        /// </summary>
        private byte[] receivedBase;

        #endregion
    }
}
