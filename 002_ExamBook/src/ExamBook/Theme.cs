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
