/*
 * Builds five rows in a DataTable, turns them into DbDataRecords, sorts them with each comparer
 * and renders each row as card_numbers_in_card followed by task_type. Comparing that rendering
 * shows which columns each comparer orders by. ComparerTableNames is checked on plain strings.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace ExamBook.Tests
{
    /// <summary>
    /// Порядки задач (QuerySort) и попыток (ComparerTableNames)
    /// </summary>
    public class SortTests
    {
        private static List<DbDataRecord> Records()
        {
            DataTable table = new DataTable();
            foreach (string name in new[] { "task_type", "card", "numbers_in_card", "id_subject", "num" })
                table.Columns.Add(name, name == "task_type" ? typeof(string) : typeof(int));
            // Apart from task_type, the first two rows match on every column, and CD is listed
            // before AB. Every comparer still puts 2_1AB ahead of 2_1CD, so each one must break
            // the tie by task type rather than by input order.
            table.Rows.Add("CD", 2, 1, 3, 1);
            table.Rows.Add("AB", 2, 1, 3, 1);
            table.Rows.Add("ABCD", 1, 2, 1, 2);
            table.Rows.Add("ABCD", 1, 1, 3, 2);
            table.Rows.Add("ABCD", 2, 2, 1, 1);
            // Enumerating the reader yields a DbDataRecord for each row that holds that row's
            // values, so the list can still be sorted after the reader has moved on.
            return table.CreateDataReader().Cast<DbDataRecord>().ToList();
        }

        private static string[] Sorted(IComparer<DbDataRecord> comparer)
        {
            List<DbDataRecord> list = Records();
            list.Sort(comparer);
            return list.Select(r => string.Format("{0}_{1}{2}", r["card"], r["numbers_in_card"], r["task_type"])).ToArray();
        }

        [Fact]
        public void TicketQueryOrdersByCardThenNumberAndAbBeforeCd()
        {
            Assert.Equal(new[] { "1_1ABCD", "1_2ABCD", "2_1AB", "2_1CD", "2_2ABCD" }, Sorted(new ComparerTicketQuery()));
        }

        [Fact]
        public void ThemeTicketQueryOrdersBySubjectThenNum()
        {
            // Traced by id_subject and then num: 2_2ABCD (1,1), 1_2ABCD (1,2), the AB/CD pair
            // (3,1) and finally 1_1ABCD (3,2).
            Assert.Equal(new[] { "2_2ABCD", "1_2ABCD", "2_1AB", "2_1CD", "1_1ABCD" }, Sorted(new ComparerThemeTicketQuery()));
        }

        [Fact]
        public void QueryTicketOrdersByNumberThenCard()
        {
            Assert.Equal(new[] { "1_1ABCD", "2_1AB", "2_1CD", "1_2ABCD", "2_2ABCD" }, Sorted(new ComparerQueryTicket()));
        }

        [Fact]
        public void TableNamesOrderByNumber()
        {
            List<string> names = new List<string> { "Test_10", "Test_2", "Test_9" };
            names.Sort(new ComparerTableNames());
            // An ordinal string sort would put "Test_10" before "Test_2", so this order proves
            // that the comparer compares the numeric suffix.
            Assert.Equal(new[] { "Test_2", "Test_9", "Test_10" }, names);
        }
    }
}
