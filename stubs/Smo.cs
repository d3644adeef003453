// Stand-in for SMO and the SQL Server behind it, which can't be had here: only what Program calls.
// The local default instance is the working folder; database X is the script X.sql there.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;
namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
}
namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        public DatabaseCollection Databases = new DatabaseCollection();
    }

    public class DatabaseCollection
    {
        public Database this[string name]
        {
            // A missing database throws FileNotFoundException here, whereas SMO's indexer returns
            // null.
            get { return new Database(File.ReadAllText(name + ".sql")); }
        }
    }

    public class Database
    {
        public List<UserDefinedFunction> UserDefinedFunctions = new List<UserDefinedFunction>();
        public Dictionary<string, SqlAssembly> Assemblies = new Dictionary<string, SqlAssembly>();

        internal Database(string script)
        {
            // Groups: 1 kind, 2 bracketed name, 3 name, 4 assembly of a CLR function.
            foreach (string batch in Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline))
            {
                Match head = Regex.Match(batch,
                    @"CREATE (ASSEMBLY|FUNCTION) ((?:\[\w+\]\.)?\[(\w+)\])(?:.*EXTERNAL NAME \[(\w+)\]\.)?",
                    RegexOptions.Singleline);
                if (!head.Success)
                    continue;
                if (head.Groups[1].Value == "ASSEMBLY")
                    Assemblies[head.Groups[3].Value] = new SqlAssembly { Parent = this, Text = batch.Trim(), Head = head };
                else
                    UserDefinedFunctions.Add(new UserDefinedFunction { Parent = this, Text = batch.Trim(), Head = head });
            }
        }
    }

    public class SqlSmoObject
    {
        internal Database Parent;
        internal string Text;
        internal Match Head;

        public string Name
        {
            get { return Head.Groups[3].Value; }
        }
    }

    public class SqlAssembly : SqlSmoObject
    {
    }

    public enum ImplementationType
    {
        TransactSql,
        SqlClr
    }

    public class UserDefinedFunction : SqlSmoObject
    {
        public string AssemblyName
        {
            get { return Head.Groups[4].Value; }
        }

        public ImplementationType ImplementationType
        {
            get { return Head.Groups[4].Success ? ImplementationType.SqlClr : ImplementationType.TransactSql; }
        }
    }

    public class DependencyTree : List<SqlSmoObject>
    {
    }

    public class ScriptingOptions
    {
        public bool ScriptDrops;
    }

    public class ProgressReportEventArgs
    {
    }

    public delegate void ProgressReportEventHandler(object sender, ProgressReportEventArgs e);

    public class Scripter
    {
        public ScriptingOptions Options = new ScriptingOptions();
        public event ProgressReportEventHandler ScriptingProgress;

        /// <summary>
        /// This stub ignores the server, which SMO's Scripter uses for its connection.
        /// </summary>
        public Scripter(Server server)
        {
        }

        public DependencyTree DiscoverDependencies(SqlSmoObject[] objects, bool parents)
        {
            DependencyTree tree = new DependencyTree();
            tree.AddRange(objects);
            // Dependents are found by searching each function's text for the bracketed name,
            // rather than from server dependency metadata as in SMO.
            for (int i = 0; i < tree.Count; i++)
                foreach (UserDefinedFunction udf in tree[i].Parent.UserDefinedFunctions)
                    if (!tree.Contains(udf) && udf.Text.Contains(tree[i].Head.Groups[2].Value))
                        tree.Add(udf);
            return tree;
        }

        public SqlSmoObject[] WalkDependencies(DependencyTree tree)
        {
            return tree.ToArray();
        }

        public StringCollection ScriptWithList(SqlSmoObject[] objects)
        {
            return Script(objects);
        }

        public StringCollection Script(SqlSmoObject[] objects)
        {
            StringCollection scripts = new StringCollection();
            foreach (SqlSmoObject o in objects)
            {
                // Only ScriptDrops is read: each object gives one string, either its batch text or
                // a bare DROP with its kind and name.
                scripts.Add(Options.ScriptDrops ? "DROP " + o.Head.Groups[1].Value + " " + o.Head.Groups[2].Value : o.Text);
                ScriptingProgress?.Invoke(this, new ProgressReportEventArgs());
            }
            return scripts;
        }
    }
}
