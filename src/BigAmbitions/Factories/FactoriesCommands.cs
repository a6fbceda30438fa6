/*
 * Adds two in-game debug console commands, registered through IngameDebugConsole's ConsoleMethod
 * attribute, that turn the shared FactoriesEmployees.requireEmployees flag on or off at runtime.
 * The class also holds an internal debug mode value that starts as developer mode.
 */
using BigAmbitions.DebugMode;
using BigAmbitions.Factories.Employees;
using IngameDebugConsole;

namespace BigAmbitions.Factories
{
    public static class FactoriesCommands
    {
        #region Settings

        [ConsoleMethod("EnableFactoriesEmployeesRequirement", "Enables the requirement of employees for the Factories")]
        public static void EnableFactoriesEmployeesRequirement()
        {
            FactoriesEmployees.requireEmployees = true;
        }

        [ConsoleMethod("DisableFactoriesEmployeesRequirement", "Disables the requirement of employees for the Factories")]
        public static void DisableFactoriesEmployeesRequirement()
        {
            // Later reads of the static flag see the change right away.
            FactoriesEmployees.requireEmployees = false;
        }

        #endregion
        
        internal static DebugMode.DebugMode currentDebugMode = DebugMode.DebugMode.DeveloperMode;
    }
}
