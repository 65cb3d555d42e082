// The console phone's entry point: stands in for a person using the app on an Android phone.
// Starts the app's launcher activity, then reads commands from standard input, one a line, and
// prints the screen after each, until the end of input or "quit".
using System;
using System.IO;

namespace Phone
{
    static class Program
    {
        static void Main()
        {
            string storage = Environment.GetEnvironmentVariable("PHONE_STORAGE");
            if (string.IsNullOrEmpty(storage))
                storage = Path.Combine(Directory.GetCurrentDirectory(), "phone-storage");
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                Console.Error.WriteLine("phone: the app crashed: " + e.ExceptionObject);

            var phone = new ConsolePhone(typeof(ElteVex.MainActivity).Assembly, storage);
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine();
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Do(line));
            }
            phone.Stop();
        }
    }
}
