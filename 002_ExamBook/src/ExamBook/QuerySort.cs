/*
 * Three comparers for DbDataRecord rows, used to sort query results by integer columns and then by
 * a two-way task-type rule. Each one reads the same columns from both records and compares integer
 * keys in a fixed priority. When all keys tie, "AB" goes before "CD". Every other pair of task
 * types returns 0, so their order is left to the sort. Each key it reads must be present and
 * convertible by Convert.ToInt32, or the comparison throws.
 */
using System;
using System.Collections.Generic;

namespace ExamBook
{
    /// <summary>
    /// Orders by card, then numbers_in_card, then task type; for example card 2 sorts before card 3
    /// whatever its position in the card.
    /// </summary>
    class ComparerTicketQuery : IComparer<System.Data.Common.DbDataRecord>
    {
        public int Compare(System.Data.Common.DbDataRecord x, System.Data.Common.DbDataRecord y)
        {
            string x_TaskType = x["task_type"].ToString();
            int x_card = Convert.ToInt32(x["card"]);
            int x_numbersInCard = Convert.ToInt32(x["numbers_in_card"]);

            string y_TaskType = y["task_type"].ToString();
            int y_card = Convert.ToInt32(y["card"]);
            int y_numbersInCard = Convert.ToInt32(y["numbers_in_card"]);

            if (x_card < y_card) return -1;
            if (x_card > y_card) return 1;
            if (x_numbersInCard < y_numbersInCard) return -1;
            if (x_numbersInCard > y_numbersInCard) return 1;

            // Only reached on a full tie of the numeric keys. With card 2 and position 1 on both
            // sides, "AB" against "CD" returns -1, so the "AB" record comes first.
            if (x_TaskType == "AB" && y_TaskType == "CD") return -1;
            else if (x_TaskType == "CD" && y_TaskType == "AB") return 1;

            return 0;
        }
    }

    /// <summary>
    /// Orders by id_subject, then num, then task type. The card and position values it reads take
    /// no part in the result.
    /// </summary>
    class ComparerThemeTicketQuery : IComparer<System.Data.Common.DbDataRecord>
    {
        public int Compare(System.Data.Common.DbDataRecord x, System.Data.Common.DbDataRecord y)
        {
            string x_TaskType = x["task_type"].ToString();
            int x_card = Convert.ToInt32(x["card"]);
            int x_numbersInCard = Convert.ToInt32(x["numbers_in_card"]);
            int x_id_subject = Convert.ToInt32(x["id_subject"]);
            int x_num = Convert.ToInt32(x["num"]);
            string y_TaskType = y["task_type"].ToString();
            int y_card = Convert.ToInt32(y["card"]);
            int y_numbersInCard = Convert.ToInt32(y["numbers_in_card"]);
            int y_id_subject = Convert.ToInt32(y["id_subject"]);
            int y_num = Convert.ToInt32(y["num"]);
            if (x_id_subject < y_id_subject) return -1;
            if (x_id_subject > y_id_subject) return 1;
            if (x_num < y_num) return -1;
            if (x_num > y_num) return 1;

            if (x_TaskType == "AB" && y_TaskType == "CD") return -1;
            else if (x_TaskType == "CD" && y_TaskType == "AB") return 1;

            return 0;
        }
    }

    /// <summary>
    /// Same keys as ComparerTicketQuery in the other priority: numbers_in_card first, then card.
    /// </summary>
    class ComparerQueryTicket : IComparer<System.Data.Common.DbDataRecord>
    {
        public int Compare(System.Data.Common.DbDataRecord x, System.Data.Common.DbDataRecord y)
        {
            string x_TaskType = x["task_type"].ToString();
            int x_card = Convert.ToInt32(x["card"]);
            int x_numbersInCard = Convert.ToInt32(x["numbers_in_card"]);

            string y_TaskType = y["task_type"].ToString();
            int y_card = Convert.ToInt32(y["card"]);
            int y_numbersInCard = Convert.ToInt32(y["numbers_in_card"]);

            // Because position is compared before card, position 1 of card 5 sorts ahead of
            // position 2 of card 1.
            if (x_numbersInCard < y_numbersInCard) return -1;
            if (x_numbersInCard > y_numbersInCard) return 1;
            if (x_card < y_card) return -1;
            if (x_card > y_card) return 1;

            if (x_TaskType == "AB" && y_TaskType == "CD") return -1;
            else if (x_TaskType == "CD" && y_TaskType == "AB") return 1;

            return 0;
        }
    }
}
