/*
 * Builds 60 result rows, each with theme, count, total and right, and writes them through
 * CreatePdf.ExecutePdf to a temporary file. The file is then reopened with PdfSharpCore, which
 * requires more than one page, and deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ExamBook.Tests
{
    public class ReportTests
    {
        public ReportTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        [Fact]
        public void ReportWritesPdfOfGivenResults()
        {
            List<Hashtable> results = new List<Hashtable>();
            for (int i = 0; i < 60; i++)
            {
                Hashtable ht = new Hashtable();
                ht.Add("theme", string.Format("Тема {0}: Общие положения (AB)", i % 30 + 1));
                ht.Add("count", (short)20);
                ht.Add("total", (short)20);
                // i % 21 makes right run from 0 to 20, so the scores cover both zero and full
                // marks, while the theme numbers cycle from 1 to 30.
                ht.Add("right", (short)(i % 21));
                results.Add(ht);
            }
            string path = Path.Combine(Path.GetTempPath(), "ExamBookReport.pdf");
            File.Delete(path);

            new CreatePdf.ExecutePdf(path, results).Start();

            using (PdfSharpCore.Pdf.PdfDocument pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(path))
                Assert.True(pdf.PageCount > 1);
            File.Delete(path);
        }
    }
}
