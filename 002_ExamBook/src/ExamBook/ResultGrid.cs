using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ExamBook
{
    //Таблица результата: строка на вопрос - номер вопроса, затем билет ("numbers_in_card_card"), ответ пользователя, правильный ответ
    class ResultGrid : Grid
    {
        const int columns = 3;
        Brush textColor, backgroundColor, borderColor;
        FontWeight textBold;
        StateScreen stateScreen;
        public StateScreen StateScreen { set { stateScreen = value; } get { return stateScreen; } }

        void InitItems()
        {
            //Начальная отрисовка
            backgroundColor = Brushes.White;
            borderColor = Brushes.Gold;
            textColor = Brushes.Black;
            textBold = FontWeights.Regular;
            stateScreen = StateScreen.TestState;
        }
        public void Add(int length)
        {
            InitItems();

            while (ColumnDefinitions.Count < columns)
                ColumnDefinitions.Add(new ColumnDefinition());
            int len = RowDefinitions.Count;
            for (int i = len; i < (len + length); i++)
            {
                RowDefinitions.Add(new RowDefinition());
                for (int j = 0; j < columns; j++)
                {
                    Border bd = new Border();
                    bd.BorderThickness = new Thickness(1);
                    TextBlock tb = new TextBlock();
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.Margin = new Thickness(5, 0, 5, 0);
                    bd.Child = tb;
                    Grid.SetRow(bd, i);
                    Grid.SetColumn(bd, j);
                    this.Children.Add(bd);
                }
                SetItem(i);
            }
        }
        //Перезапуск экзамена
        public void Restore()
        {
            this.Children.Clear();
            this.RowDefinitions.Clear();
            Add(20);
        }

        void SetItem(int index)
        {
            for (int j = 0; j < columns; j++)
            {
                Border bd = this.Children[index * columns + j] as Border;
                TextBlock tb = bd.Child as TextBlock;

                bd.Background = backgroundColor;
                bd.BorderBrush = borderColor;
                tb.Foreground = textColor;
                tb.FontWeight = textBold;
            }
        }

        //Строка результата: цвет зависит от ответа
        public void FillItem(int index, string ticket, string userAnswer, string correctAnswer)
        {
            string[] texts = { ticket, userAnswer, correctAnswer };
            for (int j = 0; j < columns; j++)
            {
                Border bd = this.Children[index * columns + j] as Border;
                (bd.Child as TextBlock).Text = texts[j];
            }

            borderColor = Brushes.Gold;
            textBold = FontWeights.Regular;
            if (userAnswer == "0")
            {
                borderColor = Brushes.Gray;
                backgroundColor = Brushes.DarkGray;
                textColor = Brushes.Black;
            }
            else if (userAnswer == correctAnswer)
            {
                backgroundColor = new SolidColorBrush(Color.FromRgb(186, 255, 69));
                textColor = Brushes.Black;
            }
            else
            {
                backgroundColor = Brushes.Red;
                textColor = Brushes.White;
            }

            SetItem(index);
        }

        //Подсветка выбранной строки
        public void SelectItem(int index)
        {
            switch (stateScreen)
            {
                case StateScreen.TestState:
                    borderColor = Brushes.Red;
                    backgroundColor = Brushes.Yellow;
                    textColor = Brushes.Black;
                    break;

                case StateScreen.ErrorState:
                    borderColor = Brushes.Black;
                    backgroundColor = Brushes.Red;
                    textColor = Brushes.White;
                    break;
            }
            textBold = FontWeights.Bold;

            SetItem(index);
        }

        //Восстановление цвета
        public void RestoreItem(int index)
        {
            switch (stateScreen)
            {
                case StateScreen.TestState:
                    borderColor = Brushes.Gold;
                    backgroundColor = Brushes.White;
                    textColor = Brushes.Black;
                    break;

                case StateScreen.ErrorState:
                    borderColor = Brushes.Gold;
                    backgroundColor = Brushes.Red;
                    textColor = Brushes.White;
                    break;
            }
            textBold = FontWeights.Regular;

            SetItem(index);
        }
    }
}
