// The host program: what Android does for the app here. It starts MainActivity on the main
// thread, prints the screen as text and reads commands from standard input (see Phone.Help).
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }

                Console.WriteLine(phone.Execute(line));
            }

            phone.Stop();
            return 0;
        }
    }
}
