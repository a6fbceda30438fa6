// Stand-in for the In-game Debug Console package (IngameDebugConsole): marks a static method as a console command.
using System;

namespace IngameDebugConsole
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConsoleMethodAttribute : Attribute
    {
        public ConsoleMethodAttribute(string command, string description)
        {
            Command = command;
            Description = description;
        }

        public string Command { get; }
        public string Description { get; }
    }
}
