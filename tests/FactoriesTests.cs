using BigAmbitions.Factories.Employees;
using IngameDebugConsole;
using Xunit;

namespace Game.Tests
{
    public class FactoriesTests
    {
        [Fact]
        public void ConsoleCommandsSwitchTheEmployeeRequirement()
        {
            DebugLogConsole.ExecuteCommand("DisableFactoriesEmployeesRequirement");
            Assert.False(FactoriesEmployees.requireEmployees);
            DebugLogConsole.ExecuteCommand("EnableFactoriesEmployeesRequirement");
            Assert.True(FactoriesEmployees.requireEmployees);
        }
    }
}
