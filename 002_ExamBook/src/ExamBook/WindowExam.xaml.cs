/*
 * Runs a timed multiple-choice exam window in two presentations: a classic one that shows one
 * question at a time with progress and result grids, and a grid of question cells used when
 * checkFlagExamMSK is checked. The stateScreen field drives the window: key, mouse and clock
 * handlers switch on it, move it to the next screen and call LayerVisible, which brings the
 * matching canvas layer to the front. NewExam resets the answer lists and creates the Task, and a
 * background worker loads it before the exam can start. Answers are stored as 1-based choice
 * numbers, with 0 meaning unanswered. When a clock stops, the round is graded by blocks of five
 * questions and may be extended with extra questions for the blocks that had errors; the verdict
 * screen then lets the user review mistakes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WpfControlLibrary;

namespace ExamBook
{
	public partial class WindowExam : System.Windows.Window
	{				
		/// <summary>
		/// Current screen. Every handler reads it to decide what a key or click means, and
		/// LayerVisible is called after each change to show the matching layer.
		/// </summary>
		private StateScreen stateScreen;
		/// <summary>
		/// Bounds of the font-size search in CorrectFontSize. maxFontSize is read from the rich
		/// text box after InitializeComponent, and ViewDataChanged resets the box to it before each
		/// new question so the search always starts from the largest size.
		/// </summary>
		private int minFontSize = 6, maxFontSize;
		/// <summary>
		/// Loads the question set off the UI thread. It is started from the Code screen, and
		/// fillTaskFlag guards it until its completed handler runs.
		/// </summary>
		private BackgroundWorker backgroundWorkerTasks;
		/// <summary>
		/// Time used in the first 20-question round and in the extra round; the stop handlers show
		/// their sum as the total elapsed time. Both are zeroed in NewExam, and elapsed2 stays 0
		/// when no extra round happens.
		/// </summary>
		private int elapsed1, elapsed2;
		/// <summary>
		/// In the ErrorQuery review, true shows the question's comment instead of its text. Enter
		/// toggles it, and navigation or Escape clears it.
		/// </summary>
		private bool commentFlag;
		/// <summary>
		/// True while tasks are loading. Exam_PreviewKeyDown ignores all keys on the instruction
		/// screens until the completed handler clears it, so the exam cannot start before InitAll
		/// has finished.
		/// </summary>
		private bool fillTaskFlag;
		/// <summary>
		/// First digit key of a two-press answer confirmation, or Key.None when no confirmation is
		/// pending. Only the exact same Key value confirms, so D3 followed by NumPad3 cancels
		/// instead of confirming.
		/// </summary>
		private Key firstKeyAnswer;
		private Task task;
		/// <summary>
		/// Position within listIndex, not a question number; it wraps at both ends when navigating.
		/// </summary>
		private int index;
		/// <summary>
		/// listUserAnswer and listCorrectAnswer are indexed by question position: 0 to 19, then 20
		/// onward for extra questions. A user answer of 0 means unanswered. listIndex holds the
		/// positions still to answer during the exam, and the positions answered wrongly during the
		/// review.
		/// </summary>
		private List<int> listIndex, listUserAnswer, listCorrectAnswer;
		/// <summary>
		/// The numeric value of each member selects a row in the tone tables of music, so Good must
		/// stay 0 and Bad 1.
		/// </summary>
		private enum ExamSuccess { Good, Bad };
		private BackgroundWorker backgroundWorkerMusic;
		/// <summary>
		/// Window settings saved when FullScreen switches on and restored when it switches off.
		/// </summary>
		private bool fullScreen;
		private WindowStyle windowStyle;
		private WindowState windowState;
		private ResizeMode resizeMode;
		/// <summary>
		/// Evaluated once, when the window is created. It is true when Greca's CheckKeyFile
		/// succeeds or when the Greca value from LoadRegedit equals the GetHashMacAddress result,
		/// both trimmed. When false, LayerVisible raises LayerProtection over every screen except
		/// Logotype. NewExam repeats the same test on its own.
		/// </summary>
		private bool IsRegistration = new Greca(new UserSettings().IdAnchor).CheckKeyFile()
			|| Greca.LoadRegedit()["Greca"].Trim() == ExamBook.Code.Computing.GetHashMacAddress().Trim();
		/// <summary>
		/// Colour last returned by ColorPicker, used as the dialog's starting colour the next time.
		/// </summary>
		private System.Drawing.Color colorChoice = System.Drawing.Color.Black;
    /// <summary>
    /// Set when the instruction screen is opened as help from an open question, so Space returns to
    /// that question instead of starting the 20-question clock.
    /// </summary>
    private bool helpFlagMSK;
    /// <summary>
    /// One colour per block of five questions, in block order. AddGridMSK colours each column with
    /// one of them, and MoreExamMSK picks the entries of the blocks that had errors.
    /// </summary>
    private System.Windows.Media.SolidColorBrush[] borderColors = 
		new System.Windows.Media.SolidColorBrush[] {
			System.Windows.Media.Brushes.Green,
			System.Windows.Media.Brushes.Violet, 
			System.Windows.Media.Brushes.Blue, 
			System.Windows.Media.Brushes.Yellow
		};		
		
		public WindowExam()
		{
			InitializeComponent();
			maxFontSize = (int)rtb.FontSize;
			LayerVisible(StateScreen.Logotype);
			backgroundWorkerTasks = new BackgroundWorker();
			backgroundWorkerTasks.DoWork += new DoWorkEventHandler(backgroundWorkerTasks_DoWork);
			backgroundWorkerTasks.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerTasks_RunWorkerCompleted);
			backgroundWorkerMusic = new BackgroundWorker();
			backgroundWorkerMusic.DoWork += new DoWorkEventHandler(backgroundWorkerMusic_DoWork);
			double screenWidth = System.Windows.SystemParameters.MaximizedPrimaryScreenWidth;
      double screenHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
			// Width of each side curtain that leaves a centred 4:3 area at full screen height. For
			// a 1920 by 1080 area, 1080 * 4 / 3 = 1440 and x = (1920 - 1440) / 2 = 240, while each
			// indent may grow to (1920 - 1080) / 2 = 420.
			double x = (screenWidth - screenHeight * 4.0 / 3.0) / 2.0;
			IndentLeft.MaxWidth = IndentRight.MaxWidth = (screenWidth - screenHeight) / 2.0;
			// On screens that are 4:3 or narrower, x is zero or negative, so no curtain width is
			// set and the splitters are hidden instead.
			if(x > 0)
				curtainLeft.Width = curtainRight.Width = x;
			else {
				curtainSplitter.Visibility = curtainSplitterImitation.Visibility = Visibility.Collapsed;
			}
		}

    /// <summary>
    /// Hooks the stop events of the classic clock and of the grid-mode clock, and shows a hand
    /// cursor over the help button through Mouse.OverrideCursor.
    /// </summary>
    private void ExamWindow_Loaded(object s, System.Windows.RoutedEventArgs e) {
			clock.StopClock += new RoutedEventHandler(clock_StopClock);
			clockMSK1.StopClock += new RoutedEventHandler(clockMSK1_StopClock);
			helpButton.MouseEnter += (ss, ee) => { System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand; };
			helpButton.MouseLeave += (ss, ee) => { System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow; };
    }
		/// <summary>
		/// Shows the question at listIndex[index] and the status texts for the current screen.
		/// Callers must keep index inside listIndex. An empty listIndex shows the all-correct
		/// messages and returns before any indexing.
		/// </summary>
		private void ViewDataChanged()
		{
			if(listIndex.Count <= 0) {
				Info1.Text = "Вы МОЛОДЕЦ";
				Info2.Text = "Все ОТЛИЧНО";
				Info3.Text = "Так держать!";
				CorrectFontSize(rtb);
				return;
			}
			// Reset before the new document is loaded so that CorrectFontSize measures from the
			// largest size and not from the size left by the previous question.
			rtb.FontSize = maxFontSize;
			progressGrid.SelectItem(listIndex[index]);
			resultGrid.SelectItem(listIndex[index]);
			// The question number is shown 1-based, so position 0 appears as 1.
			Info1.Text = string.Format("Номер п/п: {0}", listIndex[index] + 1);
			if(stateScreen == StateScreen.Exam) {
				// The answered count is the total minus the pending positions: with 20 questions
				// and 7 left, this shows 13.
				Info2.Text = "Отвечено: " + (listUserAnswer.Count - listIndex.Count).ToString();
				Info3.Text = "Осталось: " + listIndex.Count.ToString();
				image.Source = task.GetImage(listIndex[index]);
				rtb.Document = task.GetText(listIndex[index]);
				CorrectFontSize(rtb);
			}
			else if(stateScreen == StateScreen.ErrorQuery) {
				// user is a 1-based choice, or 0 for no answer. GetText receives it to build the
				// text around the user's choice.
				int user = listUserAnswer[listIndex[index]];
				Info2.Text = user == 0 ? "Без ответа" : string.Format("Ответили: {0}", listUserAnswer[listIndex[index]]);
				Info3.Text = string.Format("Правильно: {0}", listCorrectAnswer[listIndex[index]].ToString());
				// With commentFlag set, only the text box switches to the comment; the question's
				// image stays.
				if(!commentFlag) {
					image.Source = task.GetImage(listIndex[index]);
					rtb.Document = task.GetText(listIndex[index], user);
				}
				else {
					rtb.Document = task.GetComment(listIndex[index]);
				}
				CorrectFontSize(rtb);
			}
		}
		
		/// <summary>
		/// Mid-exam check run after each confirmed answer when currentCheckErrorFlag is checked, to
		/// stop early once the result can only be a failure. Unanswered positions are treated as
		/// correct here, so only given answers count. Correct answers are read fresh from task into
		/// a local copy, and the lists themselves are not changed.
		/// </summary>
		private ExamResult CurrentCheckError()
		{
			int[] user = new int[listUserAnswer.Count];
			int[] correct = new int[listCorrectAnswer.Count];
			listUserAnswer.CopyTo(user);
			listCorrectAnswer.CopyTo(correct);
			// Positive only after extra questions have been added beyond the first 20.
			int morecount = user.Length - 20;
			Hashtable exam = null;
			int counterErrorGeneral = 0;
			for(int i = 0; i < user.Length; i++) {
				exam = task.GetTask(i);
				correct[i] = (int)exam["RIGHT"];
				if(user[i] == 0)
					user[i] = correct[i];
				if(user[i] != correct[i])
					counterErrorGeneral++;
			}
			// In manual ticket mode, three errors fail no matter how they are spread over the
			// blocks.
			if(manualTicketMode.IsChecked.Value) {
				return counterErrorGeneral > 2 ? ExamResult.Failure : ExamResult.Success;
			}
			else {
				// In the extra round, one wrong given answer among the added questions fails;
				// first-round errors are not counted again.
				if(morecount > 0) {
					for(int i = 20; i < user.Length; i++) {
						if(user[i] != correct[i])
							return ExamResult.Failure;
					}
					return ExamResult.Success;
				}
				// First round: the 20 questions form four blocks of five (position / 5). The round
				// fails on more than two errors in total or on two in one block. Errors at 3 and 4
				// give {2,0,0,0} and fail; errors at 3 and 7 give {1,1,0,0} and pass.
				int[] counterError = new int[4];
				int n = 5;
				for(int i = 0; i < 20; i++) {
					if(user[i] != correct[i])
						counterError[i / n]++;
				}
				int counterSum = counterError.Sum();
				int counterMax = counterError.Max();
				return counterSum > 2 || counterMax >= 2 ? ExamResult.Failure : ExamResult.Success;
			}
		}

		/// <summary>
		/// Grades a finished round in automatic ticket mode and, when the first round has one or
		/// two errors in different blocks, sets up the extra round. It returns Failure, Success or
		/// Excellent, or MoreExam once the extra questions are loaded into the lists, grids and
		/// clock. It also overwrites listCorrectAnswer from task, which clock_StopClock relies on
		/// afterwards.
		/// </summary>
		private ExamResult MoreExam()
		{
			int morecount = listUserAnswer.Count - 20;
			Hashtable exam = null;
			for(int i = 0; i < listUserAnswer.Count; i++) {
				exam = task.GetTask(i);
				listCorrectAnswer[i] = (int)exam["RIGHT"];
			}
			// The extra round is already done: its time is recorded, and the result is a pass only
			// if each added answer equals the correct one.
			if(morecount > 0) {
				elapsed2 = clock.ElapsedTime;
				int[] usermore = new int[morecount];
				listUserAnswer.CopyTo(20, usermore, 0, morecount);
				int[] listCA = new int[morecount];
				listCorrectAnswer.CopyTo(20, listCA, 0, morecount);
				for(int i = 0; i < morecount; i++) {
					if(usermore[i] != listCA[i])
						return ExamResult.Failure;
				}
				return ExamResult.Success;
			}
			// First-round time is kept so that the final total can add the extra round's time.
			elapsed1 = clock.ElapsedTime;

			List<int> tasksError = new List<int>();
			int[] counterError = new int[4];
			int[] counterZero = new int[4];
			int n = 5;
			// Unanswered questions are checked first, with the same limits as errors: more than
			// two blanks in total, or two in one block, fail without an extra round.
			for(int i = 0; i < 20; i++) {
				if(listUserAnswer[i] == 0) {
					counterZero[i / n]++;
				}
			}
			int counterSum1 = counterZero.Sum();
			int counterMax1 = counterZero.Max();
			if(counterSum1 > 2 || counterMax1 >= 2)
				return ExamResult.Failure;

			for(int i = 0; i < 20; i++) {
				if(listUserAnswer[i] != listCorrectAnswer[i]) {
					counterError[i / n]++;	//Формирование массива замечаний по всем 4 блокам (0 блок: 0-4, 1 блок: 5-9,...
					tasksError.Add(i);
				}
			}
			counterSum1 = counterError.Sum();	//Счетчик количества замечаний (ошибок)
			counterMax1 = counterError.Max();	//Максимальный счетчик замечаний по блокам

			if(tasksError.Count <= 0)				//Нет ошибок
				return ExamResult.Excellent;
			if(counterSum1 > 2 || counterMax1 >= 2)	//Критерий провала
				return ExamResult.Failure;

			// task.MoreTasks receives the per-block error counts and returns how many extra
			// questions follow the first 20. The new positions start at 20 and become pending
			// entries with zero answers, so counts {1,0,1,0} with a return of 10 give positions 20
			// to 29.
			int len = task.MoreTasks(counterError);
			morecount = 20;
			listIndex.Clear();
			for(int i = morecount; i < morecount + len; i++) {
				listIndex.Add(i);
				listUserAnswer.Add(0);
				listCorrectAnswer.Add(0);
			}
			index = 0;
			progressGrid.Add(len);
			resultGrid.Add(len);
			// The first 20 progress cells are marked as filled, so only the new ones look pending.
			for(int i = 0; i < morecount; i++) {
				progressGrid.FillItem(i);
			}
			// The clock restarts with MaxTime equal to the number of extra questions, just as the
			// first round sets 20 for 20 questions.
			clock.MaxTime = len;
			clock.Restart();
			ViewDataChanged();
			return ExamResult.MoreExam;
		}
		
		/// <summary>
		/// Runs when the classic clock raises StopClock. In automatic mode, MoreExam decides first,
		/// and a MoreExam result keeps the exam running on the extra questions. Otherwise the exam
		/// screen becomes the ErrorQuery review: every position with a wrong or missing answer goes
		/// into listIndex, both grids are filled with the results, and the verdict colour, text and
		/// sound are set.
		/// </summary>
		private void clock_StopClock(object sender, RoutedEventArgs e)
		{
			var examResult = ExamResult.Failure;
			if(autoTicketMode.IsChecked.Value) {
				examResult = MoreExam();
				if(examResult == ExamResult.MoreExam) {
					LayerVisible(stateScreen);
					return;
				}
			}
			else {
				// Manual mode has no extra round, so all of the time counts as first-round time.
				elapsed1 = clock.ElapsedTime;
				elapsed2 = 0;
			}
			listIndex.Clear();

			Hashtable exam = null;
			string[] ticket = new string[listUserAnswer.Count];
			// From here on, the same navigation keys walk through the errors instead of the
			// pending questions.
			progressGrid.StateScreen = resultGrid.StateScreen = stateScreen = StateScreen.ErrorQuery;
			int Counter = 0;
      for(int i = 0; i < listUserAnswer.Count; i++) {
        exam = task.GetTask(i);
        listCorrectAnswer[i] = (int)exam["RIGHT"];
				// The ticket label is NUMBERS_IN_CARD, an underscore, then CARD, because the
				// format swaps the argument order.
				ticket[i] = string.Format("{1}_{0}", exam["CARD"], exam["NUMBERS_IN_CARD"]);
				bool choice = listUserAnswer[i] == listCorrectAnswer[i];
				bool choiceZero = listUserAnswer[i] == 0;
				if(!choice) {
					Counter++;
					// Unanswered questions count as errors and are reviewed with the wrong
					// answers, shown as "Без ответа".
					listIndex.Add(i);
				}
				// The progress cell gets null for unanswered, true for correct and false for
				// wrong, so unanswered cells are marked apart from wrong ones.
				progressGrid.FillItem(i, choiceZero ? (bool?)null : choice);
				resultGrid.FillItem(i, ticket[i], listUserAnswer[i].ToString(), listCorrectAnswer[i].ToString());
      }
			instructBottom.Inlines.Clear();
			var run = new Run("Подсказка: ");
			run.Foreground = new SolidColorBrush(Colors.Red);
			instructBottom.Inlines.Add(new Bold(run));
			var hint = string.Format("  {0}\n{1} {2}",
				"Показать или скрыть СПРАВКУ можно клавишей \"Enter\".",
        "Переход к следующей ошибке клавишами \"стрелок\"", "или клавишами \"+\" и \"-\".");
			instructBottom.Inlines.Add(new Run(hint));
			// Manual mode grades by the plain error count: 0 errors give Excellent, 1 or 2 give
			// Success, 3 or more give Failure. In automatic mode, examResult keeps what MoreExam
			// returned.
			if(manualTicketMode.IsChecked.Value) {
        switch(Counter) {
          case 0: examResult = ExamResult.Excellent; break;
          case 1:
          case 2: examResult = ExamResult.Success; break;
          default: examResult = ExamResult.Failure; break;
        }
      }
      if(examResult == ExamResult.Failure) {
				Exam.Background = System.Windows.Media.Brushes.Red;
				resultLeft.Content = "Экзамен не сдан";
        // The music worker is started only when idle, because BackgroundWorker.RunWorkerAsync
        // throws while a previous run is still busy.
        if(!backgroundWorkerMusic.IsBusy)
					backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Bad);
			}
			else if(examResult == ExamResult.Excellent) {
				Exam.Background = System.Windows.Media.Brushes.Green;
				resultLeft.Content = "Сдано отлично";
				run = new Run("Экзамен сдан на ОТЛИЧНО!!!");
				run.Foreground = new SolidColorBrush(Colors.Green);
				run.FontSize = 60;
				run.FontStyle = FontStyles.Italic;
				instructBottom.Inlines.Clear();
				instructBottom.Inlines.Add(new Bold(run));
				if(!backgroundWorkerMusic.IsBusy)
					backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Good);
			}
			else {
				Exam.Background = System.Windows.Media.Brushes.Green;
				resultLeft.Content = "Экзамен сдан";
				if(!backgroundWorkerMusic.IsBusy)
					backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Good);
			}
			// The total shown is the first round plus any extra round.
			clock.TotalElapsedTime = elapsed1 + elapsed2;
			error.Content = string.Format("Верно {0} из {1}", listUserAnswer.Count - Counter, listUserAnswer.Count);

			LayerVisible(stateScreen);
			// The review starts at the first error. With no errors, listIndex is empty and
			// ViewDataChanged shows the all-correct messages.
			index = 0;
			ViewDataChanged();
		}
		
		
		/// <summary>
		/// Finds the largest font size that lets the document fit without scrolling, using a binary
		/// search between minFontSize and maxFontSize, and searches only when the current size
		/// overflows. With bounds 6 and 20: 13 overflows so b = 13, 9 fits so a = 9, 11 fits so a =
		/// 11, 12 overflows so b = 12, and the loop stops at 11. If even 6 overflows, a stays 6.
		/// </summary>
		private void CorrectFontSize(System.Windows.Controls.RichTextBox rtb)
		{	
			Refresh(rtb);
			if(rtb.ExtentHeight <= rtb.ViewportHeight) {
				return;
			}
			int size = 0;
			int a = minFontSize, b = maxFontSize;
			do {
				size = (a + b) / 2;
				rtb.FontSize = size;
				Refresh(rtb);
				if(rtb.ExtentHeight > rtb.ViewportHeight) {
					b = size;
				}
				else {
					a = size;
				}
			} while(Math.Abs(a - b) > 1);
			rtb.FontSize = a;
		}
		/// <summary>
		/// Makes pending layout and rendering finish before the caller reads measured sizes such as
		/// ExtentHeight. Dispatcher.Invoke at ApplicationIdle priority is synchronous and runs only
		/// after higher-priority work such as layout and render, so the empty delegate acts as a
		/// wait. The element is transparent during that wait, so trial sizes are not seen.
		/// </summary>
		private void Refresh(System.Windows.FrameworkElement elem) {
			elem.Opacity = 0;
			this.Dispatcher.Invoke(new System.Windows.Threading.DispatcherOperationCallback(delegate {
				return elem;
			}), System.Windows.Threading.DispatcherPriority.ApplicationIdle, new object[] { Visibility.Visible });
			elem.Opacity = 1;
		}
		
		/// <summary>
		/// Central keyboard handler for the classic exam and for the screen sequence shared with
		/// grid mode: Logotype, Code, instructions, exam and review. Outside grid mode every key is
		/// marked handled, so controls on the window never receive it. Any exception thrown while
		/// handling a key sends the window to the ErrorExecuteServer screen and stops the clock.
		/// </summary>
		private void Exam_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if(!checkFlagExamMSK.IsChecked.Value)
				e.Handled = true;
			// Auto-repeat is ignored except on the Code screen, where holding an arrow key keeps
			// stepping the manual ticket slider.
			if(e.IsRepeat && stateScreen != StateScreen.Code)
				return;
			else if((stateScreen == StateScreen.Instruct ||
				stateScreen == StateScreen.InstructMSK) && fillTaskFlag)
				return;
			try {
				switch(e.Key) {
					case Key.Return: {
						if(stateScreen == StateScreen.Logotype) {
							stateScreen = StateScreen.Code;
							LayerVisible(stateScreen);
						}
						else if(stateScreen == StateScreen.Code) {
							stateScreen = checkFlagExamMSK.IsChecked.Value ?
								StateScreen.InstructMSK : StateScreen.Instruct;
							// Starting the exam: the flag and the indeterminate progress bar block
							// keys on the instruction screen. NewExam creates the lists and the
							// Task on the UI thread before the worker loads it, because the worker
							// uses task.
							fillTaskFlag = true;
							fillTasks.IsIndeterminate = true;
							LayerVisible(stateScreen);
              var categor = NewExam();
              backgroundWorkerTasks.RunWorkerAsync(categor);
            }
            else if(stateScreen == StateScreen.Instruct) {
							// Leaving the instructions starts the 20-question round, so
							// clock.MaxTime matches the number of questions, as it does in
							// MoreExam.
							stateScreen = StateScreen.Exam;
							clock.MaxTime = 20;
							clock.PreambleTime = "";
							clock.Restart();
							instructBottom.Inlines.Clear();
							var run = new Run("Подсказка: ");
							run.Foreground = new SolidColorBrush(Colors.Red);
							instructBottom.Inlines.Add(new Bold(run));
							string hint = string.Format("  {0} {1}\n{2} {3}",
								"Введите правильный ответ", "нажатием клавиши с нужной цифрой.",
								"Пропустить задачу можно клавишами \"стрелок\"", "или клавишами \"+\" и \"-\"");
							instructBottom.Inlines.Add(new Run(hint));
							ViewDataChanged();
							LayerVisible(stateScreen);
						}
						else if(stateScreen == StateScreen.ErrorQuery) {
							commentFlag = !commentFlag;
							ViewDataChanged();
						}
            else if(stateScreen == StateScreen.Verdict) {
							// Verdict to review: only cells with a given wrong answer become
							// active. Unanswered cells stay inactive because CreateErrorQueryMSK
							// needs a chosen answer to highlight.
							stateScreen = StateScreen.ErrorQueryMSK;
							e.Handled = true;
							foreach(MyBorder m in rootGrid.Children) {
								if(m.UserAnswer != m.RightAnswer && m.UserAnswer != 0)
									m.Active = true;
							}
							LayerVisible(stateScreen);
						}
						else if(stateScreen == StateScreen.SecondPhaseMSK) {
							// Second phase: the added cells, at question positions 20 and up,
							// become active. A total of 25 cells means one extra column, which
							// uses the 5 setting; otherwise the 10 setting is used.
							stateScreen = StateScreen.ExamMSK;
							int totalCountTasks = rootGrid.Children.Count;
							foreach(MyBorder m in rootGrid.Children) {
								if(m.IndexHorizontal >= 20)
									m.Active = true;
							}
							if(totalCountTasks == 25)
								ClockMSK(ModeClockMSK.Restart5);
							else
								ClockMSK(ModeClockMSK.Restart10);
							LayerVisible(stateScreen);
						}
						break;
					}
					// Abandons the exam from almost any screen and returns to the logo, stopping
					// both clocks. It is skipped in QueryMSK and ErrorExecuteServerMSK, where
					// ExamGridMSK_KeyDown uses Escape to close the open question.
					case Key.Escape: {
						if(stateScreen != StateScreen.Logotype && stateScreen != StateScreen.QueryMSK
							&& stateScreen != StateScreen.ErrorExecuteServerMSK) {
							stateScreen = StateScreen.Logotype;
							clock.Stop();
							ClockMSK(ModeClockMSK.Stop);
							firstKeyAnswer = Key.None;
							LayerVisible(stateScreen);
							commentFlag = false;
						}
						break;
					}
					case Key.F5: {
						if(stateScreen == StateScreen.Logotype) {
							FullScreen();
						}
						break;
					}
					// F8 closes the window only from the logo screen, while HyperlinkF8_Click
					// closes it from any screen.
					case Key.F8: {
						if(stateScreen == StateScreen.Logotype)
							this.Close();
						break;
					}
					case Key.D1: case Key.NumPad1: case Key.D2: case Key.NumPad2: case Key.D3: case Key.NumPad3:
					case Key.D4: case Key.NumPad4: case Key.D5: case Key.NumPad5: {
						if(stateScreen != StateScreen.Exam)
							break;
						// Counts the non-empty ANSWER1 to ANSWER5 fields, stopping at the first
						// empty one. A question with three choices gives n = 3, so keys 4 and 5
						// are ignored for it.
						var exam = task.GetTask(listIndex[index]);
						int k,n = 0;
						for(k = 0; k < 5; k++) {
							string keyAnswer = string.Format("ANSWER{0}", k + 1);
							string ka = exam[keyAnswer].ToString().Trim();
							if(ka == string.Empty)
								break;
							n++;
						}
						// Turns a key from either the digit row or the numeric pad into its digit,
						// since the nearer of Key.D0 and Key.NumPad0 gives the right distance. D3
						// and NumPad3 both give 3.
						int answer = Math.Min(Math.Abs((int)e.Key - (int)Key.D0), Math.Abs((int)e.Key - (int)Key.NumPad0));
						if(answer > n)
							break;
						// Two-press confirmation: the first press shows the Confirm layer over the
						// exam, the same key again records the answer, and any other allowed digit
						// key cancels without recording.
						if(firstKeyAnswer == Key.None) {
							firstKeyAnswer = e.Key;
							Answer.Text = "Ваш ответ № " + answer.ToString();
							LayerVisible(StateScreen.Confirm);
						}
						else {
							if(e.Key != firstKeyAnswer) {
								firstKeyAnswer = Key.None;
								LayerVisible(StateScreen.Exam);
							}
							else {
								firstKeyAnswer = Key.None;
								LayerVisible(StateScreen.Exam);
								listUserAnswer[listIndex[index]] = answer;
								progressGrid.FillItem(listIndex[index]);
								resultGrid.RestoreItem(listIndex[index]);
								// Removing the answered position leaves index pointing at the next
								// pending question. When it was the last one, index wraps to 0
								// below.
								listIndex.RemoveRange(index, 1);
                // With the current-check option on, a Failure stops the clock at once and skips
                // showing the next question.
                if(listIndex.Count > 0 && currentCheckErrorFlag.IsChecked.Value) {
                  var examResult = CurrentCheckError();
                  if(examResult == ExamResult.Failure) {
                    clock.StopResult();
                    return;						
                  }
                }
								if(listIndex.Count <= 0)
									clock.StopResult();
								else {
									index = (index >= listIndex.Count) ? 0 : index;
									ViewDataChanged();
								}
							}
						}
						break;
					}
					// In Exam and ErrorQuery these keys step backwards through listIndex with
					// wrap-around; with one entry or none there is nothing to move to. On the Code
					// screen in manual mode, they lower the ticket slider instead.
					case Key.Left: case Key.Up: case Key.Prior: case Key.OemMinus: case Key.Subtract: {
						if(stateScreen == StateScreen.Exam || stateScreen == StateScreen.ErrorQuery) {
							if(listIndex.Count <= 1)
								break;
							// Navigation always returns to the question text and drops any pending
							// confirmation.
							commentFlag = false;
							progressGrid.RestoreItem(listIndex[index]);
							resultGrid.RestoreItem(listIndex[index]);
							index--;
							index = (index < 0) ? listIndex.Count - 1 : index;
							ViewDataChanged();
							firstKeyAnswer = Key.None;
							LayerVisible(stateScreen);
						}
						else if(stateScreen == StateScreen.Code) {
							if(manualTicketMode.IsChecked.Value)
								sliderManualTicket.Value--;
						}
						break;
					}
					case Key.Right: case Key.Down: case Key.Next: case Key.OemPlus: case Key.Add: {
						if(stateScreen == StateScreen.Exam || stateScreen == StateScreen.ErrorQuery) {
							if(listIndex.Count <= 1)
								break;
							commentFlag = false;
							progressGrid.RestoreItem(listIndex[index]);
							resultGrid.RestoreItem(listIndex[index]);
							index++;
							index = (index < listIndex.Count) ? index : 0;
							ViewDataChanged();
							firstKeyAnswer = Key.None;
							LayerVisible(stateScreen);
						}
						else if(stateScreen == StateScreen.Code) {
							if(manualTicketMode.IsChecked.Value)
								sliderManualTicket.Value++;
						}
						break;
					}
					case Key.Space: {
						if(stateScreen == StateScreen.InstructMSK) {
							// helpFlagMSK means the instruction screen was opened as help from an
							// open question, so Space goes back to that question. Otherwise Space
							// starts the 20-question grid exam.
							if(helpFlagMSK) {
								helpFlagMSK = false;
								stateScreen = StateScreen.QueryMSK;
							}
							else { 
								e.Handled = true;
								stateScreen = StateScreen.ExamMSK;
								ClockMSK(ModeClockMSK.Restart20);
							}
						}
						else if(stateScreen == StateScreen.QueryMSK) {
							// Records the highlighted Aquamarine choice as a 1-based answer for
							// the selected cell, greys the cell out and makes it inactive so it
							// cannot be answered again, then checks whether the round should end.
							// With no highlighted choice, the question closes without an answer.
							stateScreen = StateScreen.ExamMSK;
							e.Handled = true;
							for(int i = 0; i < task.listAnswersMSK.Count; i++) {
								if(task.listAnswersMSK[i].Background == System.Windows.Media.Brushes.Aquamarine) {
									MyBorder selBorder = rootGrid.Children[SelectCursor] as MyBorder;
                  selBorder.UserAnswer = i + 1;
                  selBorder.Active = false;
                  selBorder.BorderProgress.Background = selBorder.QueryRTB.Background = selBorder.Background = System.Windows.Media.Brushes.DarkGray;
                  CheckAbortMSK();
                  break;
                }
              }
            }
            LayerVisible(stateScreen);
						break;
					}
				}
			}
			catch {
				stateScreen = StateScreen.ErrorExecuteServer;
				clock.Stop();
				LayerVisible(stateScreen);
			}
		}

    /// <summary>
    /// Resets the state for a new exam and returns the chosen category for the loading worker. It
    /// recreates the three lists with 20 pending, unanswered positions, picks the ticket number and
    /// builds the header labels.
    /// </summary>
    private Categor NewExam() {
			listIndex = new List<int>(20);
			listUserAnswer = new List<int>(20);
			listCorrectAnswer = new List<int>(20);
			// The ticket number comes from the slider in manual mode and is 0 in automatic mode.
			int value = manualTicketMode.IsChecked.Value ? (int)sliderManualTicket.Value : 0;
			// When the same test as IsRegistration fails, manual tickets are folded into 1 to 3 by
			// ((value - 1) % 3) + 1, so ticket 7 gives 1 and ticket 5 gives 2. Automatic mode gets
			// -1.
			if(!new Greca(new UserSettings().IdAnchor).CheckKeyFile() && Greca.LoadRegedit()["Greca"].Trim() != ExamBook.Code.Computing.GetHashMacAddress().Trim()) {
				if(manualTicketMode.IsChecked.Value) {
					value--;
					value %= 3;
					value++;
				}
				else {
					value = -1;
				}					
			}				
			task = new Task(value);
			// NewOrderMode follows the automatic ticket option.
			task.NewOrderMode = autoTicketMode.IsChecked.Value;
			string labelAG = "КАТЕГОРИИ «A», «B», «M» И ПОДКАТЕГОРИИ «А1», «B1»";
			elapsed1 = elapsed2 = 0;
			if(categorCD.IsChecked.Value) {
				labelAG = "КАТЕГОРИИ «C», «D» И ПОДКАТЕГОРИИ «C1», «D1»";
			}											
			string cursantInfo = labelAG;
			if(manualTicketMode.IsChecked.Value) {
				cursantInfo += string.Format(". Билет № {0}", value);
			}
			lblCursantName.Content = cursantInfo;
			lblCursantInfo.Text = "Применяется отделениями МОГТО АТС и РЭР ГИБДД МУ МВД России";
			if(checkFlagExamMSK.IsChecked.Value) {
				lblCursantInfo.Text = "Иванов Пётр Сергеевич, 01.01.1970. ".ToUpper();
				if(categorCD.IsChecked.Value) {
					lblCursantInfo.Text += "Категории ВУ: CD";
				}
				else {
					lblCursantInfo.Text += "Категории ВУ: ABM";
				}
			}
				
			lblCursantName.Foreground = System.Windows.Media.Brushes.White;
			lblCursantName.Background = System.Windows.Media.Brushes.Red;
			for(int i = 0; i < 20; i++) {
				listIndex.Add(i);
				listUserAnswer.Add(0);
				listCorrectAnswer.Add(0);
			}
			index = 0;
      helpFlagMSK = false;
			return categorCD.IsChecked.Value ? Categor.CD : Categor.AB;
    }
		
		/// <summary>
		/// Shows the layer for the given screen. Every child of canvas is first hidden at z-index
		/// 0; then the main layer goes on top, at z-index equal to the child count, and an optional
		/// second layer just under it, so the Confirm prompt appears over a still visible exam.
		/// Layers are looked up by element Name, and Hashtable.Add throws on a duplicate, so each
		/// canvas child needs a unique name. The parameter hides the stateScreen field.
		/// </summary>
		private void LayerVisible(StateScreen stateScreen)
		{
			Hashtable hash = new Hashtable();
			foreach(System.Windows.FrameworkElement elem in canvas.Children) {
				hash.Add(elem.Name, elem);
				System.Windows.Controls.Panel.SetZIndex(elem, 0);
				elem.Visibility = Visibility.Hidden;
			}
			int count = hash.Count;
			// In full screen, the mouse cursor is hidden on the classic exam screens; grid mode
			// and the logo and code screens keep it.
			if(fullScreen && stateScreen != StateScreen.Logotype && stateScreen != StateScreen.Code) {
				if(!checkFlagExamMSK.IsChecked.Value)
					System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.None;
				else
					System.Windows.Input.Mouse.OverrideCursor = null;
			}
			else
				System.Windows.Input.Mouse.OverrideCursor = null;

			System.Windows.FrameworkElement visibleElement = null;
			System.Windows.FrameworkElement visibleElement2 = null;
			switch(stateScreen) {
				case StateScreen.Logotype: {
					visibleElement = hash["Logotype"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					resultLeft.Visibility = Visibility.Collapsed;
					resultRight.Visibility = Visibility.Collapsed;
					progressGrid.Restore();
					resultGrid.Restore();
					break;
				}
				case StateScreen.Code: {
					visibleElement = hash["Code"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					visibleElement2 = hash["Logotype"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement2, count - 1);
					break;
				}
				case StateScreen.Exam: {
					// The Exam layer's background is set back to blue, because clock_StopClock
					// turns it red or green for the verdict.
					visibleElement = hash["Exam"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					(hash["Exam"] as System.Windows.Controls.Grid).Background = System.Windows.Media.Brushes.Blue;
					break;
				}
				case StateScreen.Confirm: {
					visibleElement = hash["ConfirmAnswer"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					visibleElement2 = hash["Exam"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement2, count - 1);
					break;
				}
				case StateScreen.Instruct: {
					visibleElement = hash["Instruct"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					break;
				}
				case StateScreen.ErrorQuery: {
					visibleElement = hash["Exam"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					resultLeft.Visibility = Visibility.Visible;
					resultRight.Visibility = Visibility.Visible;
					break;
				}
				case StateScreen.ErrorExecuteServer: {
					visibleElement = hash["ErrorExecuteServer"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					visibleElement2 = hash["Logotype"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement2, count - 1);
					// Forces a render so that the error layer appears at once.
					Refresh(this);
					break;
				}
				/*  Начало Экзамена */
				case StateScreen.InstructMSK: {
					visibleElement = hash["InstructMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					break;
				}
				case StateScreen.ExamMSK: {
					visibleElement = hash["ExamGridMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					BorderResultMSK.Background = System.Windows.Media.Brushes.White;
					ProgressGridMSK.Visibility = Visibility.Visible;
					ProgressLabelMSK.Visibility = Visibility.Collapsed;
					break;
				}
				case StateScreen.QueryMSK: {
					visibleElement = hash["QueryMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					break;
				}
				case StateScreen.Verdict: {
					visibleElement = hash["VerdictMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					visibleElement2 = hash["ExamGridMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement2, count - 1);
					HelpBorderMSK.Visibility = Visibility.Collapsed;
					CommentBorderMSK.Visibility = Visibility.Visible;
					answerButton.Visibility = Visibility.Hidden;
					break;
				}
				case StateScreen.ErrorQueryMSK: {
					visibleElement = hash["ExamGridMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					break;
				}
				case StateScreen.ErrorExecuteServerMSK: {
					visibleElement = hash["QueryMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					break;
				}
				case StateScreen.SecondPhaseMSK: {
					visibleElement = hash["SecondPhaseMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement, count);
					visibleElement2 = hash["ExamGridMSK"] as System.Windows.FrameworkElement;
					System.Windows.Controls.Panel.SetZIndex(visibleElement2, count - 1);
					break;
				}
			}
			// When IsRegistration is false, LayerProtection is placed above all layers on every
			// screen except the logo.
			if(!IsRegistration && stateScreen != StateScreen.Logotype) {
				LayerProtection.Visibility = Visibility.Visible;
				System.Windows.Controls.Panel.SetZIndex(LayerProtection, count + 1);
			}
			if(visibleElement != null) {
				visibleElement.Visibility = Visibility.Visible;
				if(visibleElement2 != null)
					visibleElement2.Visibility = Visibility.Visible;
			}
		}
		
		/// <summary>
		/// Plays five beeps, with result selecting the table row. Good gives rising tones from 1000
		/// to 4000 Hz; Bad gives falling tones from 200 to 60 Hz; both rows use the same durations
		/// in milliseconds. Console.Beep blocks, which is why this runs on backgroundWorkerMusic.
		/// </summary>
		private void music(ExamSuccess result)
		{
			int[,] arrhz = { { 1000, 2000, 2500, 3000, 4000 }, { 200, 160, 140, 100, 60 } };
			int[,] arrms = { { 200, 180, 160, 160, 300 },{ 200, 180, 160, 160, 300 } };
			for(int i = 0; i < 5; i++)
				System.Console.Beep(arrhz[(int)result, i], arrms[(int)result, i]);
		}
		
		private void backgroundWorkerMusic_DoWork(object sender, DoWorkEventArgs e)
		{
			music((ExamSuccess)e.Argument);
		}
		
		/// <summary>
		/// Runs on the worker thread. Only task.InitAll happens here; all UI work is left to the
		/// completed handler.
		/// </summary>
		private void backgroundWorkerTasks_DoWork(object sender, DoWorkEventArgs e)
		{
			try {
        var categor = (Categor)e.Argument;
			  task.InitAll(categor);
			}
			catch {
				// A failed load clears the flag so keys are accepted again. The completed handler
				// still runs, clears it too and shows the load error.
				fillTaskFlag = false;
				throw;
			}
		}

    /// <summary>
    /// Runs on the UI thread after loading. On success in grid mode, it resets the grid-mode layer
    /// and builds the first round's cells with all four block colours; the classic exam needs
    /// nothing more, because NewExam has already filled its lists. In every case, the loading flag
    /// and the progress animation are cleared, and the instruction screen then accepts keys again.
    /// </summary>
    private void backgroundWorkerTasks_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      if(e.Error != null) {
        // Экзамен не начинается на незагруженных задачах: слой ошибки, выход клавишей Esc.
        stateScreen = StateScreen.ErrorExecuteServer;
        LayerVisible(stateScreen);
      }
      else if(checkFlagExamMSK.IsChecked.Value) {
        HelpBorderMSK.Visibility = Visibility.Visible;
        CommentBorderMSK.Visibility = Visibility.Collapsed;
        answerButton.Visibility = Visibility.Visible;
        ProgressGridMSK.Children.Clear();
        BorderResultMSK.Background = System.Windows.Media.Brushes.White;
        ProgressGridMSK.Visibility = Visibility.Visible;
        ProgressLabelMSK.Visibility = Visibility.Collapsed;
        rootGrid.Children.Clear();
        AddGridMSK(borderColors);
      }
      fillTasks.IsIndeterminate = false;
      fillTaskFlag = false;
    }

    /// <summary>
    /// Removes both side indents and hides the splitters, giving the exam area the full width.
    /// </summary>
    private void CurtainPanel_Click(object sender, RoutedEventArgs e)
		{
			IndentLeft.Width = new System.Windows.GridLength(0);
			IndentRight.Width = new System.Windows.GridLength(0);
			curtainSplitter.Visibility = curtainSplitterImitation.Visibility = Visibility.Collapsed;
		}
			
		/// <summary>
		/// Applies a picked colour to the text of both curtain labels; Cancel leaves them
		/// unchanged.
		/// </summary>
		private void CurtainForeground_Click(object sender, RoutedEventArgs e)
		{
			bool choice;
			var color = ColorPicker(out choice);
			if(choice)
				lblCurtainRight.Foreground = lblCurtainLeft.Foreground = new SolidColorBrush(color);
		}
			
		private void CurtainBackground_Click(object sender, RoutedEventArgs e)
		{
			bool choice;
			var color = ColorPicker(out choice);
			if(choice)
				MainGrid.Background = borderCurtainLeft.Background = borderCurtainRight.Background = new SolidColorBrush(color);
		}
		/// <summary>
		/// Opens the Windows Forms colour dialog with only the basic palette, starting from the
		/// last colour. choice is false only on Cancel. The ARGB channels are copied into a WPF
		/// colour, and Focus returns keyboard focus to the window so that exam keys keep working.
		/// </summary>
		private System.Windows.Media.Color ColorPicker(out bool choice)
		{
			var colorDialog = new System.Windows.Forms.ColorDialog();
			colorDialog.AllowFullOpen = false;
			colorDialog.Color = colorChoice;
			choice = (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel);
			colorChoice = colorDialog.Color;
			Focus();
			return new System.Windows.Media.Color { A = colorDialog.Color.A, B = colorDialog.Color.B, G = colorDialog.Color.G, R = colorDialog.Color.R };
		}
	
		/// <summary>
		/// Hides the tooltip attached to a Border or a TextBlock when it is closing.
		/// </summary>
		private void Run_ToolTipClosing(object sender, ToolTipEventArgs e)
		{
			if(sender is Border) {
				ToolTip tip = ToolTipService.GetToolTip(sender as Border) as ToolTip;
				tip.Visibility = Visibility.Hidden;
			}
			else if(sender is TextBlock) {
				ToolTip tip = ToolTipService.GetToolTip(sender as TextBlock) as ToolTip;
				tip.Visibility = Visibility.Hidden;
			}
		}
	
		/// <summary>
		/// The hint bar can be dismissed only while questions are being answered.
		/// </summary>
		private void InstructBottom_Click(object sender, RoutedEventArgs e)
		{
			if(stateScreen == StateScreen.Exam)
				instructBottom.Visibility = Visibility.Collapsed;
		}
		
		/// <summary>
		/// Toggles a borderless, topmost, maximized window. ResizeMode is set to CanResizeWithGrip
		/// before being saved, so that is the mode restored later. A window that is already
		/// maximized is hidden and set to Normal first, so the later Maximized assignment is a real
		/// change made with the borderless style, and it is shown again afterwards.
		/// HookSystemKeys.FunHook is called on entry and FunUnHook on exit.
		/// </summary>
		private void FullScreen()
		{
			if(!fullScreen) {
				windowState = WindowState;
				windowStyle = WindowStyle;
				resizeMode = ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
				if(WindowState == System.Windows.WindowState.Maximized) {
					Hide();
					WindowState = System.Windows.WindowState.Normal;
				}
				WindowStyle = System.Windows.WindowStyle.None;
				Topmost = true;
				WindowState = System.Windows.WindowState.Maximized;
				ResizeMode = System.Windows.ResizeMode.NoResize;
				ExamBook.Code.HookSystemKeys.FunHook();
				Visibility = Visibility.Visible;
				fullScreen = true;
				curtainSplitter.Visibility = curtainSplitterImitation.Visibility = Visibility.Collapsed;
			}
			else {
				WindowStyle = windowStyle;
				Topmost = false;
				WindowState = windowState;
				ResizeMode = resizeMode;
				ExamBook.Code.HookSystemKeys.FunUnHook();
				fullScreen = false;
				curtainSplitter.Visibility = curtainSplitterImitation.Visibility = Visibility.Visible;
			}
			TextF5.Text = fullScreen ? "F5 - Оконный режим" : "F5 - Полноэкранный режим";
			Focus();
		}
	
		/// <summary>
		/// Click version of Return on the logo and code screens, with the same start sequence.
		/// </summary>
		private void HyperlinkEnter_Click(object sender, RoutedEventArgs e)
		{
			if(stateScreen == StateScreen.Logotype) {
				stateScreen = StateScreen.Code;
				LayerVisible(stateScreen);
			}
			else if(stateScreen == StateScreen.Code) {
				stateScreen = checkFlagExamMSK.IsChecked.Value ?
					StateScreen.InstructMSK : StateScreen.Instruct;
				fillTaskFlag = true;
				fillTasks.IsIndeterminate = true;
				LayerVisible(stateScreen);
				Categor categor = NewExam();					
				backgroundWorkerTasks.RunWorkerAsync(categor);
			}
			// The hyperlink stops taking keyboard focus after it has been used.
			e.Handled = true;
			(sender as Hyperlink).Focusable = false;
		}
		private void HyperlinkF5_Click(object sender, RoutedEventArgs e)
		{
			if(stateScreen == StateScreen.Logotype) {
				FullScreen();
			}
		}

		private void HyperlinkF8_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Child index, which equals IndexVertical, of the selected grid cell.
		/// </summary>
		private int SelectCursor { get; set; }
		/// <summary>
		/// Child index of the cell under the mouse, or -1 after the mouse leaves a cell. Select
		/// uses it to keep the hover thickness on the cell it unselects.
		/// </summary>
		private int SelectMouseCell { get; set; } 
		/// <summary>
		/// Fills one new grid cell. It adds a number label showing existingCount + i + 1, docked
		/// left, with the question image above the question text, and binds everything to a
		/// canvas's ActualWidth and ActualHeight. A result label is pinned to the canvas's
		/// bottom-right corner. It also copies RIGHT, CARD and NUMBERS_IN_CARD from task.ListTasks
		/// and stores the cell at its question position in borders.
		/// </summary>
		private void ContextBorder(MyBorder border, int existingCount, MyBorder[] borders, int i) {
			var textBlock = new TextBlock();
			textBlock.FontSize = 14;
			textBlock.Margin = new Thickness(0, 0, 2, 0);
			textBlock.Text = (existingCount + i + 1).ToString();
			textBlock.Width = 20;
			textBlock.TextAlignment = System.Windows.TextAlignment.Center;
			var dockPanel = new DockPanel();
			DockPanel.SetDock(textBlock, Dock.Left);
			dockPanel.LastChildFill = true;
			StackPanel stackPanel = new StackPanel();
			var image = new Image ();
			image.Stretch = System.Windows.Media.Stretch.Uniform;
			image.Source = task.GetImageMSK(task.ListTasks[existingCount + i]);
			stackPanel.Children.Add(image);
			// Without an image, the text is centred vertically instead of sitting under the
			// picture with a margin.
			if(image.Source == null) {
				stackPanel.VerticalAlignment = VerticalAlignment.Center;
			}
			else {
				image.Margin = new Thickness(0, 0, 20, 5);
			}
			var rtb = new RichTextBox();
			// The text box is for display only: it is not focusable, shows an arrow cursor and has
			// a hidden context menu.
			rtb.Focusable = false;
			rtb.Cursor = System.Windows.Input.Cursors.Arrow;
			rtb.ContextMenu = new ContextMenu();
			rtb.ContextMenu.Visibility = Visibility.Hidden;
			rtb.BorderThickness = new Thickness(0);
			rtb.Margin = new Thickness(0, 0, 20, 0);
			rtb.Document = task.GetTextQueryMSK(task.ListTasks[existingCount + i]);
			border.QueryRTB = rtb;
			stackPanel.Children.Add(rtb);
			dockPanel.Children.Add(textBlock);
			dockPanel.Children.Add(stackPanel);
			var canvas = new Canvas();
			var binding = new System.Windows.Data.Binding();
			binding.Source = canvas;
			binding.Path = new PropertyPath("ActualWidth");
			dockPanel.SetBinding(System.Windows.FrameworkElement.WidthProperty, binding);
			binding = new System.Windows.Data.Binding();
			binding.Source = canvas;
			binding.Path = new PropertyPath("ActualHeight");
			dockPanel.SetBinding(System.Windows.FrameworkElement.HeightProperty, binding);
			canvas.Children.Add(dockPanel);
			var label = new Label();
			label.FontSize = 12;
			label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
			label.Width = 130;
			label.Height = 25;
			border.ResultLabel = label;			
			label.SetValue(Canvas.RightProperty, 0.0);
			Canvas.SetBottom(label, 0.0);

			canvas.Children.Add(label);
			border.Child = canvas;
			Hashtable hash = task.ListTasks[existingCount + i];
			border.RightAnswer = (int)hash["RIGHT"];
			border.NumTicket = (int)hash["CARD"];
			border.NumQuery = (int)hash["NUMBERS_IN_CARD"];
			borders[existingCount + i] = border;
		}

		/// <summary>
		/// Adds one column of cells per colour to rootGrid and rebuilds the grid with old and new
		/// cells. Cells are kept in question order in borders by IndexHorizontal and laid out
		/// column by column: with 5 rows, column j holds questions 5j to 5j+4, while IndexVertical
		/// = columns * i + j is the cell's child index in row-major order. Each column is one block
		/// of five. Nothing is added when the total would exceed 30.
		/// </summary>
		private void AddGridMSK(params System.Windows.Media.SolidColorBrush[] borderColors) {
			int queryCount = rootGrid.Rows * borderColors.Length; //5 * 4   						
			MyBorder border = null;
			int existingCount = rootGrid.Children.Count;
			// With 5 rows, 20 existing cells allow at most two added columns, because 20 + 10 =
			// 30.
			if(existingCount + queryCount > 30)
				return;
			int selectedHorizontal = 0;
			var borders = new MyBorder[existingCount + queryCount];
			// Existing cells are put back at their question positions, and the selected cell's
			// question position is remembered so that it can be found again after the new layout.
			if(existingCount > 0) {
				for(int i = 0; i < existingCount; i++) {
					border = rootGrid.Children[i] as MyBorder;
					borders[border.IndexHorizontal] = border;
					if(border.IndexVertical == SelectCursor)
						selectedHorizontal = border.IndexHorizontal;
				}
			}
			else {
				SelectCursor = 0;
			}
			for(int i = 0; i < queryCount; i++) {
				border = new MyBorder();
				border.IndexHorizontal = i + existingCount;
				border.Background = System.Windows.Media.Brushes.White;
				border.BorderThickness = new Thickness(2);
				border.CornerRadius = new CornerRadius(5);
				border.MouseDown += new System.Windows.Input.MouseButtonEventHandler(border_MouseDown);
				border.MouseEnter += new System.Windows.Input.MouseEventHandler(border_MouseEnter);
				border.MouseLeave += new System.Windows.Input.MouseEventHandler(border_MouseLeave);
				ContextBorder(border, existingCount, borders, i);
				var borderProgress = new Border();
        border.BorderProgress = borderProgress;
				borderProgress.Margin = new Thickness(5, 5, 0, 20);
				borderProgress.Width = borderProgress.Height = 20;
				borderProgress.BorderBrush = System.Windows.Media.Brushes.Black;
				borderProgress.BorderThickness = new Thickness(1);
				ProgressGridMSK.Children.Add(borderProgress);
			}
			int rows = rootGrid.Rows;
			// With 20 existing and 5 added cells, there are 25 / 5 = 5 columns, so row i = 1,
			// column j = 4 holds question 1 + 5 * 4 = 21 and gets child index 5 * 1 + 4 = 9.
			int columns = (existingCount + queryCount) / rows;
			rootGrid.Children.Clear();
			for(int i = 0; i < rows; i++) {
				for(int j = 0; j < columns; j++) {
					int indexHorizontal = i + rows * j;
					border = borders[indexHorizontal];
					border.IndexVertical = columns * i + j;
					// Only cells without a colour get one, chosen by column j modulo the number of
					// colours passed; old cells keep their colour.
					if(border.BorderColor == null) {
						border.BorderColor = borderColors[j % borderColors.Length]; // 0123 0123 0123 0123 0123
						border.BorderBrush = border.BorderColor;
					}
					// The top and bottom rows get an outer margin; rows past the fifth keep the
					// default margin.
					switch(i) {
						case 0: border.Margin = new Thickness(1, 1, 1, 0); break;
						case 1:	case 2:	case 3: border.Margin = new Thickness(1, 0, 1, 0); break; 
						case 4:	border.Margin = new Thickness(1, 0, 1, 1); break;
					}
					rootGrid.Children.Add(border); 
				}					
			}
			if(existingCount > 0) {
				foreach(MyBorder b in rootGrid.Children) {
					if(b.IndexHorizontal == selectedHorizontal) {
						SelectCursor = b.IndexVertical;
						break;
					}
				}
			}
			// The cursor ends on child existingCount / rows. With 20 existing cells and 5 rows that
			// is child 4, the top cell of the first added column. This overrides the position
			// restored just above.
			border = rootGrid.Children[existingCount / rows] as MyBorder;
			Select(border);
			SelectCursor = existingCount / rows;
			SelectMouseCell = SelectCursor;
		}								
		/// <summary>
		/// Left click on a cell. On the verdict and second-phase screens, any click acts like
		/// Enter. Otherwise an inactive cell is ignored, and an active one is selected and opened
		/// as a question in the exam or as a review in ErrorQueryMSK.
		/// </summary>
		private void border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			if(e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
				return;
			if(stateScreen == StateScreen.Verdict) {
				stateScreen = StateScreen.ErrorQueryMSK;
				e.Handled = true;
				foreach(MyBorder m in rootGrid.Children) {
					if(m.UserAnswer != m.RightAnswer && m.UserAnswer != 0)
						m.Active = true;
				}
				LayerVisible(stateScreen);
				return;
			}
			if(stateScreen == StateScreen.SecondPhaseMSK) {
				stateScreen = StateScreen.ExamMSK;
				e.Handled = true;
				int totalCountTasks = rootGrid.Children.Count;
				foreach(MyBorder m in rootGrid.Children) {
					if(m.IndexHorizontal >= 20)
						m.Active = true;
				}
				if(totalCountTasks == 25)
					ClockMSK(ModeClockMSK.Restart5);
				else
					ClockMSK(ModeClockMSK.Restart10);
				LayerVisible(stateScreen);
				return;
			}
			MyBorder border = sender as MyBorder;
			if(!border.Active)
				return;
			Select(sender);
			if(stateScreen == StateScreen.ExamMSK) {
				stateScreen = StateScreen.QueryMSK;
				CreateQueryMSK();
			}				
			else if(stateScreen == StateScreen.ErrorQueryMSK) {
				stateScreen = StateScreen.ErrorExecuteServerMSK;
				CreateErrorQueryMSK();
			}
			LayerVisible(stateScreen);
		}
		/// <summary>
		/// Moves the thick red selection frame from the cell at SelectCursor to sender, then
		/// updates SelectCursor. The old cell gets its own colour back, at hover thickness 5 if the
		/// mouse is on it and it is active, or 2 otherwise. SelectCursor must still point at the
		/// old cell when this runs.
		/// </summary>
		private void Select(object sender) {
      MyBorder border = rootGrid.Children[SelectCursor] as MyBorder;
      border.BorderBrush = border.BorderColor;
      if(SelectMouseCell == SelectCursor && border.Active) {
        border.BorderThickness = new Thickness(5);
      }
      else {
        border.BorderThickness = new Thickness(2);
      }
      border = sender as MyBorder;
			border.BorderThickness = new Thickness(10);
			border.BorderBrush = System.Windows.Media.Brushes.Red;
			SelectCursor = border.IndexVertical;			
		}
		/// <summary>
		/// Draws a hover frame of thickness 5 on active cells other than the selected one.
		/// SelectMouseCell tracks the cell even when it is inactive.
		/// </summary>
		private void border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
			MyBorder border = sender as MyBorder;
			SelectMouseCell = border.IndexVertical;
			if(border.IndexVertical == SelectCursor || !border.Active)
				return;
			border.BorderThickness = new Thickness(5);			
			border.BorderBrush = border.BorderColor;			
		}

		private void border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
			MyBorder border = sender as MyBorder;
			SelectMouseCell = -1;
			if(border.IndexVertical == SelectCursor || !border.Active)
				return;
			border.BorderThickness = new Thickness(2);			
			border.BorderBrush = border.BorderColor;			
		}
		
		/// <summary>
		/// Keyboard handler for the grid screens. In the grid, Left and Right step through child
		/// indexes, that is along rows, skipping inactive cells without wrapping; Up and Down step
		/// in question order, which runs down the columns, through PreviousQuery and NextQuery.
		/// Inside an open question, Left and Right change the question in question order, and Up
		/// and Down move the highlighted choice with wrap-around.
		/// </summary>
		private void ExamGridMSK_KeyDown(object sender, KeyEventArgs e) {
			if(e.IsRepeat)
				return;
			if(stateScreen != StateScreen.ExamMSK && stateScreen != StateScreen.ErrorQueryMSK && 
				stateScreen != StateScreen.QueryMSK && stateScreen != StateScreen.ErrorExecuteServerMSK)
				return;
			e.Handled = true;
			MyBorder nextBorder = null;
			int SelectHorizontal = 0;
			int rows = rootGrid.Rows;
			int columns = rootGrid.Children.Count / rows;
			switch(e.Key) {
			case Key.Escape: {
				if(stateScreen == StateScreen.QueryMSK) {
					stateScreen = StateScreen.ExamMSK;
				}
				else if(stateScreen == StateScreen.ErrorExecuteServerMSK) {
					stateScreen = StateScreen.ErrorQueryMSK;
				}
				LayerVisible(stateScreen);
				break;
			}
			case Key.Left: {
				if(stateScreen == StateScreen.ExamMSK || stateScreen == StateScreen.ErrorQueryMSK) {
					SelectHorizontal = SelectCursor - 1;
					for(int i = SelectHorizontal; i >= 0; i--) {
						nextBorder = rootGrid.Children[i] as MyBorder;
						if(nextBorder.Active) {
							Select(nextBorder);
							break;
						}       
					}
				}                
				else {
					if(!PreviousQuery())
						break;
					if (stateScreen == StateScreen.QueryMSK) 
						CreateQueryMSK();
					else if(stateScreen == StateScreen.ErrorExecuteServerMSK)
						CreateErrorQueryMSK();
				}
				break;
			}
			case Key.Right: {
				if(stateScreen == StateScreen.ExamMSK || stateScreen == StateScreen.ErrorQueryMSK) {
					SelectHorizontal = SelectCursor + 1;
					int count = rootGrid.Children.Count;
					for(int i = SelectHorizontal; i < count; i++) {
						nextBorder = rootGrid.Children[i] as MyBorder;
						if(nextBorder.Active) {
							Select(nextBorder);
							break;
						}       
					}
				}
				else {
					if(!NextQuery())
						break;
					if(stateScreen == StateScreen.QueryMSK)
						CreateQueryMSK();
					else if(stateScreen == StateScreen.ErrorExecuteServerMSK)
						CreateErrorQueryMSK();
				}
				break;
			}
			case Key.Up: {
				if(stateScreen == StateScreen.ExamMSK || stateScreen == StateScreen.ErrorQueryMSK) {
					PreviousQuery();
				}
				else if(stateScreen == StateScreen.QueryMSK) {
					int count = task.listAnswersMSK.Count;
					for(int i = 0; i < count; i++) {
						var paragraph = task.listAnswersMSK[i];
						if(paragraph.Background == System.Windows.Media.Brushes.Aquamarine) {
							paragraph.Background = System.Windows.Media.Brushes.White;
							// Up from the first choice goes to the last; with no highlighted
							// choice, nothing changes.
							int j = (i == 0) ? count - 1 : (i - 1);
							task.listAnswersMSK[j].Background = System.Windows.Media.Brushes.Aquamarine;
							break;
						}
					}
				}
				break;
			}
			case Key.Down: {
				if(stateScreen == StateScreen.ExamMSK || stateScreen == StateScreen.ErrorQueryMSK) {
					NextQuery();
				}
				else if(stateScreen == StateScreen.QueryMSK) {
					int count = task.listAnswersMSK.Count;
					for(int i = 0; i < count; i++) {
						var paragraph = task.listAnswersMSK[i];
						if(paragraph.Background == System.Windows.Media.Brushes.Aquamarine) {
							paragraph.Background = System.Windows.Media.Brushes.White;
							// Down wraps: with 4 choices, it goes from the fourth (3) to the
							// first, since (3 + 1) % 4 = 0.
							int j = (i + 1) % count;
							task.listAnswersMSK[j].Background = System.Windows.Media.Brushes.Aquamarine;
							break;
						}
					}
				}
				break;
			}
			case Key.Space: {
				// Space opens the selected cell only if it is active, and the content is built
				// before the layer is shown.
				MyBorder border = rootGrid.Children[SelectCursor] as MyBorder;
				if(border.Active) {
					if(stateScreen == StateScreen.ExamMSK) {
						CreateQueryMSK();
						stateScreen = StateScreen.QueryMSK;
					}						
					else if(stateScreen == StateScreen.ErrorQueryMSK) {
						CreateErrorQueryMSK();
						stateScreen = StateScreen.ErrorExecuteServerMSK;
					}
						
					LayerVisible(stateScreen);
				}
				break;
			}
			// F1 shows the instructions as help, and helpFlagMSK makes Space return to the open
			// question.
			case Key.F1: {
				if(stateScreen == StateScreen.QueryMSK) {
          helpFlagMSK = true;
          stateScreen = StateScreen.InstructMSK;
					LayerVisible(stateScreen);
				}
				break;
			}
			}
		}
		/// <summary>
		/// Selects the next active cell in question order after the selected one. Each pass of the
		/// inner loop searches all children for the cell with the wanted IndexHorizontal. An
		/// inactive match moves the target one further, and the outer loop starts another pass, up
		/// to the number of children. It returns false and changes nothing when no active cell
		/// follows, for example at question 19 in a 20-cell grid.
		/// </summary>
		private bool NextQuery() {
			MyBorder nextBorder = rootGrid.Children[SelectCursor] as MyBorder;
			int iCounterNext = nextBorder.IndexHorizontal + 1;
			bool flag = false;
			for(int i = 0; i < rootGrid.Children.Count; i++) {
				if(flag) {
					break;
				}
				for(int j = 0; j < rootGrid.Children.Count; j++){
					nextBorder = rootGrid.Children[j] as MyBorder;
					if(nextBorder.IndexHorizontal == iCounterNext) {
						if(nextBorder.Active) {
							Select(nextBorder);
							flag = true;
							break;
						}
						else {
							iCounterNext = nextBorder.IndexHorizontal + 1;
							break;
						}
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Mirror of NextQuery towards lower question numbers, scanning the children from the end.
		/// It returns false when no earlier active cell exists.
		/// </summary>
		private bool PreviousQuery() {
			MyBorder nextBorder = rootGrid.Children[SelectCursor] as MyBorder;
			int iCounterNext = nextBorder.IndexHorizontal - 1;
			bool flag = false;
			for(int i = 0; i < rootGrid.Children.Count; i++) {
				if(flag) {
					break;
				}
				for(int j = rootGrid.Children.Count - 1; j >= 0; j--) {
					nextBorder = rootGrid.Children[j] as MyBorder;
					if(nextBorder.IndexHorizontal == iCounterNext) {
						if(nextBorder.Active) {
							Select(nextBorder);
							flag = true;
							break;
						}
						else {
							iCounterNext = nextBorder.IndexHorizontal - 1;
							break;
						}
					}
				}
			}
			return flag;
		}

    /// <summary>
    /// Fills the question layer for the selected cell with its image, label, question text and
    /// unmarked choices, then shrinks the choice spacing to fit. The label gives the category (1,
    /// or 2 for CD), the ticket and the question with two digits each, so ticket 7, question 3 in
    /// the AB category gives Вопрос 1.07.03.
    /// </summary>
    private void CreateQueryMSK() {
			MyBorder border = rootGrid.Children[SelectCursor] as MyBorder;
			imageMSK.Source = task.GetImageMSK(task.ListTasks[border.IndexHorizontal]);
			ticketInfoMSK.Content = string.Format("Вопрос {0}.{1:00}.{2:D2}", (categorCD.IsChecked.Value ? 2 : 1), border.NumTicket, border.NumQuery);
			rtbQueryMSK.Document = task.GetTextQueryMSK(task.ListTasks[border.IndexHorizontal]);
			if(imageMSK.Source == null) {
				rtbQueryMSK.Margin = new Thickness(50);
			}
			else {
				rtbQueryMSK.Margin = new Thickness(20, 10, 40, 10);
			}
			rtbAnswerMSK.Document = task.GetTextAnswerMSK(task.ListTasks[border.IndexHorizontal], false);
			rtbAnswerMSK.Margin = new Thickness(20, 2, 40, 2); 
			CorrectPaddingMSK(rtbAnswerMSK);  
		}

		/// <summary>
		/// Same as CreateQueryMSK, but for review: the user's choice is highlighted in Aquamarine,
		/// the correct one in green with white text, and the comment is added. UserAnswer must be 1
		/// or more, which holds because only cells with a given wrong answer are made active for
		/// review. The correct choice is painted last, so it wins if both indexes are equal.
		/// </summary>
		private void CreateErrorQueryMSK() {
			MyBorder border = rootGrid.Children[SelectCursor] as MyBorder;
			imageMSK.Source = task.GetImageMSK(task.ListTasks[border.IndexHorizontal]);
			ticketInfoMSK.Content = string.Format("Вопрос {0}.{1:00}.{2:D2}", (categorCD.IsChecked.Value ? 2 : 1), border.NumTicket, border.NumQuery);
			rtbQueryMSK.Document = task.GetTextQueryMSK(task.ListTasks[border.IndexHorizontal]);
			if(imageMSK.Source == null) {
				rtbQueryMSK.Margin = new Thickness(50);
			}
			else {
				rtbQueryMSK.Margin = new Thickness(20, 10, 40, 10);
			}			
			rtbAnswerMSK.Document = task.GetTextAnswerMSK(task.ListTasks[border.IndexHorizontal], true);
			rtbAnswerMSK.Margin = new Thickness(20, 2, 40, 2);
			task.listAnswersMSK[border.UserAnswer - 1].Background = System.Windows.Media.Brushes.Aquamarine;
			task.listAnswersMSK[border.RightAnswer - 1].Background = System.Windows.Media.Brushes.Green;
			task.listAnswersMSK[border.RightAnswer - 1].Foreground = System.Windows.Media.Brushes.White;
			rtbCommentMSK.Document = task.GetCommentMSK(task.ListTasks[border.IndexHorizontal]);
			CorrectPaddingMSK(rtbAnswerMSK);
		}

		/// <summary>
		/// A left click on the instructions is turned into a Space key press with SendKeys, so it
		/// follows the Space path of Exam_PreviewKeyDown: start the exam or return from help.
		/// </summary>
		private void InstructMSK_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
				return;
			e.Handled = true;
			System.Windows.Forms.SendKeys.SendWait(" ");
		}

		/// <summary>
		/// Click version of Enter on the verdict screen.
		/// </summary>
		private void VerdictMSK_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
				return;
			stateScreen = StateScreen.ErrorQueryMSK;
			e.Handled = true;
			foreach(MyBorder m in rootGrid.Children) {
				if(m.UserAnswer != m.RightAnswer && m.UserAnswer != 0)
					m.Active = true;
			}
			LayerVisible(stateScreen);
		}

		/// <summary>
		/// Click version of Enter on the second-phase screen.
		/// </summary>
		private void SecondPhaseMSK_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
				return;
			int totalCountTasks = rootGrid.Children.Count;
			foreach(MyBorder m in rootGrid.Children) {
				if(m.IndexHorizontal >= 20)
					m.Active = true;
			}
			if(totalCountTasks == 25)
				ClockMSK(ModeClockMSK.Restart5);
			else
				ClockMSK(ModeClockMSK.Restart10);
			stateScreen = StateScreen.ExamMSK;
			LayerVisible(stateScreen);
		}

		/// <summary>
		/// Finds the largest bottom padding for the choice paragraphs, between 0 and
		/// task.AnswerThicknessHeight, that keeps the answer box free of scrolling. It uses the
		/// same binary search as CorrectFontSize and runs only when the current padding overflows.
		/// When even a padding of 0 overflows, 0 is kept.
		/// </summary>
		private void CorrectPaddingMSK(RichTextBox rtb) {
			Refresh(rtb);
			if(rtb.ExtentHeight <= rtb.ViewportHeight) {
				return;
			}
			int thickness = 0;
			int a = 0;
			int b = task.AnswerThicknessHeight;
			do {
				thickness = (a + b) / 2;
				foreach(var p in task.listAnswersMSK) { 
					p.Padding = new Thickness(0, 0, 0, thickness);
				}
				Refresh(rtb);
				if(rtb.ExtentHeight > rtb.ViewportHeight) {
					b = thickness;
				}
				else {
					a = thickness;
				}
			} while(Math.Abs(a - b) > 1);
			foreach(var p in task.listAnswersMSK) {
				p.Padding = new Thickness(0, 0, 0, a);
			}
		}

		/// <summary>
		/// Sends Space, so the click records the highlighted choice just as the keyboard does.
		/// </summary>
		private void AnswerButton_Click(object sender, RoutedEventArgs e) {
			System.Windows.Forms.SendKeys.SendWait(" ");
			e.Handled = true;
		}

		/// <summary>
		/// Closes the open question or review and returns to its grid screen.
		/// </summary>
		private void EscapeButton_Click(object sender, RoutedEventArgs e) {
			if(stateScreen == StateScreen.QueryMSK) {
				stateScreen = StateScreen.ExamMSK;
			}
			else {
				stateScreen = StateScreen.ErrorQueryMSK;
			}
			LayerVisible(stateScreen);
		}

		/// <summary>
		/// Button version of Left inside an open question. Nothing is rebuilt when no earlier
		/// active cell exists.
		/// </summary>
		private void LeftButton_Click(object sender, RoutedEventArgs e) {
			if(!PreviousQuery())
				return;
			if(stateScreen == StateScreen.QueryMSK)
				CreateQueryMSK();
			else if(stateScreen == StateScreen.ErrorExecuteServerMSK)
				CreateErrorQueryMSK();
		}

		/// <summary>
		/// Button version of Right inside an open question. Nothing is rebuilt when no later active
		/// cell exists.
		/// </summary>
		private void RightButton_Click(object sender, RoutedEventArgs e) {
			if(!NextQuery())
				return;
			if(stateScreen == StateScreen.QueryMSK)
				CreateQueryMSK();
			else if(stateScreen == StateScreen.ErrorExecuteServerMSK)
				CreateErrorQueryMSK();
		}

		/// <summary>
		/// Opens the instructions as help from an open question; Space then returns to that
		/// question.
		/// </summary>
		private void helpButton_Click(object sender, RoutedEventArgs e) {
      helpFlagMSK = true;
      stateScreen = StateScreen.InstructMSK;
			LayerVisible(stateScreen);
		}
    /// <summary>
    /// Called after each grid answer. It counts the answers in the current round, which means
    /// positions from 20 on in the extra round. Once every cell of the round is answered, the clock
    /// stops with StopResult. Before that, it stops early only when the current-check option is on
    /// and CurrentCheckErrorMSK reports Failure.
    /// </summary>
    private void CheckAbortMSK() {
      int counterGeneral = rootGrid.Children.Count;
      int roundStart = counterGeneral > 20 ? 20 : 0;
      int count = 0;
			foreach(MyBorder m in rootGrid.Children) {
        if(m.IndexHorizontal >= roundStart && m.UserAnswer != 0)
          count++;
      }
      if(count < (counterGeneral - roundStart)) { 
        if(!currentCheckErrorFlag.IsChecked.Value)
          return;
        var examResult = CurrentCheckErrorMSK();
        if(examResult != ExamResult.Failure)
          return;
      }
      ClockMSK(ModeClockMSK.StopResult);
    }
    /// <summary>
    /// Grid version of CurrentCheckError, counting only given wrong answers. In the extra round,
    /// any wrong added answer fails. In the first round, more than two errors fail; outside manual
    /// mode, two errors in one block of five also fail, so {1,1,0,0} passes and {2,0,0,0} fails.
    /// </summary>
    private ExamResult CurrentCheckErrorMSK() {
      int counterGeneral = rootGrid.Children.Count;
      if(counterGeneral > 20) {
        foreach(MyBorder m in rootGrid.Children) {
          if(m.IndexHorizontal >= 20) {
            if(m.UserAnswer != 0 && m.UserAnswer != m.RightAnswer)
              return ExamResult.Failure;
          }
        }
        return ExamResult.Success;
      }
      else {
        int[] counterError = new int[4];
        int n = 5;
        foreach(MyBorder m in rootGrid.Children) {
          if((m.UserAnswer != 0) && (m.UserAnswer != m.RightAnswer)) 
            counterError[m.IndexHorizontal / n]++;
        }
        int sum = counterError.Sum();
        int max = counterError.Max();
        return sum <= 2 && (manualTicketMode.IsChecked.Value || max < 2) ? ExamResult.Success : ExamResult.Failure;
      }
    }

    /// <summary>
    /// Grid version of MoreExam. In the first round, more than two blanks, or two in one block,
    /// fail first. Then the per-block counts of wrong or missing answers decide: none gives
    /// Excellent; more than two, or two in one block, give Failure. Otherwise task.MoreTasks adds
    /// questions and one column per erred block is appended in that block's colour. The new cells
    /// stay inactive until the second-phase screen is dismissed.
    /// </summary>
    private ExamResult MoreExamMSK()
    {
      int counterGeneral = rootGrid.Children.Count;
      if(counterGeneral > 20) {
        elapsed2 = clockMSK1.ElapsedTime; 
        foreach(MyBorder m in rootGrid.Children) {
          if(m.IndexHorizontal >= 20 && m.UserAnswer != m.RightAnswer)
            return ExamResult.Failure;
        }
        return ExamResult.Success;
      }
      else {
        elapsed1 = clockMSK1.ElapsedTime;
        var counterError = new int[4];
        var counterZero = new int[4];
        int n = 5;
        foreach(MyBorder m in rootGrid.Children) {
          if(m.UserAnswer == 0) 
            counterZero[m.IndexHorizontal / n]++;
        }
        int sum1 = counterZero.Sum();
        int max1 = counterZero.Max();
        if(sum1 > 2 || max1 >= 2)
          return ExamResult.Failure;
        foreach(MyBorder m in rootGrid.Children) {
          if(m.UserAnswer != m.RightAnswer) 
            counterError[m.IndexHorizontal / n]++;
        }
        sum1 = counterError.Sum();
        max1 = counterError.Max();
        if(sum1 <= 0)
          return ExamResult.Excellent;
        if(sum1 > 2 || max1 >= 2)
          return ExamResult.Failure;
        int countMore = task.MoreTasks(counterError);
        // Sized as one colour per five extra questions and filled with the colour of each block
        // that had errors. Errors {1,0,1,0} with 10 extra questions give Green, then Blue.
        var colors = new System.Windows.Media.SolidColorBrush[countMore / 5];
        // index, the classic exam's position in listIndex, is reused here as the fill counter.
        index = 0;
        for(int i = 0; i < counterError.Length; i++) {
          if(counterError[i] == 0)
            continue;
          colors[index++] = borderColors[i];
        }
        AddGridMSK(colors);
        foreach(MyBorder m in rootGrid.Children) {
          if(m.IndexHorizontal >= 20)
            m.Active = false;
        }
        return ExamResult.MoreExam;
      }
		}

		/// <summary>
		/// Runs when the grid-mode clock raises StopClock. In automatic mode, MoreExamMSK may open
		/// the second phase, and the handler then returns. Otherwise every cell is made inactive
		/// and labelled as unanswered (yellow), correct (green) or wrong (red). Faults are counted
		/// for manual grading as in clock_StopClock, the verdict colours and texts are set, the
		/// clocks are stopped and the Verdict screen is shown.
		/// </summary>
		private void clockMSK1_StopClock(object sender, System.Windows.RoutedEventArgs e)
		{
			var examResult = ExamResult.Failure;
			if(autoTicketMode.IsChecked.Value) {
				examResult = MoreExamMSK();
				if(examResult == ExamResult.MoreExam) {
					stateScreen = StateScreen.SecondPhaseMSK;
					LayerVisible(stateScreen);
					BorderResultMSK.Background = System.Windows.Media.Brushes.Yellow;
					ProgressGridMSK.Visibility = Visibility.Collapsed;
					ProgressLabelMSK.Visibility = Visibility.Visible;
					ProgressLabelMSK.Content = "ЭКЗАМЕН ПРИОСТАНОВЛЕН";
					return;
				}
			}
			else {
				elapsed1 = clockMSK1.ElapsedTime;
				elapsed2 = 0;
			}
			int counterFaults = 0;
			
			foreach(MyBorder border in rootGrid.Children) {
				border.Active = false;
				if(border.UserAnswer == 0) {
					border.ResultLabel.Content = "Ответ отсутствует";
					border.ResultLabel.Background = System.Windows.Media.Brushes.Yellow;
					counterFaults++;
				}
				else if(border.UserAnswer == border.RightAnswer) {
					border.ResultLabel.Content = "Ответ правильный";
					border.ResultLabel.Background = System.Windows.Media.Brushes.Green;
					border.ResultLabel.Foreground = System.Windows.Media.Brushes.White;
				}
				else {
					border.ResultLabel.Content = "Ответ неправильный";
					border.ResultLabel.Background = System.Windows.Media.Brushes.Red;
					border.ResultLabel.Foreground = System.Windows.Media.Brushes.White;
					counterFaults++;
				}
			}
			if(manualTicketMode.IsChecked.Value) {
        switch(counterFaults) {
          case 0: examResult = ExamResult.Excellent; break;
          case 1:
          case 2: examResult = ExamResult.Success; break;
          default: examResult = ExamResult.Failure; break;
        }
      }
      ProgressGridMSK.Visibility = Visibility.Collapsed;
      ProgressLabelMSK.Visibility = Visibility.Visible;
      if(examResult == ExamResult.Failure) {
        VerdictBorderMSK.Background = System.Windows.Media.Brushes.Red;
        VerdictText.Text = "ЭКЗАМЕН НЕ СДАН";
        BorderResultMSK.Background = System.Windows.Media.Brushes.Red;
        ProgressLabelMSK.Content = "ЭКЗАМЕН НЕ СДАН";
        if(!backgroundWorkerMusic.IsBusy)
          backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Bad);
      }
      else if(examResult == ExamResult.Excellent) {
        VerdictBorderMSK.Background = System.Windows.Media.Brushes.Gold;
        VerdictText.Text = "СДАНО НА ОТЛИЧНО";
        BorderResultMSK.Background = System.Windows.Media.Brushes.Gold;
        ProgressLabelMSK.Content = "СДАНО НА ОТЛИЧНО";
        if(!backgroundWorkerMusic.IsBusy)
          backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Good);
      }
      else {
        VerdictBorderMSK.Background = System.Windows.Media.Brushes.Green;
        VerdictText.Text = "ЭКЗАМЕН СДАН";
				BorderResultMSK.Background = System.Windows.Media.Brushes.Green;
        ProgressLabelMSK.Content = "ЭКЗАМЕН СДАН";
				if(!backgroundWorkerMusic.IsBusy)
					backgroundWorkerMusic.RunWorkerAsync(ExamSuccess.Good);
			}
			// The Stop mode, like StopResult, sets the total from elapsed1 and elapsed2.
			ClockMSK(ModeClockMSK.Stop);
			stateScreen = StateScreen.Verdict;
			LayerVisible(stateScreen);
		}

    private enum ModeClockMSK { Restart5, Restart10, Restart20, StopResult, Stop }

    /// <summary>
    /// Sets both grid-mode clocks together. The restart modes give both clocks the same MaxTime and
    /// a remaining-time prefix, and only Restart20 makes the second clock visible. The stop modes
    /// hide the second clock, switch the first to a time-spent prefix and show the total of both
    /// rounds.
    /// </summary>
    private void ClockMSK(ModeClockMSK mode) {
      switch(mode) {
        case ModeClockMSK.Restart5: {
          clockMSK1.MaxTime = clockMSK2.MaxTime = 5;
          clockMSK1.PreambleTime = clockMSK2.PreambleTime = "Осталось ";
          clockMSK1.Restart(); clockMSK2.Restart();
          break;
        }
        case ModeClockMSK.Restart10: {
          clockMSK1.MaxTime = clockMSK2.MaxTime = 10;
          clockMSK1.PreambleTime = clockMSK2.PreambleTime = "Осталось ";
          clockMSK1.Restart();  clockMSK2.Restart();
          break;
        }
        case ModeClockMSK.Restart20: {
          clockMSK1.MaxTime = clockMSK2.MaxTime = 20;
          clockMSK1.PreambleTime = clockMSK2.PreambleTime = "Осталось ";
          clockMSK1.Restart(); clockMSK2.Restart();
          clockMSK2.Visibility = Visibility.Visible;
          break;
        }
        case ModeClockMSK.StopResult: {
          clockMSK2.Stop(); clockMSK2.Visibility = Visibility.Hidden;
          clockMSK1.StopResult(); clockMSK1.PreambleTime = "Затрачено ";
          clockMSK1.TotalElapsedTime = elapsed1 + elapsed2;
          break;
        }
        case ModeClockMSK.Stop: {
          clockMSK2.Stop(); clockMSK2.Visibility = Visibility.Hidden;
          clockMSK1.Stop(); clockMSK1.PreambleTime = "Затрачено ";
          clockMSK1.TotalElapsedTime = elapsed1 + elapsed2;
          break;
        }
      }
    }    
  }
}
