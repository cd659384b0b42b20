// Windows Installer's part in running a custom action, over the stand-in Session: loads a custom-action
// assembly, fills a Session with the properties given on the command line or in a file, calls the named
// [CustomAction] method and prints its log and result, as msiexec does ("Return value 1" is success,
// "3" failure). The properties at the end are listed as msiexec's log lists them, and can be saved to a
// file that a later run reads, to hand an immediate action's results to a deferred one.
//
//   mono RunAction.exe ASSEMBLY.dll ACTION [NAME=VALUE ...] [@FILE] [/data PROPERTY] [/save FILE] [/l LOG]
//
//   NAME=VALUE      sets a property; CustomActionData=k1=v1;k2=v2 gives a deferred action its data
//   @FILE           reads NAME=VALUE lines from FILE (blank lines and lines starting with # skipped)
//   /data PROPERTY  the action's CustomActionData is the value of PROPERTY (msiexec hands a deferred action
//                   the property named after it, which an immediate action has set)
//   /save FILE      writes every property to FILE as NAME=VALUE lines after the action
//   /l LOG          also appends the log to LOG (msiexec /l)
//
//   mono RunAction.exe ASSEMBLY.dll Install|Uninstall [/NAME=VALUE ...]
//
// runs the assembly's [RunInstaller(true)] Installer classes as installutil (or Windows Installer through
// InstallUtilLib) does: each gets an InstallContext whose Parameters are the /NAME=VALUE arguments (the
// CustomActionData of a setup project), then Install and Commit, or Rollback when Install throws. Mono's own
// installutil.exe runs them too, but hands them no context and no arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace RunAction
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RunAction.exe ASSEMBLY.dll ACTION [NAME=VALUE ...] [@FILE] [/data PROPERTY] [/save FILE] [/l LOG]");
                return 2;
            }

            if (args[1] == "Install" || args[1] == "Uninstall")
            {
                return RunInstallers(Assembly.LoadFrom(Path.GetFullPath(args[0])), args[1] == "Install", args.Skip(2).ToArray());
            }

            var properties = new List<KeyValuePair<string, string>>();
            string dataProperty = null, saveFile = null, logFile = null;
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "/data" && i + 1 < args.Length) dataProperty = args[++i];
                else if (args[i] == "/save" && i + 1 < args.Length) saveFile = args[++i];
                else if (args[i] == "/l" && i + 1 < args.Length) logFile = args[++i];
                else if (args[i].StartsWith("@")) properties.AddRange(File.ReadAllLines(args[i].Substring(1))
                    .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).Select(ParseProperty));
                else properties.Add(ParseProperty(args[i]));
            }

            var session = new Session(logFile);
            foreach (var property in properties)
            {
                session[property.Key] = property.Value;
            }
            if (dataProperty != null)
            {
                session["CustomActionData"] = session[dataProperty];
            }

            Trace.AutoFlush = true;
            Trace.Listeners.Add(new ConsoleTraceListener());

            string assemblyPath = Path.GetFullPath(args[0]);
            MethodInfo action = Assembly.LoadFrom(assemblyPath).GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == args[1] && m.IsDefined(typeof(CustomActionAttribute), false));
            if (action == null)
            {
                Console.Error.WriteLine("No [CustomAction] method {0} in {1}", args[1], assemblyPath);
                return 2;
            }

            Console.WriteLine("Action start {0:HH:mm:ss}: {1}.", DateTime.Now, args[1]);
            var result = (ActionResult)action.Invoke(null, new object[] { session });
            Console.WriteLine("Action ended {0:HH:mm:ss}: {1}. Return value {2}.", DateTime.Now, args[1], result == ActionResult.Success ? 1 : 3);

            var names = session.PropertyNames.OrderBy(n => n, StringComparer.Ordinal).ToList();
            foreach (string name in names)
            {
                Console.WriteLine("Property(S): {0} = {1}", name, session[name]);
            }
            if (saveFile != null)
            {
                File.WriteAllLines(saveFile, names.Select(n => n + "=" + session[n]));
            }
            return result == ActionResult.Success ? 0 : 1;
        }

        private static int RunInstallers(Assembly assembly, bool install, string[] parameters)
        {
            int failures = 0;
            foreach (Type type in assembly.GetExportedTypes().Where(t => typeof(Installer).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller)))
            {
                var installer = (Installer)Activator.CreateInstance(type);
                // Mono's InstallContext(logFile, args) keeps the '/' in the names and lower-cases the values, so
                // the parameters are set here as .NET's ParseCommandLine sets them.
                installer.Context = new InstallContext();
                foreach (string parameter in parameters)
                {
                    var pair = ParseProperty(parameter.TrimStart('/', '-'));
                    installer.Context.Parameters[pair.Key] = pair.Value;
                }
                var state = new Hashtable();
                Console.WriteLine("{0} {1:HH:mm:ss}: {2}.", install ? "Install" : "Uninstall", DateTime.Now, type.FullName);
                try
                {
                    if (install)
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    else
                    {
                        installer.Uninstall(state);
                    }
                    Console.WriteLine("{0} ended: {1}. Return value 1.", install ? "Install" : "Uninstall", type.FullName);
                }
                catch (Exception ex)
                {
                    failures++;
                    Console.WriteLine(ex);
                    if (install)
                    {
                        installer.Rollback(state);
                    }
                    Console.WriteLine("{0} ended: {1}. Return value 3.", install ? "Install" : "Uninstall", type.FullName);
                }
            }
            return failures == 0 ? 0 : 1;
        }

        private static KeyValuePair<string, string> ParseProperty(string text)
        {
            int equals = text.IndexOf('=');
            if (equals <= 0)
            {
                throw new ArgumentException("Expected NAME=VALUE: " + text);
            }
            return new KeyValuePair<string, string>(text.Substring(0, equals).Trim(), text.Substring(equals + 1));
        }
    }
}
