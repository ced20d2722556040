// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure, UnknownCommand }
    public enum RunMode { Interactive, Scripted }

    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4 }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandStyleAttribute : Attribute
    {
        /// <summary>
        /// The styles argument is ignored in this stub, unlike RhinoCommon, whose attribute keeps
        /// it in its Styles property.
        /// </summary>
        public CommandStyleAttribute(Style styles) { }
    }

    public abstract class Command
    {
        public static Result LastCommandResult { get; internal set; }
        public abstract string EnglishName { get; }
        public virtual Guid Id => GetType().GUID;
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
    }
}

namespace Rhino.Input
{
    public enum GetResult { NoResult, Cancel, Nothing, Option }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }
        public bool CurrentValue { get; set; }
        internal string OffValue { get; }
        internal string OnValue { get; }
    }

    public class CommandLineOption
    {
        internal CommandLineOption(int index) { Index = index; }
        public int Index { get; }
    }

    public class GetOption
    {
        readonly List<KeyValuePair<string, OptionToggle>> mOptions = new List<KeyValuePair<string, OptionToggle>>();
        CommandLineOption mOption;

        /// <summary>
        /// Both calls do nothing in this stub. No prompt is shown, and Get below returns Nothing
        /// for an Enter word whether or not AcceptNothing was enabled. RhinoCommon instead shows
        /// the prompt on the command line and only ends the get with Nothing on Enter after
        /// AcceptNothing(true).
        /// </summary>
        public void SetCommandPrompt(string prompt) { }
        public void AcceptNothing(bool enable) { }
        public void ClearCommandOptions() => mOptions.Clear();

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            mOptions.Add(new KeyValuePair<string, OptionToggle>(englishName, toggleValue));
            return mOptions.Count;
        }

        public CommandLineOption Option() => mOption;

        // Takes the next word of the running script: Enter, or Name=Value for a toggle; no words left cancels.
        public GetResult Get()
        {
            while (RhinoApp.mScript.Count > 0)
            {
                string word = RhinoApp.mScript.Dequeue();
                if (string.Equals(word, "Enter", StringComparison.OrdinalIgnoreCase))
                    return GetResult.Nothing;
                string[] parts = word.Split('=');
                int index = mOptions.FindIndex(o => string.Equals(o.Key, parts[0], StringComparison.OrdinalIgnoreCase));
                OptionToggle toggle = index < 0 || parts.Length != 2 ? null : mOptions[index].Value;
                if (toggle != null && (string.Equals(parts[1], toggle.OnValue, StringComparison.OrdinalIgnoreCase) || string.Equals(parts[1], toggle.OffValue, StringComparison.OrdinalIgnoreCase)))
                {
                    toggle.CurrentValue = string.Equals(parts[1], toggle.OnValue, StringComparison.OrdinalIgnoreCase);
                    mOption = new CommandLineOption(index + 1);
                    return GetResult.Option;
                }
                RhinoApp.WriteLine("Unknown command option \"" + word + "\".");
            }
            return GetResult.Cancel;
        }
    }
}
