// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino
{
    public static class RhinoApp
    {
        // Words of the running script that answer the command's prompts, in order.
        internal static readonly Queue<string> mScript = new Queue<string>();
        static readonly Dictionary<Type, Command> mCommands = new Dictionary<Type, Command>();

        /// <summary>
        /// Fixed at 8.0 in this stub, unlike Rhino, where it reports the version of the running
        /// program.
        /// </summary>
        public static Version Version { get; } = new Version(8, 0);
        /// <summary>
        /// Writes to the console in this stub, whereas Rhino writes to its command-line history.
        /// </summary>
        public static void Write(string message) => Console.Out.Write(message);
        public static void WriteLine(string message) => Console.Out.WriteLine(message);
        public static object GetPlugInObject(Guid pluginId) => PlugIn.Registered.FirstOrDefault(p => p.Id == pluginId)?.GetPlugInObject();

        public static bool RunScript(string script, bool echo)
        {
            if (echo)
                WriteLine("Command: " + script);
            string[] words = script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return false;
            string name = words[0].TrimStart('_', '-');
            Command command = PlugIn.Registered.Select(p => p.GetType().Assembly).Distinct()
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract)
                .Select(t => mCommands.TryGetValue(t, out Command c) ? c : mCommands[t] = (Command)Activator.CreateInstance(t))
                .FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                WriteLine("Unknown command: " + name);
                Command.LastCommandResult = Result.UnknownCommand;
                return false;
            }
            mScript.Clear();
            foreach (string word in words.Skip(1))
                mScript.Enqueue(word);
            Command.LastCommandResult = command.Run(RhinoDoc.ActiveDoc, RunMode.Scripted);
            mScript.Clear();
            return true;
        }
    }

    public class PersistentSettings
    {
        static readonly Dictionary<Guid, PersistentSettings> mStores = new Dictionary<Guid, PersistentSettings>();
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public static PersistentSettings FromPlugInId(Guid pluginId) =>
            mStores.TryGetValue(pluginId, out PersistentSettings s) ? s : mStores[pluginId] = new PersistentSettings();

        public bool GetBool(string key, bool defaultValue) => mValues.TryGetValue(key, out object v) ? (bool)v : defaultValue;
        public void SetBool(string key, bool value) => mValues[key] = value;
    }
}
