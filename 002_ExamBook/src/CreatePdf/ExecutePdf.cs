/*
 * Builds a PDF report of per-topic test results with MigraDoc and saves it to the path given to
 * the constructor. Start registers the ImageSharp image backend and calls DefineCover, which adds
 * the document's one section with a header block, logo, footer and heading. MyTables then appends
 * the results table to that same section, and Start renders and saves. One Settings instance
 * drives every step: it switches colour versus monochrome layout, images and margins, and supplies
 * the person's name, school data and score thresholds.
 */
using ExamBook.Code;
using ExamBook.Properties;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace CreatePdf
{
    class ExecutePdf
    {
        /// <summary>
        /// Each hashtable must hold "theme", "count", "total" and "right"; the last three must give
        /// strings that int.Parse accepts.
        /// </summary>
        private List<Hashtable> listResult;
        private String filename = "";
        /// <summary>
        /// Kept as the printed name unless all three name parts in settings are non-blank.
        /// </summary>
        private String userName = "Петров Пётр Петрович";
        Settings settings = new Settings();

        public ExecutePdf(String filename, List<Hashtable> listResult)
        {
            // All three parts must be non-blank after trimming; if any one is blank, the default
            // name stays.
            if(!String.IsNullOrEmpty(settings.family.Trim())
                && !String.IsNullOrEmpty(settings.name.Trim())
                && !String.IsNullOrEmpty(settings.patronymic.Trim()))
            {
                userName = settings.family + " " + settings.name + " " + settings.patronymic;
            }

            this.filename = filename;
            this.listResult = listResult;
        }

        public void Start()
        {
            // Must be set before any ImageSource.FromFile call in DefineCover or MyTables, because
            // those calls load the logo and header images through this implementation.
            ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            Document document = new Document();
            document.Info.Author = "PETROV P.P.";

            // Must run before MyTables, because it adds the only section and MyTables appends its
            // table to document.LastSection.
            DefineCover(document);

            //Формируем текущий документ
            MyTables(document);

            // Render document
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            // Layout happens here, so page, page-count and date fields get their values at render
            // time, before the PDF is written to filename.
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);
        }

        void DefineCover(Document document)
        {
            Section section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.A4;
            section.PageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Portrait;
            // Plain numbers are points, so the colour layout's left margin of 15 pt is about 0.53
            // cm, against 2 cm in monochrome.
            section.PageSetup.TopMargin = 20;

            if(settings.isColor)
            {
                section.PageSetup.LeftMargin = 15;
            }
            else
            {
                section.PageSetup.LeftMargin = Unit.FromCentimeter(2f);
            }

            section.PageSetup.RightMargin = 10;

            //Вставляем логотип
            Image image = null;

            if (settings.isColor)
            {
                // Colour and monochrome modes load different logo files, relative to the working
                // directory.
                image = section.AddImage(ImageSource.FromFile("Data/CoverImage.png"));
            }
            else
            {
                image = section.AddImage(ImageSource.FromFile("Data/CoverImage1.png"));
            }

            image.Height = "3cm";
            image.LockAspectRatio = true;
            // The logo is anchored to the current line and the margin, at top right, with Through
            // wrapping so the text block beside it is not pushed down.
            image.RelativeVertical = RelativeVertical.Line;
            image.RelativeHorizontal = RelativeHorizontal.Margin;
            image.Top = ShapePosition.Top;
            image.Left = ShapePosition.Right;
            image.WrapFormat.Style = WrapStyle.Through;
            Paragraph paragraph = section.AddParagraph();
            paragraph.Format.Font.Size = 14;
            paragraph.Format.Font.Name = "Arial";

            // Each info line appears only when its setting is non-blank. The later lines start
            // with a line break, so a blank school name leaves an empty first line.
            if (!String.IsNullOrEmpty(settings.schoolName.Trim()))
            {
                paragraph.AddText("Автошкола: ");
                paragraph.AddText(settings.schoolName);
            }

            if (!String.IsNullOrEmpty(settings.groupNumber.Trim()))
            {
                paragraph.AddLineBreak();
                paragraph.AddText("Группа: ");
                paragraph.AddText(settings.groupNumber);
            }

            if (!String.IsNullOrEmpty(settings.emailIn.Trim()))
            {
                paragraph.AddLineBreak();
                paragraph.AddText("E-mail: ");
                paragraph.AddText(settings.emailIn);
            }

            paragraph.AddLineBreak();
            // Date fields hold no fixed text; they are filled with the time of rendering.
            paragraph.AddDateField("dd MMMM yyyyг.");
            paragraph.AddLineBreak();
            paragraph.AddDateField("HH час. mm мин.");
            paragraph.AddLineBreak();

            paragraph.AddText("Инв.№: ");

            // The fingerprint concatenates two Computing results. InventarNumber parses it as
            // hexadecimal, so any non-hex character makes Int64.Parse throw a FormatException.
            string fingerprint = "";
            fingerprint += Computing.GetHashMacAddress();
            fingerprint += Computing.GetComputingIndividual();

            string inventarNumber = InventarNumber(fingerprint);

            paragraph.AddFormattedText(inventarNumber, TextFormat.Bold);

            // Page numbering for the section starts at 1, which the footer's page field uses.
            section.PageSetup.StartingNumber = 1;

            //Добовляем футер внизу
            paragraph = new Paragraph();
            paragraph.Format.Font.Name = "Arial";
            paragraph.Format.Font.Size = 12;
            paragraph.Format.Alignment = ParagraphAlignment.Center;
            paragraph.AddText("Стр. ");
            paragraph.AddPageField();
            paragraph.AddText("/");
            paragraph.AddNumPagesField();
            paragraph.AddText("; ");
            paragraph.AddDateField("dd.MM.yyyyг. ");
            paragraph.AddDateField("HH:mm; ");
            paragraph.AddText("Инв.№ ");
            paragraph.AddFormattedText(inventarNumber, TextFormat.Bold);

            // Added to the primary footer, this paragraph repeats on every page as "page X/Y; date
            // time; inventory number", with the same number as the header block.
            section.Footers.Primary.Add(paragraph);

            //Заголовок
            paragraph = section.AddParagraph();
            paragraph.AddFormattedText("ОТЧЕТ", TextFormat.Bold);
            // Only the colour layout adds the second heading line and the dark red colour;
            // monochrome shows the bold title alone.
            if (settings.isColor)
            {
                paragraph.AddLineBreak();
                paragraph.AddFormattedText("о проверке знаний ПДД", TextFormat.Bold);
                paragraph.Format.Font.Color = Colors.DarkRed;
            }
            paragraph.Format.Font.Size = 18;
            paragraph.Format.SpaceBefore = "1cm";
            paragraph.Format.Alignment = ParagraphAlignment.Center;
            paragraph.Format.Font.Name = "Arial";

            paragraph = section.AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Center;
            paragraph.Format.Font.Size = 18;
            paragraph.AddFormattedText(userName, TextFormat.Bold);
            if (settings.isColor)
            {
                paragraph.Format.Font.Color = Colors.Red;
            }
            paragraph.Format.Font.Name = "Arial";
            paragraph.Format.SpaceAfter = "0,5cm";
        }

        private double PageLineLength(PageSetup pageSetup)
        {
            // Usable line width in centimetres: the page width minus both side margins.
            return pageSetup.PageWidth.Centimeter - pageSetup.LeftMargin.Centimeter - pageSetup.RightMargin.Centimeter;
        }

        /// <summary>
        /// Used by InventarNumber so that grouping from the right end of a number can be done by a
        /// left-to-right loop.
        /// </summary>
        string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        //Генерация инвентарного номера
        string InventarNumber(string hex)
        {
            // Splits the hex string into 4-digit groups with spaces. Insert(i++) plus the loop's
            // own increment skips past each new space. For example, "00010002" becomes " 0001
            // 0002".
            for (int i = 0; i < hex.Length; i++)
            {
                if (i % 5 == 0)
                {
                    hex = hex.Insert(i++, " ");
                }
            }

            string[] split = hex.Split(' ');
            string number = String.Empty;

            Int64 sum = 0;
            // Skips the empty piece before the leading space and adds each group as a hex number,
            // each worth at most 0xFFFF = 65535. " 0001 0002" gives 1 + 2 = 3.
            foreach (string str in split)
            {
                if (!String.IsNullOrEmpty(str))
                {
                    sum += Int64.Parse(str, System.Globalization.NumberStyles.HexNumber);
                }
            }
            // Reversing the decimal sum lets the loop below count groups of three digits from the
            // right-hand end.
            number = ReverseString(sum.ToString());

            // Puts a space at the front and a dot after every three digits. For sum 1234567, the
            // reversed "7654321" becomes " 765.432.1"; reversing and trimming gives "1.234.567".
            for (int i = 0; i < number.Length; i++)
            {
                if (i == 0)
                {
                    number = number.Insert(i++, " ");
                }
                else if (i % 4 == 0)
                {
                    number = number.Insert(i++, ".");
                }
            }
            // An empty fingerprint gives a sum of 0, so the result is "0".
            number = ReverseString(number).Trim();


            return number;
        }

        // Creates the Table in the MigraDoc document
        void MyTables(Document document)
        {
            Section section = document.LastSection;

            Table table = new Table();
            table.Borders.Width = 0.75;

            // Column widths are in centimetres: number, topic, answered and correct. They total
            // 18.7 cm, or 20.2 cm in colour mode, where the topic column is wider.
            float[] widths = new float[] { 1, 12.7f, 2.5f, 2.5f };
            if (settings.isColor)
            {
                widths[1] = 14.2f;
            }

            // Create and add columns
            for (int i = 0; i < widths.Length; i++)
            {
                float w = widths[i];
                Column column = table.AddColumn(Unit.FromCentimeter(w));
                column.Format.Alignment = ParagraphAlignment.Center;
            }
            // Only the topic column is left-aligned; the rest stay centred.
            table.Columns[1].Format.Alignment = ParagraphAlignment.Left;

            // Create and add headers row
            string[] headers = new string[] { "№\nп/п", "Тема", "Отве-\nчено", "Верно"};

            Row row = table.AddRow();
            if (settings.isColor)
            {
                row.Shading.Color = Colors.PaleGoldenrod;
            }
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Name = "Arial";
            row.Format.Font.Bold = true;
            row.Format.Font.Size = Unit.FromPoint(16);
            row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            // Guards against a mismatch when either array is edited, since header cells are
            // indexed by the width-based column count.
            if (widths.Length != headers.Length)
            {
                throw new ApplicationException("Количество столбцов и заголовков разное");
            }

            for (int i = 0; i < headers.Length; i++)
            {
                Cell cell = row.Cells[i];
                String header = headers[i];

                // The last header cell shows an image instead of its text, which differs between
                // colour and monochrome modes. Its header string only keeps the counts of the two
                // arrays equal.
                if (i < headers.Length - 1)
                {
                    cell.AddParagraph(header);
                }
                else
                {
                    Paragraph paragraph = cell.AddParagraph();
                    paragraph.Format.SpaceBefore = 5;
                    Image image = null;
                    if(settings.isColor)
                    {
                        image = paragraph.AddImage(ImageSource.FromFile("Data/Color.png"));
                    }
                    else
                    {
                        image = paragraph.AddImage(ImageSource.FromFile("Data/Color1.png"));
                    }

                    image.LockAspectRatio = true;
                    image.Height = "1,5cm";
                    image.WrapFormat = new WrapFormat() { Style = WrapStyle.Through };
                }
            }

            // Create and add some data rows
            for (int j = 0; j < listResult.Count; j++)
            {
                row = table.AddRow();
                if (settings.isColor)
                {
                    // In colour mode, data rows alternate white and white-smoke, starting white
                    // for the first result.
                    row.Shading.Color = j % 2 == 0 ? Colors.White : Colors.WhiteSmoke;
                }
                row.Format.SpaceBefore = 2;
                row.Format.SpaceAfter = 2;
                row.Format.Font.Name = "Arial";
                row.Format.Font.Bold = false;
                row.Format.Font.Size = Unit.FromPoint(12);
                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Top;

                for (int i = 0; i < headers.Length; i++)
                {
                    // The fields are read and parsed again for every cell of the row. A missing
                    // key throws NullReferenceException, and a total of zero makes the percent
                    // division throw DivideByZeroException.
                    String theme = listResult[j]["theme"].ToString();
                    int count = int.Parse(listResult[j]["count"].ToString());
                    int total = int.Parse(listResult[j]["total"].ToString());
                    int right = int.Parse(listResult[j]["right"].ToString());
                    // Integer division truncates, so right = 7 and total = 9 give 77.
                    int percent = right * 100 / total;

                    Cell cell = row.Cells[i];
                    switch (i)
                    {
                        case 0:
                            // This sets the whole first column, not just this cell, to right
                            // alignment with 5 pt padding, replacing the centring set when the
                            // column was added.
                            cell.Column.Format.Alignment = ParagraphAlignment.Right;
                            cell.Column.RightPadding = 5;
                            cell.AddParagraph((j+1).ToString());
                            break;
                        case 1:
                            cell.AddParagraph(theme);
                            break;
                        case 2:
                            cell.AddParagraph(String.Format("{0} из {1}", count, total));
                            break;
                        default:
                            cell.AddParagraph(String.Format("{0} ({1}%)", right, percent));
                            // Only in colour mode: percent ≤ limitLower gives a red cell with
                            // white text, percent ≤ limitMiddle gives yellow, and anything higher
                            // gives green with white text. Monochrome leaves the cell unshaded.
                            if (settings.isColor && percent <= settings.limitLower)
                            {
                                cell.Shading.Color = Colors.Red;
                                cell.Format.Font.Color = Colors.White;
                            }
                            else if (settings.isColor && percent > settings.limitLower && percent <= settings.limitMiddle)
                            {
                                cell.Shading.Color = Colors.Yellow;
                            }
                            else if (settings.isColor)
                            {
                                cell.Shading.Color = Colors.Green;
                                cell.Format.Font.Color = Colors.White;
                            }
                            break;
                    }
                }
            }
            // Added after the cover paragraphs in the same section, so the table follows the name
            // line on the first page.
            section.Add(table);
        }
    }
}
