// Starts the stand-in API and status server on the address given with --urls.
using System;

namespace Api
{
    static class Program
    {
        static void Main(string[] args)
        {
            ApiServer.Create(args, line => Console.WriteLine("API " + line), out _).Run();
        }
    }
}
