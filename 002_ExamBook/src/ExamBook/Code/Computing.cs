/*
 * Builds a per-machine identifier from hardware data and uses it to ask a remote server about
 * payment, to redeem coupons and to compare the running version with the current one. The static
 * initializer of user_id computes the identifier once with variant 3. That joins the system disk's
 * volume serial, the first Ethernet MAC, part of the board UUID and the processor ID, then reduces
 * them to an uppercase MD5 hex string. The payment check and the coupon call each have two
 * overloads: one posts form data straight to a PHP page and reports failures through
 * ErrorMessageConnection, the other sends a DataTransport command through SerializeClient.Client
 * and reads its 'check' entry back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace ExamBook.Code
{
	class Computing
	{
		/// <summary>
		/// Computed during type initialization; if СodingId throws here, the type initializer fails
		/// and every later use of Computing throws TypeInitializationException.
		/// </summary>
		private static string user_id = СodingId(3);
		public static string User_id => user_id; 

		public static void StartBrowser(string url)
		{
			// Any exception from starting the process is caught and shown as an error box, so
			// callers never see it.
			try
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
			}
			catch
			{
				MessageBox.Show("Браузер по умолчанию не найден!", "Ошибка запуска браузера", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Вызов страницы на сайте разработчика для проверки ключа и возврат её ответа.
		/// </summary>
		/// <param name="hash">Номер компьютера</param>
		/// <param name="form">Это окно для указателя мыши "Занят"</param>
		/// <returns></returns>
		public static string CheckPayment(string hash, Form form)
		{
			// Stays null when any request step fails, so callers get null rather than an exception
			// once the error has been shown.
			string responseFromServer = null;
			// The page name is appended directly, so pathTickets must already end with the '/'
			// that precedes it.
			string pathTickets = SerializeClient.Pathes.pathTickets + "check.php";
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pathTickets);
				request.ContentType = "application/x-www-form-urlencoded";
				request.Method = "POST";
				request.PreAuthenticate = false;

				using (var streamWriter = new StreamWriter(request.GetRequestStream()))
				{
					// The id is written without form encoding, which works while it holds only
					// characters such as the hex produced by СodingId.
					string post_data = "user_id=" + hash;
					streamWriter.Write(post_data);
					streamWriter.Flush();
				}

				// GetResponse throws WebException for non-success HTTP statuses, and that is
				// handled below as a ProtocolError.
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					using (StreamReader stream = new StreamReader(response.GetResponseStream()))
					{
						responseFromServer = stream.ReadToEnd();
					}
				}
			}
			catch (WebException exc)
			{
				string mess = string.Format("Ошибка доступа к сайту:\n{0}\n", exc.Message);
				// Only a protocol error carries a server response, so the status code and
				// description are appended just then; a 404, for example, adds '(404)-NotFound'.
				if (exc.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse response = (HttpWebResponse)exc.Response;
					mess += string.Format("Код ошибки: ({0})-{1}\n", (int)response.StatusCode, response.StatusCode);
					mess += string.Format("Описание ошибки: {0}", response.StatusDescription);
				}
				ErrorMessageConnection(form, mess);
			}
			catch (Exception exc1)
			{
				ErrorMessageConnection(form, exc1.Message);
			}
			return responseFromServer;
		}
		/// <summary>
		/// Asks the service through SerializeClient.Client instead of plain HTTP; nothing is caught
		/// here, so whatever Execute throws reaches the caller.
		/// </summary>
		public static string CheckPayment(string hash)
		{
			string responseFromServer = null;
			SerializeClient.Client client = new SerializeClient.Client();
			WpfControlLibrary.DataTransport data = new WpfControlLibrary.DataTransport();
			data.Command = WpfControlLibrary.Command.CheckKeyHASH;
			data.HashTable.Add(key: "hash", value: hash);
			client.Execute(ref data);
			// Execute may replace data.Command; a result of None, or a reply without a 'check'
			// key, leaves the return value null.
			if (data.Command != WpfControlLibrary.Command.None && data.HashTable.ContainsKey("check"))
			{
				responseFromServer = data.HashTable["check"].ToString();
			}
			return responseFromServer;
		}

		/// <summary>
		/// Вызов страницы на сайте разработчика для активации купона и возврат её ответа.
		/// </summary>
		/// <param name="user_id">Номер компьютера</param>
		/// <param name="coupon_key">Номер активационного купона</param>
		/// <param name="form">Это окно для указателя мыши "Занят"</param>
		/// <returns></returns>
		public static string CouponPayment(string user_id, string coupon_key, Form form)
		{
			// Follows the same request and error flow as the form-based CheckPayment, but targets
			// coupon.php and posts both fields.
			string responseFromServer = null;
			string pathTickets = SerializeClient.Pathes.pathTickets + "coupon.php";
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pathTickets);
				request.ContentType = "application/x-www-form-urlencoded";
				request.Method = "POST";
				request.PreAuthenticate = false;

				using (var streamWriter = new StreamWriter(request.GetRequestStream()))
				{
					string post_data = string.Format("user_id={0}&coupon_key={1}", user_id, coupon_key);
					streamWriter.Write(post_data);
					streamWriter.Flush();
				}

				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					using (StreamReader stream = new StreamReader(response.GetResponseStream()))
					{
						responseFromServer = stream.ReadToEnd();
					}
				}
			}
			catch (WebException exc)
			{
				string mess = string.Format("Ошибка доступа к сайту:\n{0}\n", exc.Message);
				if (exc.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse response = (HttpWebResponse)exc.Response;
					mess += string.Format("Код ошибки: ({0})-{1}\n", (int)response.StatusCode, response.StatusCode);
					mess += string.Format("Описание ошибки: {0}", response.StatusDescription);
				}
				ErrorMessageConnection(form, mess);
			}
			catch (Exception exc1)
			{
				ErrorMessageConnection(form, exc1.Message);
			}
			return responseFromServer;
		}
		public static string CouponPayment(string user_id, string coupon_key)
		{
			string responseFromServer = null;
			SerializeClient.Client client = new SerializeClient.Client();
			WpfControlLibrary.DataTransport data = new WpfControlLibrary.DataTransport();
			// The reply is read from the same 'check' key as in the hash check.
			data.Command = WpfControlLibrary.Command.CheckKeyCOUPON;
			data.HashTable.Add(key: "user_id", value: user_id);
			data.HashTable.Add(key: "coupon_key", value: coupon_key);

			client.Execute(ref data);
			if (data.Command != WpfControlLibrary.Command.None && data.HashTable.ContainsKey("check"))
			{
				responseFromServer = data.HashTable["check"].ToString();
			}
			return responseFromServer;
		}

		/// <summary>
		/// На окне меняет указатель мыши и показывает сообщение об ошибке
		/// </summary>
		/// <param name="form">это окно для указателя мыши "Занят"</param>
		/// <param name="mess">Текст для окна об ошибке</param>
		private static void ErrorMessageConnection(Form form, string mess)
		{
			// Restores the arrow cursor that the caller replaced with the busy one before the
			// request; form is dereferenced, so it must not be null.
			form.Cursor = Cursors.Arrow;
			MessageBox.Show(mess + "\nПопробуйте повторить попытку позже или\nотправьте письмо Разработчику на Email\ndeveloper@driving-tests.example и укажите 'Номер ошибки'." +
				"\nВ ответ Вам будет выслан ключ активации!", "Ошибка подключения", MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		/// <summary>
		/// Проверка наличия новой версии программы и предложение перейти на сайт для её скачивания.
		/// </summary>
		public static void CheckVersion()
		{
			try
			{
				// IsEqualsVersion contacts the server on every read, so each CheckVersion call
				// makes one request.
				if (!IsEqualsVersion)
				{
					MessageBoxResult result = MessageBox.Show("Доступны обновления в экзаменационных билетах ГИБДД."
						+ "  Скачайте на сайте \"www.driving-tests.example\" установщик \"ExamBookInstall.exe\"."
						+ "  Найдите этот скачанный файл в загрузках браузера, щелкните по нему правой кнопкой мыши " +
						"и выполните в контекстном меню команду 'Запуск от имени администратора'.\n"
						+ "Программа обновится с сохранением прежней регистрации!"
						+ "\n\nПерейти на сайт Разработчика 'www.driving-tests.example' для скачивания обновленной программы ExamBook?",
						"Прочтите внимательно это уведомление", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No);

					// Declining throws into the empty catch below, which skips opening the site
					// and shutting down; any other failure in the check is swallowed the same way.
					if (result == MessageBoxResult.No) { throw new Exception(); }

					StartBrowser("https://driving-tests.example/");
					// Shutdown follows the browser launch even if StartBrowser could only show its
					// error box.
					Application.Current.Shutdown();
				}
			}
			catch { }
		}
		/// <summary>
		/// Выясняет текущую версию  программы от Разработчика у Клиента и у Порта и если совпадает возвращает флаг True
		/// </summary>
		/// <returns></returns>
		private static bool IsEqualsVersion
		{
			get
			{
				// текущая версия
				string myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
				// получается актуальная версия
				SerializeClient.Client client = new SerializeClient.Client();
				WpfControlLibrary.DataTransport data = new WpfControlLibrary.DataTransport();
				client.ExecutePHP(ref data);
				// When the server supplies no version the local one is reused, making the
				// comparison true so no update is offered.
				string csVersion = data.Version != null ? data.Version : myVersion;

				return String.Equals(myVersion, csVersion);
			}
		}

		#region Получение ключа регистрации
		#region Получение компьютерного Ключа
		/// <summary>
		/// Variant 1 joins volume serial, hashed MAC and UUID; variant 2 uses only the processor
		/// ID; any other value, including the 3 used for user_id, runs the default branch. Every
		/// branch ends in the same MD5 step, giving 32 uppercase hex characters.
		/// </summary>
		public static string СodingId(int variant)
		{
			// Clear user ID
			string user_id = string.Empty;
			try
			{
				using (var md5Hash = MD5.Create())
				{
					switch (variant)
					{
						case 1:
							// Соединение серийного номера диска, хэша MAC адреса и UUID.
							string comp_individual = GetComputingIndividual();
							string hash_mac_address = GetHashMacAddress();
							string uuid = UUID;
							user_id += comp_individual;
							user_id += hash_mac_address;
							user_id += uuid;
							break;
						case 2:
							// Код процессора.
							user_id = GetProcessorId();
							break;
						default:
							// Вычисления с получением кода компьютерного ключа...
							comp_individual = GetComputingIndividual();
							string mac_address = GetMacAddress();
							string processorId = GetProcessorId();
							int maxLength = Math.Max(comp_individual.Length, Math.Max(mac_address.Length, processorId.Length));
							uuid = UUID;
							// The UUID is cut to the length of the longest other part; with an
							// 8-character serial, a 12-character MAC and a 16-character processor
							// ID, maxLength is 16, so the first 16 of the 32 dash-free UUID
							// characters are used.
							string uuid_add = uuid.Substring(0, Math.Min(uuid.Length, maxLength));
							user_id += comp_individual;
							user_id += mac_address;
							user_id += uuid_add;
							user_id += processorId;
							break;
					}

					// Hashing makes the key a fixed length whatever the component lengths, and it
					// changes if any component changes.
					user_id = GetMd5Hash(md5Hash, user_id).ToUpper();
				}
				if (string.IsNullOrEmpty(user_id))
				{ throw new Exception(string.Format("(ExamBook)Computing.cs: user_id is null or empty!")); }
			}
			catch (Exception exc)
			{
				// The error message is posted to the exception page, then a new message-less
				// Exception is thrown; if the post itself fails, that exception propagates
				// instead.
				string path = SerializeClient.Pathes.pathTickets + "exception/";
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path + "got_exception.php");
				request.ContentType = "application/x-www-form-urlencoded";
				request.Method = "POST";
				using (var streamWriter = new StreamWriter(request.GetRequestStream()))
				{
					string post_data = string.Format("messErr={0}", exc.Message);
					streamWriter.Write(post_data);
					streamWriter.Flush();
				}
				throw new Exception();
			}
			return user_id;
		}
		private static string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, string input)
		{
			// Each of the 16 hash bytes becomes two lowercase hex digits, 32 characters in all;
			// СodingId uppercases them afterwards.
			byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

			StringBuilder sBuilder = new StringBuilder();

			for (int i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}
			return sBuilder.ToString();
		}
		/// <summary>
		/// Получение ключа процессора
		/// </summary>
		/// <returns></returns>
		private static string GetProcessorId()
		{
			string processorID = string.Empty;
			ManagementClass mc = new ManagementClass("win32_processor");
			ManagementObjectCollection moc = mc.GetInstances();
			foreach (ManagementObject mo in moc)
			{
				// Only the first processor instance is ever examined; a null processorID on it
				// ends the loop with an empty result.
				if (processorID == "")
				{
					if (mo.Properties["processorID"].Value == null) break;
					processorID = mo.Properties["processorID"].Value.ToString();
					break;
				}
			}
			return processorID.Trim();
		}
		/// <summary>
		/// Получение ключа материнской платы
		/// </summary>
		/// <returns></returns>
		private static string UUID
		{
			get
			{
				string motherboard = string.Empty;
				ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct");
				ManagementObjectCollection moc = mc.GetInstances();
				foreach (ManagementObject mo in moc)
				{
					// Keeps the UUID of the first product instance whose value is non-empty.
					motherboard = mo.Properties["UUID"].Value.ToString();
					if (!string.IsNullOrEmpty(motherboard)) break;
				}
				//remove all dashes
				for (int i = 0; i < motherboard.Length; i++)
				{
					if (Char.IsPunctuation(motherboard, i))
					{
						// Stepping i back after a removal makes the character that slides into
						// position i get checked too; this strips dashes from the UUID.
						motherboard = motherboard.Remove(i--, 1);
					}
				}
				if (string.IsNullOrEmpty(motherboard))
				{
					// Falls back to the hashed MAC when no UUID remained, so the property does not
					// return empty.
					motherboard = GetHashMacAddress();
				}
				return motherboard.Trim();
			}
		}
		/// <summary>
		/// Получение Hash fo MacAddress
		/// </summary>
		/// <returns></returns>
		public static string GetHashMacAddress()
		{
			string s = "";
			foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Takes the first adapter reported as Ethernet; with none, s stays empty and the
				// hash below is of an empty input.
				if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
				{
					s = adapter.GetPhysicalAddress().ToString();
					break;
				}
			}
			// SHA-1 yields 20 bytes; BitConverter formats them as pairs joined by dashes, and the
			// loop strips the dashes, leaving 40 uppercase hex characters.
			var sha1 = new SHA1Managed().ComputeHash(new UTF7Encoding().GetBytes(s));
			s = BitConverter.ToString(sha1);
			for (int i = 0; i < s.Length; i++)
			{
				if (Char.IsPunctuation(s, i))
				{
					s = s.Remove(i--, 1);
				}
			}
			return s;
		}
		/// <summary>
		/// Получение ключа MAC адреса
		/// </summary>
		/// <returns></returns>
		private static string GetMacAddress()
		{
			string s = "";
			foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Same adapter choice as GetHashMacAddress, but the raw address is returned: 12
				// hex digits for a 6-byte MAC, or empty when no Ethernet adapter exists.
				if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
				{
					s = adapter.GetPhysicalAddress().ToString();
					break;
				}
			}
			return s.Trim();
		}
		/// <summary>
		/// Получение ключа из серийного номера
		/// </summary>
		/// <returns></returns>
		public static string GetComputingIndividual()
		{
			string[] drives = Environment.GetLogicalDrives();
			string serialNumber = "";
			// диск может начинаться не обязательно с "C:\", а  например с "D:\"
			// поэтому берется жесткий диск с наименьшей буквой
			string receivedDrive = "Z";
			// Among local fixed disks (DriveType 3) with a volume serial, keeps the one with the
			// lowest letter, skipping A and B. receivedDrive starts at 'Z', so with C: and D: both
			// fixed, C's serial wins, and a disk at Z: itself is never chosen.
			foreach (string drive in drives)
			{
				string str = drive.Substring(0, 1).ToUpper();
				if (!str.Equals("A") && !str.Equals("B"))
				{
					string path = "Win32_LogicalDisk.DeviceID=\"" + str + ":\"";
					ManagementObject disk = new ManagementObject(path);
					object serNum = disk["VolumeSerialNumber"];
					object driveType = disk["DriveType"];
					object systemName = disk["SystemName"];
					object volumeName = disk["VolumeName"];
					if (serNum != null && driveType != null && driveType.ToString() == "3" && str.ToString().CompareTo(receivedDrive) < 0)
					{
						receivedDrive = str;
						serialNumber = serNum.ToString();
					}
				}
			}
			return serialNumber.Trim();
		}
		#endregion
		#endregion
	}

}
