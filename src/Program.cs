/*
 * Collects every SQL CLR user-defined function in one database, along with the assemblies they
 * come from, and prints T-SQL scripts for them through one SMO Scripter. The collected list is
 * scripted as built, then sorted so functions precede assemblies for drop scripts, then re-sorted
 * so assemblies lead for create scripts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk.Sfc;
namespace UDTScript
{
    class Program
    {
        static void Main(string[] args)
        {
            Server server =
                new Server();
            
            Scripter scripter = new Scripter(server);
            Database database = server.Databases["MyUDA"];
            List<SqlSmoObject> clrObjects = new List<SqlSmoObject>();
            foreach (UserDefinedFunction udf in database.UserDefinedFunctions)
            {
                if( udf.ImplementationType == ImplementationType.SqlClr)
                {
                    // The assembly is added only when no assembly with that name is already
                    // listed, so each assembly appears once, just before the first function that
                    // uses it.
                    if(null == clrObjects.Find(delegate(SqlSmoObject match) { 
                        if (match is SqlAssembly) 
                            return ((SqlAssembly)match).Name == udf.AssemblyName;
                        else return false;}))
                    {
                        clrObjects.Add(database.Assemblies[udf.AssemblyName]);
                    }
                    clrObjects.Add(udf);
                }
            }
            Console.WriteLine("===================");

            DependencyTree tree = scripter.DiscoverDependencies(clrObjects.ToArray(),false);
            StringCollection scriptDependencies =  scripter.ScriptWithList(scripter.WalkDependencies(tree));
            foreach (string script in scriptDependencies )
                ;

            Console.WriteLine("===================");
            scriptDependencies = scripter.ScriptWithList(clrObjects.ToArray());
            foreach (string script in scriptDependencies)
                Console.WriteLine(script);

            // it needs to order the assembly before etc
            int direction = -1;
            // The delegate captures direction, so the same comparison gives a different order once
            // direction changes. With -1 an assembly compares greater than a function and sorts
            // after it; with 1 it sorts first. Objects of the same type compare as 0.
            Comparison<SqlSmoObject> order = delegate(SqlSmoObject s1, SqlSmoObject s2)
            {
                if (s1.GetType() == s2.GetType())
                    return 0;
                else if (s1 is SqlAssembly)
                    return -1 * direction;
                else return direction;
            };
            clrObjects.Sort(order);

            scripter.ScriptingProgress += delegate(object sender, ProgressReportEventArgs e) {
               
            };
            // Drop scripts come out with functions ahead of their assemblies; the option is turned
            // off before the create pass.
            scripter.Options.ScriptDrops = true;
            StringCollection scripts = scripter.Script(clrObjects.ToArray());
            scripter.Options.ScriptDrops = false;
            direction = 1;
            clrObjects.Sort(order);
            foreach (string script in scripts)
                Console.WriteLine(script);

            scripts = scripter.Script(clrObjects.ToArray());
            foreach (string script in scripts)
                Console.WriteLine(script);

        }
    }
}
