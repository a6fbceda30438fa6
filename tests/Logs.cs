using System;
using System.IO;

namespace Game.Tests
{
    public static class Logs
    {
        /// What the program writes to the console while the action runs.
        public static string Log(Action action)
        {
            TextWriter original = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return log.ToString();
        }
    }
}
