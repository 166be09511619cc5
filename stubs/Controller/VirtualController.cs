// Stand-in for the robot controller: the virtual controller behind every controller type in stubs/.
// It reads a controller folder (controller.xml, fpsettings.xml, RAPID/<task>/*.mod|*.sys, HOME/)
// and keeps the RAPID data values of the loaded modules in memory. Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Dcl.Data;

namespace DRAVEVIO.Robotics
{
    internal sealed class VirtualController
    {
        private static readonly object _currentLock = new object();
        private static VirtualController _current;

        private readonly Dictionary<string, List<RapidModule>> _tasks = new Dictionary<string, List<RapidModule>>(StringComparer.OrdinalIgnoreCase);
        private MastershipStatus _motionMaster = MastershipStatus.None;

        internal readonly object Sync = new object();
        internal readonly string Folder;

        private VirtualController(string folder)
        {
            Folder = folder;
        }

        /// <summary>The controller of the folder that ControllerFolder.Path names now.</summary>
        internal static VirtualController Current
        {
            get
            {
                lock (_currentLock)
                {
                    string folder = ControllerFolder.Path;
                    if (_current == null || _current.Folder != folder)
                    {
                        // Values written to data live only in memory and are never saved to the
                        // module files. A change of folder builds a fresh controller that rereads
                        // the files, so it drops every earlier write. A real controller keeps its
                        // RAPID values in its own memory.
                        _current = new VirtualController(folder);
                    }
                    return _current;
                }
            }
        }

        internal event EventHandler<MastershipChangedEventArgs> MastershipChanged;

        #region Settings

        private XElement Settings
        {
            get { return XDocument.Load(Path.Combine(Folder, "controller.xml")).Root; }
        }

        internal string SystemName
        {
            get { return (string)Settings.Attribute("name") ?? "VC"; }
        }

        /// <summary>The controller's own path of its system folder, which FileSystem maps to the controller folder.</summary>
        internal string SystemPath
        {
            get { return "/" + SystemName; }
        }

        internal string OperatingMode
        {
            get { return (string)Settings.Attribute("mode") ?? "Auto"; }
        }

        internal bool HasEntry(string element, string name)
        {
            return Settings.Elements(element).Any(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        internal string AxisJoint(int number)
        {
            XElement axis = Settings.Elements("axis").FirstOrDefault(e => (int?)e.Attribute("number") == number);
            return axis == null ? null : (string)axis.Attribute("joint");
        }

        #endregion

        #region Mastership

        internal MastershipStatus MotionMaster
        {
            get { lock (Sync) { return _motionMaster; } }
        }

        /// <summary>
        /// The status is set outright and MastershipChanged is raised for every call. Nothing
        /// checks whether another client already holds mastership, whereas a real controller grants
        /// it to only one client at a time.
        /// </summary>
        internal void SetMotionMaster(MastershipStatus status)
        {
            lock (Sync)
            {
                _motionMaster = status;
            }
            EventHandler<MastershipChangedEventArgs> handler = MastershipChanged;
            if (handler != null)
            {
                handler(this, new MastershipChangedEventArgs(MastershipResource.Motion, status));
            }
        }

        #endregion

        #region RAPID

        internal List<RapidModule> Modules(string task)
        {
            lock (Sync)
            {
                List<RapidModule> modules;
                if (!_tasks.TryGetValue(task, out modules))
                {
                    string dir = Path.Combine(Path.Combine(Folder, "RAPID"), task);
                    if (!Directory.Exists(dir))
                    {
                        throw Error(ReturnCodeRobAPI.SymbolNotFound, "No task '" + task + "'");
                    }
                    modules = Directory.GetFiles(dir)
                        .Where(f => f.EndsWith(".mod", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".sys", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(f => f, StringComparer.Ordinal)
                        .Select(f => new RapidModule(task, File.ReadAllText(f)))
                        .ToList();
                    _tasks[task] = modules;
                    foreach (RapidSymbol flag in modules.SelectMany(m => m.Data).Where(d => Same(d.Name, "PM_SeamDispChang")))
                    {
                        flag.Changed += SeamDispChang_Changed;
                    }
                }
                return modules;
            }
        }

        internal RapidModule Module(string task, string name)
        {
            RapidModule module = Modules(task).FirstOrDefault(m => Same(m.Name, name));
            if (module == null)
            {
                throw Error(ReturnCodeRobAPI.SymbolNotFound, "No module '" + name + "' in task '" + task + "'");
            }
            return module;
        }

        internal IEnumerable<RapidSymbol> Symbols(string task)
        {
            return Modules(task).SelectMany(m => m.Data);
        }

        /// <summary>Finds a data symbol the way RAPID sees it from a routine: local, module, then task.</summary>
        internal RapidSymbol Resolve(RapidModule module, string routine, string name)
        {
            return module.Data.FirstOrDefault(d => d.Routine != null && Same(d.Routine, routine) && Same(d.Name, name))
                ?? module.Data.FirstOrDefault(d => d.Routine == null && Same(d.Name, name))
                ?? Symbols(module.Task).FirstOrDefault(d => d.Routine == null && !d.Local && Same(d.Name, name));
        }

        /// <summary>Finds a data symbol from the parts of its URL after RAPID/: task, module or #SYS, [routine,] name.</summary>
        internal RapidSymbol Find(string[] parts)
        {
            if (parts.Length < 3 || parts.Length > 4)
            {
                return null;
            }
            string name = parts[parts.Length - 1];
            if (parts[1] == "#SYS")
            {
                return Symbols(parts[0]).FirstOrDefault(d => d.Routine == null && Same(d.Name, name));
            }
            string routine = parts.Length == 4 ? parts[2] : null;
            return Modules(parts[0]).Where(m => Same(m.Name, parts[1])).SelectMany(m => m.Data)
                .FirstOrDefault(d => Same(d.Routine, routine) && Same(d.Name, name));
        }

        /// <summary>Finds a data symbol from a URL in any of its forms: [/controller/]RAPID/task/module-or-#SYS/[routine/]name.</summary>
        internal RapidSymbol FindUrl(string url)
        {
            int at = url.IndexOf("RAPID/", StringComparison.OrdinalIgnoreCase);
            return at < 0 ? null : Find(url.Substring(at + 6).Split('/'));
        }

        /// <summary>
        /// Plays the arc-welding system's production monitoring task (option PRMO): it takes each record that
        /// is signalled with PM_SeamDispChang, appends it to HOME/seamdisp.log, and resets the flag from another thread.
        /// </summary>
        private void SeamDispChang_Changed(object sender, EventArgs e)
        {
            RapidSymbol flag = (RapidSymbol)sender;
            if (!Same(flag.Value, "TRUE") || !HasEntry("option", "PRMO"))
            {
                return;
            }
            RapidSymbol record = Find(new[] { flag.Task, flag.Module, "tblSeamDispRec" });
            File.AppendAllText(Path.Combine(Path.Combine(Folder, "HOME"), "seamdisp.log"), record.Value + Environment.NewLine);
            // The reset runs on a thread-pool thread, so whoever set the flag sees it turn FALSE
            // some time after its own write, much as it would with a separate task. That reset
            // raises Changed again, and the handler returns at the first check because the value
            // is no longer TRUE.
            ThreadPool.QueueUserWorkItem(state => flag.Write("FALSE"));
        }

        internal static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal static GeneralException Error(ReturnCodeRobAPI code, string message)
        {
            return new GeneralException(message, (int)code);
        }

        #endregion
    }

    internal enum TokenKind
    {
        Ident,
        Number,
        String,
        Punct
    }

    internal sealed class Token
    {
        internal TokenKind Kind;
        internal string Text;
        internal int Row;
        internal int Column;
        internal int EndColumn;
    }

    /// <summary>A data declaration and its values; Original is kept from the first hot edit on.</summary>
    internal sealed class RapidSymbol
    {
        internal string Task;
        internal string Module;
        internal string Routine;
        internal string Name;
        internal string Type;
        internal bool Local;
        internal string Value;
        internal string Original;

        internal event EventHandler Changed;

        internal string Url
        {
            get { return "RAPID/" + Task + "/" + Module + (Routine == null ? "" : "/" + Routine) + "/" + Name; }
        }

        internal void Write(string value)
        {
            lock (this)
            {
                Value = value;
            }
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    internal sealed class RapidRoutine
    {
        internal string Name;
        internal int StartRow;
        internal int EndRow;
        internal int EndColumn;
    }

    internal sealed class RapidArgument
    {
        internal List<Token> Value = new List<Token>();
    }

    /// <summary>A procedure call inside a routine, e.g. MoveL p10, v100, z10, tool1\WObj:=wobj1;</summary>
    internal sealed class RapidInstruction
    {
        internal string Routine;
        internal Token First;
        internal Token Last;
        internal List<RapidArgument> Arguments = new List<RapidArgument>();
    }

    /// <summary>One RAPID module read as text: rows are numbered from 1, columns from 0.</summary>
    internal sealed class RapidModule
    {
        private static readonly string[] HeaderWords =
        {
            "MODULE", "ENDMODULE", "PROC", "FUNC", "TRAP", "ENDPROC", "ENDFUNC", "ENDTRAP", "IF", "ELSEIF", "ELSE", "ENDIF",
            "WHILE", "ENDWHILE", "FOR", "ENDFOR", "TEST", "CASE", "DEFAULT", "ENDTEST", "ERROR", "BACKWARD", "UNDO", "RECORD", "ENDRECORD"
        };

        internal readonly string Task;
        internal readonly string Name;
        internal readonly string[] Lines;
        internal readonly List<string> Flags = new List<string>();
        internal readonly List<RapidRoutine> Routines = new List<RapidRoutine>();
        internal readonly List<RapidSymbol> Data = new List<RapidSymbol>();
        internal readonly List<RapidInstruction> Instructions = new List<RapidInstruction>();
        internal readonly List<Token> Tokens = new List<Token>();

        internal RapidModule(string task, string text)
        {
            Task = task;
            Lines = text.Replace("\r", "").Split('\n');
            RapidRoutine routine = null;
            for (int row = 1; row <= Lines.Length; row++)
            {
                List<Token> line = Tokenize(Lines[row - 1], row);
                Tokens.AddRange(line);
                if (line.Count == 0)
                {
                    continue;
                }
                string first = line[0].Text.ToUpperInvariant();
                string second = line.Count > 1 ? line[1].Text.ToUpperInvariant() : "";
                if (first == "MODULE")
                {
                    Name = line[1].Text;
                    Flags.AddRange(line.Skip(2).Where(t => t.Kind == TokenKind.Ident).Select(t => t.Text.ToUpperInvariant()));
                }
                else if (first == "PROC" || first == "FUNC" || first == "TRAP" || (first == "LOCAL" && (second == "PROC" || second == "FUNC" || second == "TRAP")))
                {
                    int at = first == "LOCAL" ? 1 : 0;
                    string kind = line[at].Text.ToUpperInvariant();
                    routine = new RapidRoutine { Name = line[kind == "FUNC" ? at + 2 : at + 1].Text, StartRow = row };
                    Routines.Add(routine);
                }
                else if (routine != null && (first == "ENDPROC" || first == "ENDFUNC" || first == "ENDTRAP"))
                {
                    routine.EndRow = row;
                    routine.EndColumn = Lines[row - 1].Length;
                    routine = null;
                }
            }
            ParseStatements();
        }

        internal RapidRoutine RoutineAt(int row)
        {
            return Routines.FirstOrDefault(r => r.StartRow <= row && row <= r.EndRow);
        }

        internal string Url(string controller)
        {
            return "/" + controller + "/RAPID/" + Task + "/" + Name;
        }

        internal bool Has(string flag)
        {
            return Flags.Contains(flag);
        }

        private void ParseStatements()
        {
            var statement = new List<Token>();
            foreach (Token token in Tokens)
            {
                if (statement.Count > 0 && token.Row != statement[statement.Count - 1].Row && IsHeader(statement))
                {
                    statement.Clear();
                }
                if (token.Text == ";")
                {
                    if (!IsHeader(statement) || statement[0].Row != token.Row)
                    {
                        AddStatement(statement, token);
                    }
                    statement = new List<Token>();
                }
                else
                {
                    statement.Add(token);
                }
            }
        }

        private static bool IsHeader(List<Token> statement)
        {
            string first = statement.Count > 0 ? statement[0].Text.ToUpperInvariant() : "";
            string second = statement.Count > 1 ? statement[1].Text.ToUpperInvariant() : "";
            return HeaderWords.Contains(first) || (first == "LOCAL" && HeaderWords.Contains(second));
        }

        /// <summary>
        /// Only declarations and procedure calls are kept. Assignments, statements whose second
        /// token is "(", header statements and calls outside a routine are dropped, and nothing
        /// here runs or checks RAPID code the way a controller does.
        /// </summary>
        private void AddStatement(List<Token> tokens, Token end)
        {
            if (tokens.Count == 0 || tokens[0].Kind != TokenKind.Ident)
            {
                return;
            }
            int at = 0;
            bool local = false;
            // TASK is skipped like LOCAL but leaves the symbol task-visible. Each task reads its
            // own files into separate symbols, so a PERS declared in two tasks holds two
            // independent values here. On a controller, a PERS without TASK is one value shared by
            // every task that declares it.
            if (VirtualController.Same(tokens[0].Text, "LOCAL") || VirtualController.Same(tokens[0].Text, "TASK"))
            {
                local = VirtualController.Same(tokens[0].Text, "LOCAL");
                at = 1;
            }
            RapidRoutine routine = RoutineAt(tokens[0].Row);
            string word = tokens.Count > at ? tokens[at].Text.ToUpperInvariant() : "";
            if (word == "CONST" || word == "PERS" || word == "VAR")
            {
                if (tokens.Count < at + 3)
                {
                    return;
                }
                int assign = tokens.FindIndex(t => t.Text == ":=");
                // A declaration without ":=" gets an empty value here. A controller gives such
                // data the default of its type, for example 0 for num or FALSE for bool.
                Data.Add(new RapidSymbol
                {
                    Task = Task,
                    Module = Name,
                    Routine = routine == null ? null : routine.Name,
                    Name = tokens[at + 2].Text,
                    Type = tokens[at + 1].Text,
                    Local = local,
                    Value = assign < 0 ? "" : Compact(TextBetween(tokens[assign], end))
                });
            }
            else if (routine != null && at == 0 && (tokens.Count == 1 || (tokens[1].Text != ":=" && tokens[1].Text != "(")))
            {
                var instruction = new RapidInstruction { Routine = routine.Name, First = tokens[0], Last = tokens[tokens.Count - 1] };
                RapidArgument argument = null;
                int depth = 0;
                for (int i = 1; i < tokens.Count; i++)
                {
                    Token t = tokens[i];
                    if (depth == 0 && (t.Text == "," || t.Text == "\\" || argument == null))
                    {
                        argument = new RapidArgument();
                        instruction.Arguments.Add(argument);
                        if (t.Text == ",")
                        {
                            continue;
                        }
                    }
                    if (t.Text == "(" || t.Text == "[" || t.Text == "{")
                    {
                        depth++;
                    }
                    else if (t.Text == ")" || t.Text == "]" || t.Text == "}")
                    {
                        depth--;
                    }
                    if (depth == 0 && t.Text == ":=" && argument.Value.Count == 2 && argument.Value[0].Text == "\\")
                    {
                        argument.Value.Clear();
                        continue;
                    }
                    argument.Value.Add(t);
                }
                foreach (RapidArgument a in instruction.Arguments)
                {
                    if (a.Value.Count == 2 && a.Value[0].Text == "\\")
                    {
                        a.Value.RemoveAt(0);
                    }
                }
                Instructions.Add(instruction);
            }
        }

        /// <summary>The source text after one token and before another, rows joined by newlines.</summary>
        private string TextBetween(Token after, Token before)
        {
            var text = new StringBuilder();
            for (int row = after.Row; row <= before.Row; row++)
            {
                string line = Lines[row - 1];
                int start = row == after.Row ? after.EndColumn : 0;
                int end = row == before.Row ? before.Column : line.Length;
                text.Append(line, start, end - start).Append('\n');
            }
            return text.ToString();
        }

        /// <summary>Removes white space and comments outside strings.</summary>
        internal static string Compact(string value)
        {
            var text = new StringBuilder();
            bool inString = false;
            bool inComment = false;
            foreach (char c in value)
            {
                if (inComment)
                {
                    inComment = c != '\n';
                    continue;
                }
                if (c == '"')
                {
                    inString = !inString;
                }
                else if (!inString && c == '!')
                {
                    inComment = true;
                    continue;
                }
                if (inString || !char.IsWhiteSpace(c))
                {
                    text.Append(c);
                }
            }
            return text.ToString();
        }

        private static List<Token> Tokenize(string line, int row)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                int start = i;
                TokenKind kind = TokenKind.Punct;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '!')
                {
                    break;
                }
                if (c == '"')
                {
                    kind = TokenKind.String;
                    i++;
                    while (i < line.Length && !(line[i] == '"' && (i + 1 >= line.Length || line[i + 1] != '"')))
                    {
                        i += line[i] == '"' ? 2 : 1;
                    }
                    i++;
                }
                else if (char.IsLetter(c))
                {
                    kind = TokenKind.Ident;
                    while (i < line.Length && (char.IsLetterOrDigit(line[i]) || line[i] == '_'))
                    {
                        i++;
                    }
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < line.Length && char.IsDigit(line[i + 1])))
                {
                    kind = TokenKind.Number;
                    while (i < line.Length && (char.IsDigit(line[i]) || line[i] == '.' || line[i] == 'E' || line[i] == 'e'
                        || ((line[i] == '+' || line[i] == '-') && (line[i - 1] == 'E' || line[i - 1] == 'e'))))
                    {
                        i++;
                    }
                }
                else if (i + 1 < line.Length && (line.Substring(i, 2) == ":=" || line.Substring(i, 2) == "<>" || line.Substring(i, 2) == "<=" || line.Substring(i, 2) == ">="))
                {
                    i += 2;
                }
                else
                {
                    i++;
                }
                i = Math.Min(i, line.Length);
                tokens.Add(new Token { Kind = kind, Text = line.Substring(start, i - start), Row = row, Column = start, EndColumn = i });
            }
            return tokens;
        }
    }

    /// <summary>RAPID value text, as the controller reads and writes it.</summary>
    internal static class RapidText
    {
        internal static string Format(double value)
        {
            if (Math.Abs(value) >= 1E9)
            {
                return value.ToString("0E+00", CultureInfo.InvariantCulture);
            }
            return Math.Round(value, 6).ToString("0.######", CultureInfo.InvariantCulture);
        }

        /// <summary>A float as the number it was written as (100.1, not 100.099998).</summary>
        internal static string Format(float value)
        {
            return Math.Abs(value) >= 1E9 ? Format((double)value) : Format((double)(decimal)value);
        }

        internal static double Parse(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>The top-level parts of an aggregate value "[a,[b,c],"d"]"; a plain value is its own only part.</summary>
        internal static List<string> Parts(string value)
        {
            value = value.Trim();
            var parts = new List<string>();
            if (!value.StartsWith("[") || !value.EndsWith("]"))
            {
                parts.Add(value);
                return parts;
            }
            int depth = 0;
            bool inString = false;
            int start = 1;
            for (int i = 1; i < value.Length - 1; i++)
            {
                char c = value[i];
                if (c == '"')
                {
                    inString = !inString;
                }
                else if (!inString && (c == '[' || c == '('))
                {
                    depth++;
                }
                else if (!inString && (c == ']' || c == ')'))
                {
                    depth--;
                }
                else if (!inString && depth == 0 && c == ',')
                {
                    parts.Add(value.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (value.Length > 2)
            {
                parts.Add(value.Substring(start, value.Length - 1 - start).Trim());
            }
            return parts;
        }
    }
}
