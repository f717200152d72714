// The stand-in phone's start: it starts the app and reads the user's touches, one command a line,
// from standard input (the README lists them).
using System;

namespace Phone
{
    static class Program
    {
        static void Main()
        {
            var phone = new Phone(Console.Out);
            phone.Start(() => new FENRATRA.App());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    phone.Run(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR " + ex.Message);
                }
            }
        }
    }
}
