/*
 * Runs TextManager against the question data in the output folder and checks the theme list,
 * tickets, the exam draw, themes, the CD replacement and the console printout. The assembly
 * attribute puts every test class into a single collection, so the tests run one after another.
 * This matters because they change shared process state: the current directory, the static Pathes
 * URLs and Console.Out. Arrays on TextManager are indexed from zero, so question n of a ticket
 * sits at index n-1.
 */
using System;
using System.IO;
using System.Linq;
using WpfControlLibrary;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace ExamBook.Tests
{
    public class TextManagerTests
    {
        public TextManagerTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        [Fact]
        public void ThemesComeFromTheDataInNumericOrder()
        {
            TextManager manager = new TextManager();
            // The themes are compared as strings, and the expected order puts "2" before "10",
            // which an ordinal sort would not give.
            Assert.Equal(Enumerable.Range(1, 28).Select(i => i.ToString()), manager.Themes);
        }

        [Fact]
        public void TicketGivesItsTwentyQuestionsWithOwnAnswers()
        {
            TextManager manager = new TextManager();
            int raised = 0;
            manager.newQuestions += (s, e) => raised++;
            manager.TicketText(7, Categor.AB);
            // A single TicketText call must raise newQuestions exactly once.
            Assert.Equal(1, raised);
            Assert.Equal(20, manager.Count);
            Assert.Equal(Enumerable.Range(1, 20).Select(i => "7_" + i), manager.QueryID);
            Assert.Equal("Билет 7, вопрос 13", manager.Query[12]);
            Assert.Equal(new[] { "Ответ 1 (7_2)", "Ответ 2 (7_2)", "Ответ 3 (7_2)", "Ответ 4 (7_2)" }, manager.Answers[1]);
            // The number of answers differs between questions: 7_2 has four and 7_3 has two.
            Assert.Equal(2, manager.Answers[2].Length);
            Assert.Equal("Комментарий к вопросу 7_13", manager.Comment[12]);
        }

        [Fact]
        public void TicketOutOfRangeFallsBackToTicketOne()
        {
            TextManager manager = new TextManager();
            // 41 is past the last ticket, and TicketText falls back to ticket 1 instead of
            // throwing.
            manager.TicketText(41, Categor.AB);
            Assert.Equal(Enumerable.Range(1, 20).Select(i => "1_" + i), manager.QueryID);
        }

        [Fact]
        public void ExamDrawsOneTicketPerBlockOfFive()
        {
            TextManager manager = new TextManager();
            manager.ExamText(Categor.AB);
            Assert.Equal(20, manager.Count);
            for (int i = 0; i < 20; i++)
            {
                string[] parts = manager.QueryID[i].Split('_');
                Assert.Equal((i + 1).ToString(), parts[1]);
                Assert.InRange(int.Parse(parts[0]), 1, 40);
                // i / 5 * 5 is the first index of the block that i falls in. For i = 7 it gives 5,
                // so questions 6 to 10 must share the ticket of question 6.
                Assert.Equal(manager.QueryID[i / 5 * 5].Split('_')[0], parts[0]);
            }
        }

        [Fact]
        public void ThemeGivesItsQuestionsAndUnknownThemeNone()
        {
            TextManager manager = new TextManager();
            manager.ThemeText(5, Categor.AB);
            // With integer division 800 / 28 + 1 evaluates to 29, the number of questions expected
            // for theme 5.
            Assert.Equal(800 / 28 + 1, manager.Count);
            Assert.All(manager.NumberTheme, t => Assert.Equal("5", t));
            // Ответы каждого вопроса - свои, даже когда вопросов больше 20
            for (int i = 0; i < manager.Count; i++)
                Assert.All(manager.Answers[i], a => Assert.EndsWith("(" + manager.QueryID[i] + ")", a));

            manager.ThemeText(99, Categor.AB);
            // An unknown theme gives an empty set of questions rather than an error.
            Assert.Equal(0, manager.Count);
        }

        [Fact]
        public void CategoryCdReplacesQuestionWithItsOwnAnswers()
        {
            TextManager manager = new TextManager();
            manager.TicketText(7, Categor.CD);
            Assert.Equal(20, manager.Count);
            // Under CD, question 7_13 keeps its ID but gets its own text and five CD answers,
            // while its neighbour 7_12 keeps the AB text.
            Assert.Equal("7_13", manager.QueryID[12]);
            Assert.Equal("Билет 7, вопрос 13 (CD)", manager.Query[12]);
            Assert.Equal(5, manager.Answers[12].Length);
            Assert.All(manager.Answers[12], a => Assert.StartsWith("Ответ CD", a));
            Assert.Equal("Билет 7, вопрос 12", manager.Query[11]);

            manager.ThemeText(21, Categor.CD);
            int index = Array.IndexOf(manager.QueryID, "7_13");
            // In theme 21 under CD, 7_13 must appear only once, which shows that the CD question
            // replaces the AB one rather than being added beside it.
            Assert.Equal(1, manager.QueryID.Count(id => id == "7_13"));
            Assert.Equal("Билет 7, вопрос 13 (CD)", manager.Query[index]);
            Assert.Equal(5, manager.Answers[index].Length);
        }

        [Fact]
        public void ShowConsolePrintsEachQuestion()
        {
            TextManager manager = new TextManager();
            manager.TicketText(2, Categor.AB);
            StringWriter writer = new StringWriter();
            TextWriter old = Console.Out;
            // Console.Out is swapped for a StringWriter and restored in finally, so a failing
            // ShowConsole cannot leave later tests writing into this writer.
            Console.SetOut(writer);
            try
            {
                manager.ShowConsole();
            }
            finally
            {
                Console.SetOut(old);
            }
            string text = writer.ToString();
            Assert.Contains("2_1\tБилет 2, вопрос 1", text);
            Assert.Contains("\t3. Ответ 3 (2_1)", text);
            Assert.Contains("Theme: 21", text);
            Assert.Contains("Comment: Комментарий к вопросу 2_1 (Правильный ответ: 3)", text);
            // Splitting on "Theme: " gives one more piece than there are occurrences, so
            // subtracting one counts the Theme lines, which must be 20, one for each question.
            Assert.Equal(20, text.Split(new[] { "Theme: " }, StringSplitOptions.None).Length - 1);
        }
    }
}
