// The device executable: dotnet run --project stubs/AndroidDevice -- [--data DIR] [--no-emdk], then one command a
// line on standard input (see Device); ends at "quit" or at the end of input.
using System;
using System.Text;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDirectory = "device-data";
            bool noEmdk = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDirectory = args[++i];
                }
                else if (args[i] == "--no-emdk")
                {
                    noEmdk = true;
                }
                else
                {
                    Console.Error.WriteLine("usage: AndroidDevice [--data DIR] [--no-emdk]");
                    return 2;
                }
            }

            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            var device = new Device();
            device.Printed += line => Console.WriteLine(line);
            device.Start(dataDirectory, noEmdk);
            try
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (line == "quit")
                    {
                        break;
                    }
                    Console.WriteLine("> " + line);
                    device.Run(line);
                }
            }
            finally
            {
                device.Stop();
            }
            return 0;
        }
    }
}
