// Replacement for the MailChimp API: runs MailChimpServer until standard input closes or Ctrl+C.
// Usage: MailChimp PORT API_KEY LIST_ID
using System;
using System.Threading;

namespace MailChimp
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: MailChimp PORT API_KEY LIST_ID");
                return 2;
            }
            using var server = new MailChimpServer(port, args[1], args[2]);
            server.Start();
            Console.WriteLine("MailChimp replacement listening on " + server.Url + " (list " + args[2] + ")");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            return 0;
        }
    }
}
