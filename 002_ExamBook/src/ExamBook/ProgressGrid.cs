/*
 * Draws a one-row strip of numbered cells, one column per question, and recolours single cells to
 * show progress. The five style fields are shared scratch state: each public recolouring method
 * overwrites some of them, then SetItem applies all five to the cell at the given child index.
 * Anything a method leaves unset carries over from the previous call. Add and Restore rebuild the
 * cells and reset both the style and the screen state, so StateScreen must be set after them for
 * SelectItem and RestoreItem to use the error palette.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfControlLibrary;

namespace ExamBook
{
    class ProgressGrid : Grid
    {
        Brush textColor, backgroundColor, borderColor;
        double textSize;
        FontWeight textBold;
        StateScreen stateScreen;
        public StateScreen StateScreen { set { stateScreen = value; } get { return stateScreen; } }

        /// <summary>
        /// This is the only place textSize gets a value, so no later call changes the font size.
        /// </summary>
        void InitItems()
        {
            //Начальная отрисовка
            backgroundColor = Brushes.White;
            borderColor = Brushes.Gold;
            textColor = Brushes.Black;
            textSize = 12;
            textBold = FontWeights.Regular;
            stateScreen = StateScreen.TestState;
        }
        public void Add(int length)
        {
            InitItems();
            
            // Numbering continues from the current child count: with 20 cells present, Add(5)
            // makes columns 20 to 24 labelled 21 to 25.
            int len = Children.Count;
            for (int i = len; i < (len + length); i++)
            {
                Border bd = new Border();
                bd.BorderThickness = new Thickness(2);
                TextBlock tb = new TextBlock();
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                bd.Child = tb;

                ColumnDefinition cd = new ColumnDefinition();
                this.ColumnDefinitions.Add(cd);

                // Each cell goes into the column created on this pass, so child index and column
                // index stay equal, which SetItem relies on.
                Grid.SetColumn(bd, i);
                this.Children.Add(bd);

                bd.Background = backgroundColor;
                bd.BorderBrush = borderColor;
                tb.Foreground = textColor;
                tb.FontSize = textSize;
                tb.FontWeight = textBold;
                tb.Text = (i + 1).ToString();
            }
        }
        //Перезапуск экзамена
        public void Restore()
        {
            // Both collections are cleared so the new 20 cells start again at column 0 and label
            // 1.
            this.Children.Clear();
            this.ColumnDefinitions.Clear();
            Add(20);
        }

        void SetItem(int index)
        {
            // Assumes every child is a Border holding a TextBlock, as Add builds them.
            Border bd = this.Children[index] as Border;
            TextBlock tb = bd.Child as TextBlock;

            bd.Background = backgroundColor;
            bd.BorderBrush = borderColor;
            tb.Foreground = textColor;
            tb.FontSize = textSize;
            tb.FontWeight = textBold;
        }

        //Закрашенный нейтральный цвет
        public void FillItem(int index)
        {
            backgroundColor = Brushes.Blue;
            borderColor = Brushes.Gold;
            textColor = Brushes.White;
            textBold = FontWeights.Regular;

            SetItem(index);
        }

        //Закрашенный цвет зависит от результата
        public void FillItem(int index, bool? correct)
        {
            borderColor = Brushes.Gold;
            textBold = FontWeights.Regular;
            // null gives a grey border on dark grey; true gives a custom RGB fill with black text;
            // false gives red with white text. The border stays gold in both answered cases.
            if (!correct.HasValue)
            {
                borderColor = Brushes.Gray;
                backgroundColor = Brushes.DarkGray;
                textColor = Brushes.Black;
            }
            else if (correct.Value)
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

        //Подсветка выбранного номера
        public void SelectItem(int index)
        {
            // For a state other than TestState or ErrorState, the colours stay as the previous
            // call left them and only the text turns bold.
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
            // ErrorState keeps the red fill when a cell is deselected, whereas TestState returns
            // it to white.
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
