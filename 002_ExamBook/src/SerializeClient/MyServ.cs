/*
 * Talks to the exam service over HTTP. Pathes picks the base addresses once, in its static
 * constructor, from the key literal, and Client builds its request URLs from them. Execute posts a
 * BinaryFormatter-serialized DataTransport and replaces the caller's object with the one in the
 * reply. ExecutePHP posts only the version as a form field and stores the reply body as the new
 * version. Both methods mark the data with Command.RestartRequested on any failure instead of
 * throwing.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using WpfControlLibrary;

namespace SerializeClient
{
    class Pathes
    {
        static string key = "local1";
        public static string pathVersion;
        public static string pathTickets;

        static Pathes()
        {
            // Only the exact key "local" selects the local addresses; the current key "local1"
            // falls through to the default.
            switch (key)
            {
                case "local":
                    pathVersion = "http://localhost:49181/";
                    pathTickets = "http://localhost:8888/WebClient+ServerPHP/";
                    break;

                default:
                    pathVersion = "https://exam-service.example/";
                    pathTickets = "https://tickets-host.example/pdd/";
                    break;
            }
        }
    }

    class Client
    {
        WebRequest request;
        WebResponse response;

        public void Execute(ref DataTransport data)
        {
            Stream requestStream = null;

            //Создается HttpWebRequest: метод POST
            request = WebRequest.Create(Pathes.pathVersion + "Exam");
            request.Method = "POST";
            request.PreAuthenticate = false;
            request.ContentType = "application/x-www-form-urlencoded";

            try
            {
                requestStream = request.GetRequestStream();

                //Отсылка запроса
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(requestStream, data);
                // Closing the request stream finishes the body before GetResponse is called.
                requestStream.Close();

                //Получение ответа
                response = request.GetResponse();

                //Чтение объекта из ответа
                requestStream = response.GetResponseStream();
                // The same variable now holds the response stream, so the finally block closes
                // whichever stream was opened last.
                bf = new BinaryFormatter();
                // The binder limits which types the reply may contain; any other type throws, and
                // the catch turns that into RestartRequested.
                bf.Binder = new DataTransportBinder();
                data = (DataTransport)bf.Deserialize(requestStream);
            }
            catch
            {
                // data keeps the object that was sent, with only its Command changed.
                data.Command = Command.RestartRequested;
            }
            finally
            {
                if (requestStream != null)
                    requestStream.Close();
            }
        }

        //PHP
        string path = Pathes.pathTickets + "WebClient/";
        /// <summary>
        /// Sends Version as the only form field and overwrites data.Version with the whole reply
        /// body, unparsed.
        /// </summary>
        public void ExecutePHP(ref DataTransport data)
        {
            //Проверка версии
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(path + "GetVersion.php");
                req.ContentType = "application/x-www-form-urlencoded";
                req.Method = "POST";
                using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                {
                    string postData = string.Format("Version={0}", data.Version);
                    sw.Write(postData);
                    sw.Flush();
                }

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    data.Version = sr.ReadToEnd();
                }
            }
            catch
            {
                data.Command = Command.RestartRequested;
            }
        }

        /// <summary>
        /// Из ответа сервиса читаются только DataTransport и типы его полей
        /// </summary>
        private sealed class DataTransportBinder : SerializationBinder
        {
            /// <summary>
            /// Matches by full type name only and ignores the assembly name; three types pass, and
            /// everything else throws SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in new Type[] { typeof(DataTransport), typeof(Command), typeof(Hashtable) })
                    if (typeName == type.FullName)
                        return type;

                throw new SerializationException();
            }
        }
    }
}
