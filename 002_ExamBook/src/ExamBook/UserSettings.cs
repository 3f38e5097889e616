/*
 * Persists per-install settings as a BinaryFormatter file at Data\App.settings. The constructor
 * starts from ObjUserSettings defaults, then loads the file. It keeps the file's values only when
 * the stored machine hash equals the hash of the current machine identifier. Any read or
 * deserialize error leaves the defaults in place. Save serializes the current values together with
 * the current hash. Greca takes IdAnchor from here when it validates the key file.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Security.Cryptography;

namespace ExamBook
{
    /// <summary>
    /// This is the serialized snapshot. Its field initializers are the defaults a fresh install
    /// gets.
    /// </summary>
    [Serializable]
    internal class ObjUserSettings
    {
        public string IdAnchor
        {
            get { return idAnchor; }

            set { idAnchor = value; }
        }

        public int CountStarting
        {
            get { return countStarting; }

            set { countStarting = value; }
        }

        public string LogotypeUser
        {
            get { return logotypeUser; }

            set { logotypeUser = value; }
        }

        public string NameSettings { get { return nameSettings; } }

        public byte[] ComputingIndividual
        {
            get { return computingIndividual; }
            set { computingIndividual = value; }
        }

        public string PasswordLogotype
        {
            get { return passwordLogotype; }
            set { passwordLogotype = value; }
        }

        /// <summary>
        /// The default "0" is not valid base64, so Greca's constructor treats it as id 0 and picks
        /// a random anchor row.
        /// </summary>
        string idAnchor = "0";
        int countStarting = 1;
        string logotypeUser = "LogotypeBook.jpg";
        string nameSettings = @"Data\App.settings";
        byte[] computingIndividual = new byte[10];
        string passwordLogotype = string.Empty;
    }

    internal class UserSettings
    {
        public UserSettings()
        {
            ObjUserSettings dataSettings = new ObjUserSettings();
            IdAnchor = dataSettings.IdAnchor;
            CountStarting = dataSettings.CountStarting;
            LogotypeUser = dataSettings.LogotypeUser;
            // This is hashed like Greca.computingIndividual (SHA-1 over UTF-7 bytes), so settings
            // and key file agree on the machine.
            ComputingIndividual = this.SHA1.ComputeHash(utf7.GetBytes(Code.Computing.GetComputingIndividual()));
            PasswordLogotype = dataSettings.PasswordLogotype;

            try
            {
                byte[] data;
                // The relative path is resolved against the current working directory, while Save
                // resolves it against the startup path.
                using (FileStream fs = System.IO.File.OpenRead(this.nameSettings))
                {
                    data = new byte[fs.Length];
                    fs.Read(data, 0, data.Length);
                }


                dataSettings = new ObjUserSettings();
                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder limits deserialization to ObjUserSettings.
                    bf.Binder = new SettingsBinder();
                    dataSettings = (ObjUserSettings)bf.Deserialize(ms);

                    ms.Flush();
                }

                // A settings file from another machine is ignored and the defaults stay, but
                // ComputingIndividual keeps this machine's hash.
                if (string.Equals(BitConverter.ToString(dataSettings.ComputingIndividual), BitConverter.ToString(ComputingIndividual)))
                {
                    IdAnchor = dataSettings.IdAnchor;
                    CountStarting = dataSettings.CountStarting;
                    LogotypeUser = dataSettings.LogotypeUser;
                    PasswordLogotype = dataSettings.PasswordLogotype;
                }
            }
            catch
            {

            }

        }

        public string IdAnchor { get; set; }

        public int CountStarting { get; set; }

        public string LogotypeUser { get; set; }

        public string NameSettings { get { return nameSettings; } }

        public byte[] ComputingIndividual { get; set; }

        public string PasswordLogotype { get; set; }

        public void Save()
        {
            ObjUserSettings data = new ObjUserSettings();
            data.IdAnchor = IdAnchor;
            data.CountStarting = CountStarting;
            data.LogotypeUser = LogotypeUser;
            // Saving the current machine hash lets the constructor accept this file on the next
            // start.
            data.ComputingIndividual = ComputingIndividual;
            data.PasswordLogotype = PasswordLogotype;

            byte[] dataSave;

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, data);

                ms.Flush();

                // GetBuffer includes unused capacity. The trailing bytes are written to disk and
                // ignored when the file is read back.
                dataSave = ms.GetBuffer();
            }

            try
            {
                // File.Create overwrites the file, and the Data folder must already exist.
                string nameFile = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath.Trim(), nameSettings);

                using (FileStream fs = System.IO.File.Create(nameFile))
                {
                    fs.Write(dataSave, 0, dataSave.Length);
                    fs.Flush();
                }
            }
            catch (Exception ex)
            {
                // Write errors are shown to the user instead of propagating.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName != typeof(ObjUserSettings).FullName)
                    throw new SerializationException();

                return typeof(ObjUserSettings);
            }
        }

        private UTF7Encoding utf7 = new UTF7Encoding();
        private SHA1Managed SHA1 = new SHA1Managed();

        private string nameSettings = @"Data\App.settings";
    }
}
