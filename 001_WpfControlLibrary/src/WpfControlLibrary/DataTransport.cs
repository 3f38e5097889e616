using System;
using System.Collections;

namespace WpfControlLibrary
{
    /// <summary>
    /// Команда запроса к сервису разработчика
    /// </summary>
    public enum Command
    {
        None,
        RestartRequested,
        CheckKeyHASH,
        CheckKeyCOUPON
    }

    /// <summary>
    /// Пакет обмена с сервисом разработчика (BinaryFormatter)
    /// </summary>
    [Serializable]
    public class DataTransport
    {
        private Command command = Command.None;
        private Hashtable hashTable = new Hashtable();
        private string version;

        public Command Command
        {
            get { return command; }
            set { command = value; }
        }

        public Hashtable HashTable
        {
            get { return hashTable; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
