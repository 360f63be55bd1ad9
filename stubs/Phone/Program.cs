// Stand-in for the phone: starts the app and passes on a person's commands, read one a line.
using System;
using System.Text;

namespace PhoneStandIn
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            Try(Phone.Start);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected) Console.WriteLine($"> {line}"); // a terminal shows what was typed
                Try(() => Phone.Run(line));
            }
        }

        static void Try(Action command)
        {
            try { command(); }
            catch (Exception e) { Console.WriteLine($"error: {e.Message}"); }
        }
    }
}
