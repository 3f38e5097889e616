// Заглушка веб-сервиса разработчика (сервис лицензий и оплаты), к которому обращаются
// SerializeClient.Client и Code.Computing: …Exam (DataTransport через BinaryFormatter),
// …WebClient/GetVersion.php, …check.php, …coupon.php, …exception/got_exception.php.
// Слушает только loopback на заданном порту и всегда отказывает: оплаты и купона нет.
// Запуск: ExamServer.exe <порт> <версия>
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using WpfControlLibrary;

namespace ExamServer
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string version;

        public Server(int port, string version)
        {
            this.version = version;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // сервер остановлен
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            using (Stream output = context.Response.OutputStream)
            {
                if (path.EndsWith("/Exam"))
                {
                    // Проверка ключа или купона: в ответе "check" пуст - оплата не найдена
                    BinaryFormatter bf = new BinaryFormatter();
                    DataTransport data = (DataTransport)bf.Deserialize(context.Request.InputStream);
                    data.HashTable["check"] = string.Empty;
                    bf.Serialize(output, data);
                    return;
                }

                string text;
                if (path.EndsWith("/GetVersion.php"))
                    text = version;
                else if (path.EndsWith("/check.php") || path.EndsWith("/coupon.php"))
                    text = string.Empty;
                else if (path.EndsWith("/got_exception.php"))
                    text = "OK";
                else
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                output.Write(bytes, 0, bytes.Length);
            }
        }

        public static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("ExamServer: http://127.0.0.1:{0}/, версия {1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
