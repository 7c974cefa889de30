/*
 * Collects each method in this assembly that carries ConsoleCommandAttribute into a table, built
 * on first use and keyed by command name without regard to case. Execute looks up a typed line's
 * first word in that table and converts the remaining words to the method's parameter types. It
 * puts its own response callback in the first argument slot. It then invokes the method
 * statically, or on whatever scene object of the declaring type Unity finds. Every message from
 * the console or the command gathers into one answer, which is logged as a warning if any part
 * failed and is returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace ZenleVia.Util.DevCon
{
    /// <summary>
    /// The developer console: runs a typed line such as "SetThreatLevel Aimo 12" as the [ConsoleCommand] of that name.
    /// </summary>
    public static class DevConsole
    {
        /// <summary>
        /// Both static and instance methods are searched, public or not.
        /// </summary>
        private const BindingFlags AnyMethod = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Stays null until the Commands property first builds it; after that the table is never
        /// rebuilt.
        /// </summary>
        private static Dictionary<string, (MethodInfo Method, ConsoleCommandAttribute Command)> commands;

        /// <summary>
        /// DeclaredOnly makes each method appear once, under the type that declares it. Two
        /// commands whose names match when case is ignored make ToDictionary throw on this first
        /// use.
        /// </summary>
        private static Dictionary<string, (MethodInfo Method, ConsoleCommandAttribute Command)> Commands =>
            commands ??= typeof(DevConsole).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(AnyMethod | BindingFlags.DeclaredOnly))
                .Select(m => (Method: m, Command: m.GetCustomAttribute<ConsoleCommandAttribute>()))
                .Where(c => c.Command != null)
                .ToDictionary(c => c.Command.Name, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs the line and returns the answer, which is also shown in the console: success as a log, failure as a warning.
        /// </summary>
        public static string Execute(string line)
        {
            var answer = new StringBuilder();
            bool success = true;

            // Each message becomes one line of the answer. Success stays true only while every
            // call passes ok as true, so one false call turns the whole answer into a warning.
            void Respond(string message, bool ok)
            {
                answer.AppendLine(message.TrimEnd());
                success &= ok;
            }

            // Runs of spaces collapse, so a string argument can never contain a space. A blank or
            // space-only line returns an empty string without logging.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";

            // The lookup ignores case, so "setthreatlevel" finds SetThreatLevel.
            if (!Commands.TryGetValue(words[0], out var entry))
            {
                Respond($"Unknown command '{words[0]}'. Commands: {string.Join(", ", Commands.Values.Select(c => c.Command.Name))}", false);
            }
            else if (!TryConvert(entry.Method, words, out object[] arguments))
            {
                Respond(Usage(entry.Method, entry.Command), false);
            }
            else
            {
                // TryConvert leaves slot 0 empty; it receives Respond here, so the command's own
                // messages join the same answer.
                arguments[0] = (Action<string, bool>)Respond;
                // An instance command runs on whichever object of its declaring type
                // FindAnyObjectByType returns, with no particular one chosen when there are
                // several.
                object target = entry.Method.IsStatic ? null : UnityEngine.Object.FindAnyObjectByType(entry.Method.DeclaringType);

                if (!entry.Method.IsStatic && target == null)
                {
                    Respond($"{entry.Command.Name}: no {entry.Method.DeclaringType.Name} in the scene.", false);
                }
                else
                {
                    try
                    {
                        entry.Method.Invoke(target, arguments);
                        // The default "done" line appears only when the command itself responded
                        // with nothing.
                        if (answer.Length == 0)
                            Respond($"{entry.Command.Name} done.", true);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Reflection wraps whatever the command threw, so the inner exception's
                        // type and message are reported.
                        Respond($"{entry.Command.Name} failed: {e.InnerException.GetType().Name}: {e.InnerException.Message}", false);
                    }
                }
            }

            string text = answer.ToString().TrimEnd();
            if (success)
                Debug.Log(text);
            else
                Debug.LogWarning(text);
            return text;
        }

        private static bool TryConvert(MethodInfo method, string[] words, out object[] arguments)
        {
            ParameterInfo[] parameters = method.GetParameters();
            arguments = new object[parameters.Length];

            // Word 0 is the command name and parameter 0 is the callback, so the counts must match
            // exactly. For example, "SetThreatLevel Aimo 12" is three words for a method taking a
            // response, a string and an int.
            if (words.Length != parameters.Length)
                return false;

            // Index 1 pairs each typed word with the parameter of the same position.
            for (int i = 1; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                string word = words[i];

                // Only string, int, float and bool parameters convert; any other type fails and
                // the usage line is shown instead. Numbers parse with the invariant culture, so
                // "1.5" is a float everywhere. bool accepts "true" or "false" in any case.
                if (type == typeof(string))
                    arguments[i] = word;
                else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                    arguments[i] = n;
                else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                    arguments[i] = f;
                else if (type == typeof(bool) && bool.TryParse(word, out bool b))
                    arguments[i] = b;
                else
                    return false;
            }

            return true;
        }

        private static string Usage(MethodInfo method, ConsoleCommandAttribute command)
        {
            // The callback parameter is skipped. Each remaining parameter is shown with its name
            // and its .NET type name, so an int parameter appears as Int32.
            IEnumerable<string> parameters = method.GetParameters().Skip(1).Select(p => $"<{p.Name}:{p.ParameterType.Name}>");
            return $"Usage: {string.Join(" ", new[] { command.Name }.Concat(parameters))} - {command.Description}";
        }
    }
}
