using System;
using System.Collections.Generic;
using System.Data.Common;

namespace WpfControlLibrary
{
    public partial class TextManager
    {
        /// <summary>
        /// Сформировать результат после выполнения запроса
        /// </summary>
        private void FieldsExecuted()
        {
            listQuestions.Sort(new ComparerQuestions());
            listAnswers.Sort(new ComparerAnswers());

            count = listQuestions.Count;
            queryID = new string[count];
            query = new string[count];
            correctAnswer = new string[count];
            comment = new string[count];
            numberTheme = new string[count];
            answers = new string[count][];
            for (int i = 0; i < count; i++)
            {
                DbDataRecord rec = listQuestions[i];
                string id = rec["QueryID"].ToString().Trim();
                queryID[i] = id;
                query[i] = rec["Query"].ToString().Trim();
                correctAnswer[i] = rec["CorrectAnswer"].ToString().Trim();
                comment[i] = rec["Comment"].ToString().Trim();
                numberTheme[i] = rec["Theme"].ToString().Trim();
                // Ответы своего вопроса, в порядке AnswerID
                List<DbDataRecord> list = listAnswers.FindAll(lst => lst["QueryID"].ToString().Trim() == id);
                answers[i] = list.ConvertAll(lst => lst["Answer"].ToString().Trim()).ToArray();
            }

            if (newQuestions != null)
                newQuestions(this, EventArgs.Empty);
        }
    }
}
