using System.Data.SqlTypes;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Threading;

using ContextMenu = System.Windows.Controls.ContextMenu;
using Cursor = System.Windows.Input.Cursor;
using ExamBook.Code;
using SerializeClient;
using WpfControlLibrary;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using Cursors = System.Windows.Input.Cursors;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using PrintDialog = System.Windows.Controls.PrintDialog;
using RadioButton = System.Windows.Controls.RadioButton;
using TabItem = System.Windows.Controls.TabItem;

namespace ExamBook
{
	/// <summary>
	/// Категория
	/// </summary>
	enum Category
	{
		/// <summary>
		/// Member order fixes the underlying values 0..3, so reordering changes any stored or
		/// compared numbers.
		/// </summary>
		AB,
		CD,
		All,
		OnlyCD,
	}

	/// <summary>
	/// Состояния книги ЭБ
	/// </summary>
	internal enum StateDocument
	{
		/// <summary>
		/// None is 0, the default for an unset state field.
		/// </summary>
		None,
		Text,
		TextUnderline,
		Comment
	}

	/// <summary>
	/// Экраны (слои) окна экзамена
	/// </summary>
	internal enum StateScreen
	{
		Logotype,
		Code,
		Instruct,
		Exam,
		Confirm,
		ErrorQuery,
		ErrorExecuteServer,
		InstructMSK,
		ExamMSK,
		QueryMSK,
		Verdict,
		ErrorQueryMSK,
		ErrorExecuteServerMSK,
		SecondPhaseMSK,
		/// <summary>
		/// Состояния строк ProgressGrid и ResultGrid: идёт экзамен (Exam) и разбор ошибок (ErrorQuery)
		/// </summary>
		TestState = Exam,
		ErrorState = ErrorQuery
	}

	/// <summary>
	/// Итог экзамена
	/// </summary>
	internal enum ExamResult
	{
		Failure,
		Success,
		Excellent,
		MoreExam
	}
}
