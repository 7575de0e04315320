/*
 * Starts the Google sign-in stand-in: GoogleSignInStub.exe [PORT] (default 8085) serves on
 * http://127.0.0.1:PORT/ until Enter or Ctrl+C (with standard input closed, until killed).
 */
using System;
using System.Threading;

namespace GoogleSignInStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            SignInServer server = new SignInServer(port);
            server.Start();
            Console.WriteLine("Google sign-in stand-in on http://127.0.0.1:" + port + "/ (Enter to stop)");
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            server.Stop();
        }
    }
}
