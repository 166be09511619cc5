// Stand-in for the pendant's RAPID layer (tasks, modules, routines, targets, hot edit of robtargets, RAPID data),
// run by the virtual controller in VirtualController.cs: every answer comes from the module text and the
// values it keeps. Written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Data;

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    public enum ModuleType
    {
        Program,
        System
    }

    public enum RobJointState
    {
        None,
        Linear,
        Rotating
    }

    public enum SymbolSearchMethod
    {
        All
    }

    public class TaskInfo
    {
        public TaskInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string ControllerID
        {
            get { return VirtualController.Current.SystemName; }
        }
    }

    public class Task : IDisposable
    {
        private readonly TaskInfo _info;

        public Task(TaskInfo info)
        {
            _info = info;
        }

        public ModuleInfo[] Modules
        {
            get { return VirtualController.Current.Modules(_info.Name).Select(m => new ModuleInfo(m.Name, _info)).ToArray(); }
        }

        public void RestoreRobTargetsToOriginal()
        {
            foreach (RapidSymbol target in RobTargets())
            {
                TargetData.Restore(target);
            }
        }

        public void CommitRobTargetsToCurrent()
        {
            foreach (RapidSymbol target in RobTargets())
            {
                TargetData.Commit(target);
            }
        }

        /// <summary>Fills in the joint state (Linear/Rotating) of external axes 1 to count.</summary>
        public void GetExternalAxisJointState(int count, RobJointState[] states)
        {
            for (int i = 0; i < count && i < states.Length; i++)
            {
                string joint = VirtualController.Current.AxisJoint(i + 1);
                states[i] = joint == null ? RobJointState.None : (RobJointState)Enum.Parse(typeof(RobJointState), joint, true);
            }
        }

        public void Dispose()
        {
        }

        private IEnumerable<RapidSymbol> RobTargets()
        {
            return VirtualController.Current.Symbols(_info.Name).Where(d => VirtualController.Same(d.Type, "robtarget"));
        }
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, TaskInfo taskInfo)
        {
            Name = name;
            TaskInfo = taskInfo;
        }

        public string Name { get; private set; }

        public TaskInfo TaskInfo { get; private set; }

        public ModuleType Type
        {
            get { return Module.Has("SYSMODULE") ? ModuleType.System : ModuleType.Program; }
        }

        public bool IsEncoded
        {
            get { return Module.Has("ENCODED"); }
        }

        public bool IsNoStepIn
        {
            get { return Module.Has("NOSTEPIN"); }
        }

        public bool IsNoView
        {
            get { return Module.Has("NOVIEW"); }
        }

        public bool IsReadOnly
        {
            get { return Module.Has("READONLY"); }
        }

        public bool IsViewOnly
        {
            get { return Module.Has("VIEWONLY"); }
        }

        internal RapidModule Module
        {
            get { return VirtualController.Current.Module(TaskInfo.Name, Name); }
        }
    }

    public class TextPos
    {
        public TextPos()
        {
        }

        public TextPos(ModuleInfo moduleInfo, int startRow, int startColumn, int endRow, int endColumn)
        {
            ModuleInfo = moduleInfo;
            StartRow = startRow;
            StartColumn = startColumn;
            EndRow = endRow;
            EndColumn = endColumn;
        }

        public ModuleInfo ModuleInfo { get; private set; }

        public int StartRow { get; set; }

        public int StartColumn { get; set; }

        public int EndRow { get; set; }

        /// <summary>The column after the last character; -1 for the end of the row.</summary>
        public int EndColumn { get; set; }

        internal bool Contains(Token token)
        {
            bool afterStart = token.Row > StartRow || (token.Row == StartRow && token.Column >= StartColumn);
            bool beforeEnd = token.Row < EndRow || (token.Row == EndRow && (EndColumn < 0 || token.EndColumn <= EndColumn));
            return afterStart && beforeEnd;
        }
    }

    public class RoutineInfo
    {
        public RoutineInfo(string name, ModuleInfo moduleInfo)
        {
            Name = name;
            ModuleInfo = moduleInfo;
        }

        public string Name { get; private set; }

        public ModuleInfo ModuleInfo { get; private set; }
    }

    public class Routine : IDisposable
    {
        public Routine(RoutineInfo info, Module module)
        {
            RapidRoutine routine = module.Info.Module.Routines.FirstOrDefault(r => VirtualController.Same(r.Name, info.Name));
            if (routine == null)
            {
                throw VirtualController.Error(ReturnCodeRobAPI.SymbolNotFound, "No routine '" + info.Name + "' in module '" + module.Name + "'");
            }
            Name = routine.Name;
            ModuleInfo = module.Info;
            TextPos = new TextPos(module.Info, routine.StartRow, 0, routine.EndRow, routine.EndColumn);
        }

        public string Name { get; private set; }

        public ModuleInfo ModuleInfo { get; private set; }

        /// <summary>From the routine's first row to its last; the same object each time.</summary>
        public TextPos TextPos { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SymbolInfo
    {
        public SymbolInfo(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; private set; }

        public string Url { get; private set; }
    }

    public class ObjectInfo
    {
        internal ObjectInfo(string dataType)
        {
            DataType = dataType;
        }

        public string DataType { get; private set; }
    }

    public class ArgumentInfo
    {
        internal ArgumentInfo(TextPos position)
        {
            Position = position;
        }

        public TextPos Position { get; private set; }
    }

    public class Module : IDisposable
    {
        private readonly RapidModule _module;

        public Module(ModuleInfo info)
        {
            Info = info;
            _module = info.Module;
        }

        public ModuleInfo Info { get; private set; }

        public string Name
        {
            get { return Info.Name; }
        }

        public RoutineInfo[] Routines
        {
            get { return _module.Routines.Select(r => new RoutineInfo(r.Name, Info)).ToArray(); }
        }

        public bool ContainsModPosObjects(TextPos range)
        {
            return ModPossible(range).Count > 0;
        }

        /// <summary>The robtargets named as arguments of the instructions in the range, in program order; inline ones named *.</summary>
        public TargetCollection ModPossible(TextPos range)
        {
            var targets = new TargetCollection();
            string url = _module.Url(VirtualController.Current.SystemName);
            foreach (RapidInstruction instruction in _module.Instructions)
            {
                foreach (RapidArgument argument in instruction.Arguments.Where(a => a.Value.Count == 1 && range.Contains(a.Value[0])))
                {
                    Token token = argument.Value[0];
                    if (token.Text == "*")
                    {
                        targets.Add(new TargetInfo("*", url, Position(token, token), ""));
                    }
                    else if (token.Kind == TokenKind.Ident)
                    {
                        RapidSymbol symbol = VirtualController.Current.Resolve(_module, instruction.Routine, token.Text);
                        if (symbol != null && VirtualController.Same(symbol.Type, "robtarget"))
                        {
                            targets.Add(new TargetInfo(token.Text, url, Position(token, token), symbol.Url));
                        }
                    }
                }
            }
            return targets;
        }

        /// <summary>The arguments of the instruction at the start of the range; an optional one at its value.</summary>
        public ArgumentInfo[] GetRoutineArguments(TextPos range)
        {
            RapidInstruction instruction = _module.Instructions.FirstOrDefault(i =>
                new TextPos(Info, i.First.Row, i.First.Column, i.Last.Row, i.Last.EndColumn).Contains(new Token { Row = range.StartRow, Column = range.StartColumn, EndColumn = range.StartColumn }));
            if (instruction == null)
            {
                return new ArgumentInfo[0];
            }
            return instruction.Arguments.Where(a => a.Value.Count > 0)
                .Select(a => new ArgumentInfo(Position(a.Value[0], a.Value[a.Value.Count - 1]))).ToArray();
        }

        /// <summary>The symbol whose name ends at the start of the position.</summary>
        public SymbolInfo GetSymbol(TextPos position)
        {
            Token token = NameEndingAt(position);
            RapidSymbol symbol = Resolve(token);
            return new SymbolInfo(token == null ? "" : token.Text, symbol == null ? "" : symbol.Url);
        }

        /// <summary>The data object whose name ends at the start of the position, with its declared data type.</summary>
        public ObjectInfo GetObject(TextPos position)
        {
            RapidSymbol symbol = Resolve(NameEndingAt(position));
            return new ObjectInfo(symbol == null ? "" : symbol.Type);
        }

        /// <summary>The rows of the range, joined by newlines.</summary>
        public string GetText(TextPos range)
        {
            int first = Math.Max(range.StartRow, 1);
            int last = Math.Min(range.EndRow, _module.Lines.Length);
            return string.Join("\n", _module.Lines.Skip(first - 1).Take(Math.Max(0, last - first + 1)).ToArray());
        }

        public void Dispose()
        {
        }

        private Token NameEndingAt(TextPos position)
        {
            return _module.Tokens.FirstOrDefault(t => t.Kind == TokenKind.Ident && t.Row == position.StartRow && t.EndColumn == position.StartColumn);
        }

        private RapidSymbol Resolve(Token token)
        {
            if (token == null)
            {
                return null;
            }
            RapidRoutine routine = _module.RoutineAt(token.Row);
            return VirtualController.Current.Resolve(_module, routine == null ? null : routine.Name, token.Text);
        }

        private TextPos Position(Token first, Token last)
        {
            return new TextPos(Info, first.Row, first.Column, last.Row, last.EndColumn);
        }
    }

    public class TargetInfo
    {
        public TargetInfo(string name, string url, TextPos textRange)
            : this(name, url, textRange, FindSymbolUrl(name, textRange))
        {
        }

        public TargetInfo(string name, string url, TextPos textRange, string symbolUrl)
        {
            Name = name;
            Url = url;
            TextRange = textRange;
            SymbolUrl = symbolUrl;
        }

        public string Name { get; private set; }

        /// <summary>The URL of the module the target is named in: /controller/RAPID/task/module.</summary>
        public string Url { get; private set; }

        public TextPos TextRange { get; private set; }

        /// <summary>The URL of the robtarget's declaration: RAPID/task/module/[routine/]name.</summary>
        public string SymbolUrl { get; private set; }

        private static string FindSymbolUrl(string name, TextPos textRange)
        {
            RapidModule module = textRange.ModuleInfo.Module;
            RapidRoutine routine = module.RoutineAt(textRange.StartRow);
            RapidSymbol symbol = VirtualController.Current.Resolve(module, routine == null ? null : routine.Name, name);
            return symbol == null ? "" : symbol.Url;
        }
    }

    public class TargetCollection : IEnumerable<TargetInfo>
    {
        private readonly List<TargetInfo> _targets = new List<TargetInfo>();

        public int Count
        {
            get { return _targets.Count; }
        }

        public TargetInfo this[int index]
        {
            get { return _targets[index]; }
        }

        public void AddRange(TargetCollection targets)
        {
            _targets.AddRange(targets._targets);
        }

        public void Remove(TargetInfo target)
        {
            _targets.Remove(target);
        }

        public IEnumerator<TargetInfo> GetEnumerator()
        {
            return _targets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Add(TargetInfo target)
        {
            _targets.Add(target);
        }
    }

    /// <summary>Hot edit of every robtarget named inside the target's text range.</summary>
    public class TargetData : IDisposable
    {
        private const float NotActive = 9E+09f;

        public TargetData(TargetInfo targetInfo)
        {
            TargetInfo = targetInfo;
        }

        public TargetInfo TargetInfo { get; private set; }

        /// <summary>The value before the first hot edit; FileNotFound when the target was never hot edited.</summary>
        public void GetOriginalValue(ref string value)
        {
            RapidSymbol symbol = VirtualController.Current.FindUrl(TargetInfo.SymbolUrl);
            string original = symbol == null ? null : symbol.Original;
            if (original == null)
            {
                throw VirtualController.Error(ReturnCodeRobAPI.FileNotFound, "'" + TargetInfo.Name + "' has not been hot edited");
            }
            value = original;
        }

        /// <summary>Moves the targets: translation and rotation (Euler angles, degrees) about the work object's or the tool's axes, active external axes added.</summary>
        public void OffsetRobTarget(Pos trans, Pos rot, ExtJoint ext, CoordinateSystemType coordSys)
        {
            Orient delta = Orient.FromEulerAngles(rot.X, rot.Y, rot.Z);
            List<RapidSymbol> symbols = Targets();
            var targets = symbols.Select(Read).ToList();
            for (int t = 0; t < symbols.Count; t++)
            {
                RapidSymbol symbol = symbols[t];
                lock (symbol)
                {
                    RobTarget target = targets[t];
                    Pos move = coordSys == CoordinateSystemType.Tool ? target.Rot.Rotate(trans) : trans;
                    target.Trans = new Pos { X = target.Trans.X + move.X, Y = target.Trans.Y + move.Y, Z = target.Trans.Z + move.Z };
                    target.Rot = coordSys == CoordinateSystemType.Tool ? target.Rot.Multiply(delta) : delta.Multiply(target.Rot);
                    float[] axes = target.Extax.ToArray();
                    float[] deltas = ext.ToArray();
                    target.Extax = ExtJoint.FromArray(axes.Select((a, i) => a == NotActive ? a : a + deltas[i]).ToArray());
                    if (symbol.Original == null)
                    {
                        symbol.Original = symbol.Value;
                    }
                    symbol.Write(target.ToString());
                }
            }
        }

        public void RestoreToOriginal()
        {
            foreach (RapidSymbol symbol in Targets())
            {
                Restore(symbol);
            }
        }

        public void CommitToCurrent()
        {
            foreach (RapidSymbol symbol in Targets())
            {
                Commit(symbol);
            }
        }

        public void Dispose()
        {
        }

        internal static void Restore(RapidSymbol symbol)
        {
            lock (symbol)
            {
                if (symbol.Original != null)
                {
                    symbol.Write(symbol.Original);
                    symbol.Original = null;
                }
            }
        }

        internal static void Commit(RapidSymbol symbol)
        {
            lock (symbol)
            {
                symbol.Original = null;
            }
        }

        /// <summary>The robtarget value; RAPID_DATATYPE_MISMATCH when it is no robtarget.</summary>
        private static RobTarget Read(RapidSymbol symbol)
        {
            var target = new RobTarget();
            try
            {
                lock (symbol)
                {
                    target.FillFromString(symbol.Value);
                }
            }
            catch (Exception)
            {
                throw VirtualController.Error(ReturnCodeRobAPI.RAPID_DATATYPE_MISMATCH, "'" + symbol.Name + "' holds no robtarget");
            }
            return target;
        }

        private List<RapidSymbol> Targets()
        {
            var module = new Module(TargetInfo.TextRange.ModuleInfo);
            return module.ModPossible(TargetInfo.TextRange).Where(t => t.Name != "*")
                .Select(t => VirtualController.Current.FindUrl(t.SymbolUrl)).Distinct().ToList();
        }
    }

    public class RapidDataInfo
    {
        private RapidDataInfo(string url)
        {
            int at = url.IndexOf("RAPID/", StringComparison.OrdinalIgnoreCase);
            Url = at < 0 ? url : url.Substring(at);
        }

        public RapidDataInfo(SymbolInfo symbol)
            : this(symbol.Url)
        {
        }

        /// <summary>RAPID/task/module-or-#SYS/[routine/]name.</summary>
        public string Url { get; private set; }

        public string Name
        {
            get { return Url.Substring(Url.LastIndexOf('/') + 1); }
        }

        public string TaskName
        {
            get { return Url.Split('/')[1]; }
        }

        internal RapidSymbol Symbol
        {
            get
            {
                RapidSymbol symbol = VirtualController.Current.FindUrl(Url);
                if (symbol == null)
                {
                    throw VirtualController.Error(ReturnCodeRobAPI.SymbolNotFound, "No RAPID data '" + Url + "'");
                }
                return symbol;
            }
        }

        /// <summary>Takes [/controller/]RAPID/task/module/[routine/]name, with #SYS as the module for anywhere in the task.</summary>
        public static RapidDataInfo CreateFromUrl(string url)
        {
            return new RapidDataInfo(url);
        }
    }

    public class RapidDataInfoCollection
    {
        private readonly List<RapidDataInfo> _items = new List<RapidDataInfo>();

        public int Count
        {
            get { return _items.Count; }
        }

        public RapidDataInfo this[int index]
        {
            get { return _items[index]; }
        }

        internal void Add(RapidDataInfo info)
        {
            _items.Add(info);
        }
    }

    public class RapidDataBrowser : IDisposable
    {
        /// <summary>The current value, in RAPID syntax.</summary>
        public string ReadCurrentValue(string url)
        {
            return ReadCurrentValue(RapidDataInfo.CreateFromUrl(url));
        }

        public string ReadCurrentValue(RapidDataInfo info)
        {
            RapidSymbol symbol = info.Symbol;
            lock (symbol)
            {
                return symbol.Value;
            }
        }

        /// <summary>The data of a data type in the task that the scope URL names (.../RAPID/task).</summary>
        public RapidDataInfoCollection GetRapidData(string scopeUrl, string dataType, bool includeModules, bool includeRoutines, SymbolSearchMethod method)
        {
            string task = RapidDataInfo.CreateFromUrl(scopeUrl).TaskName;
            var found = new RapidDataInfoCollection();
            foreach (RapidSymbol symbol in VirtualController.Current.Symbols(task).Where(d => VirtualController.Same(d.Type, dataType)))
            {
                found.Add(RapidDataInfo.CreateFromUrl(symbol.Url));
            }
            return found;
        }

        public void Dispose()
        {
        }
    }

    public static class RapidDataConverter
    {
        /// <summary>The top-level parts of an aggregate value.</summary>
        public static ArrayList GetSubValues2(string value, bool keepQuotes)
        {
            return new ArrayList(RapidText.Parts(value));
        }
    }

    public class RapidData : IDisposable
    {
        private readonly RapidSymbol _symbol;
        private DataValueChangedEventHandler _valueChanged;

        public RapidData(RapidDataInfo info)
        {
            RapidDataInfo = info;
            _symbol = info.Symbol;
        }

        public enum ValueType
        {
            Persistent
        }

        public RapidDataInfo RapidDataInfo { get; private set; }

        /// <summary>RobTarget, Bool, or a UserDefined record; writing it raises ValueChanged.</summary>
        public object Value
        {
            get
            {
                string text = (string)Read(ValueType.Persistent);
                if (VirtualController.Same(_symbol.Type, "robtarget"))
                {
                    var target = new RobTarget();
                    target.FillFromString(text);
                    return target;
                }
                if (VirtualController.Same(_symbol.Type, "bool"))
                {
                    return new Bool(VirtualController.Same(text, "TRUE"));
                }
                return new UserDefined(text);
            }
            set
            {
                _symbol.Write(value.ToString());
            }
        }

        public event DataValueChangedEventHandler ValueChanged
        {
            add
            {
                if (_valueChanged == null)
                {
                    _symbol.Changed += Symbol_Changed;
                }
                _valueChanged += value;
            }
            remove
            {
                _valueChanged -= value;
                if (_valueChanged == null)
                {
                    _symbol.Changed -= Symbol_Changed;
                }
            }
        }

        public object Read(ValueType type)
        {
            lock (_symbol)
            {
                return _symbol.Value;
            }
        }

        public void Dispose()
        {
            _valueChanged = null;
            _symbol.Changed -= Symbol_Changed;
        }

        private void Symbol_Changed(object sender, EventArgs e)
        {
            DataValueChangedEventHandler handler = _valueChanged;
            if (handler != null)
            {
                handler(this, new DataValueChangedEventArgs());
            }
        }
    }
}
