using System;
using System.Runtime.InteropServices;

namespace BoosterCube
{
internal class Program
{
    private static bool CheckUserPlatform()
    {
        // The case-insensitive substring test matches any OS description containing "windows".
        return RuntimeInformation.OSDescription.ToLower().Contains("windows");
    }

    static void Main()
    {
        Console.WriteLine("Version " + App.Version);
        if (CheckUserPlatform() == true)
        {
            var app = new App();
            app.Run();
        }
        else
        {
            // The red colour is left set after this message, and Main simply returns.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("- Sorry, your operating system is not supported.");
        }
    }
}
}
