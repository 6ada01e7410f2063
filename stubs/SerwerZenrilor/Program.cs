// Stand-in for the vendor's web service behind ApiZenrilor: starts the server on the port given as the first argument.
using System;
using System.Threading;

namespace SerwerZenrilor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Serwer serwer = new Serwer(int.Parse(args[0]));
            serwer.Start();
            Console.WriteLine("Serwer nasłuchuje na 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
