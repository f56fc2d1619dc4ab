// Stand-in for the cloud account (sign-in) service: starts AccountService on 127.0.0.1 until Ctrl+C.
// Point the program at it with the environment variable API_ROOT_GALRELIA (the address printed below).
using System;
using System.Threading;
using ApiService.Utility;

namespace AccountServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: AccountServer [PORT] (the port of ApiConstants.API_ROOT_DEFAULT when not given).
        /// </summary>
        public static int Main(string[] args)
        {
            int port = new Uri(ApiConstants.API_ROOT_DEFAULT).Port;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: AccountServer [PORT]");
                return 2;
            }

            using var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };

            using var service = new AccountService(port);
            service.Start();
            Console.WriteLine($"Account service stand-in on {service.Root} ({ApiConstants.API_ROOT_SETTING}={service.Root}); Ctrl+C stops it.");
            done.Wait();
            return 0;
        }
    }
}
