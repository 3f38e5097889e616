/*
 * Prints the ticket given as the first argument (ticket 1 if no argument is given) for category AB
 * to the console through TextManager.
 */
using System;
using WpfControlLibrary;

namespace TicketConsole
{
    /// <summary>
    /// Вывести билет с заданным номером: TicketConsole.exe 7
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int ticket = args.Length > 0 ? int.Parse(args[0]) : 1;
            TextManager manager = new TextManager();
            manager.TicketText(ticket, Categor.AB);
            manager.ShowConsole();
        }
    }
}
