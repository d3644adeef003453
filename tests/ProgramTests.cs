/*
 * Runs the UDTScript entry point on the stubs folder's .sql scripts and captures console output.
 * It then checks the CREATE/DROP order: assembly and two functions are created, the functions
 * dropped before the assembly, then all three created again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
namespace UDTScript.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ListsDropsThenCreatesClrFunctionsWithTheirAssembly()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // The relative path climbs from the test binary folder to the stubs folder, where the
            // stub server reads each database as a script.
            Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
            Assembly.Load("UDTScript").EntryPoint.Invoke(null, new object[] { new string[0] });

            string order = string.Join(",", Regex.Matches(output.ToString(), "(CREATE|DROP) [A-Z]+").Select(m => m.Value));
            Assert.Equal("CREATE ASSEMBLY,CREATE FUNCTION,CREATE FUNCTION,DROP FUNCTION,DROP FUNCTION,DROP ASSEMBLY,"
                + "CREATE ASSEMBLY,CREATE FUNCTION,CREATE FUNCTION", order);
        }
    }
}
