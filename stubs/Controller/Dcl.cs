// Stand-in for the pendant's controller layer (DCL), its errors and exception helpers, the pendant's system
// settings and its message reflector, run by the virtual controller in VirtualController.cs.
// Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using Taf.Reflector;

namespace DRAVEVIO.Robotics
{
    /// <summary>An error of the controller; HResult carries its ReturnCodeRobAPI code.</summary>
    public class GeneralException : Exception
    {
        public GeneralException(string message, string method, string className, Exception innerException)
            : base(message, innerException)
        {
            if (innerException != null)
            {
                HResult = innerException.HResult;
            }
        }

        internal GeneralException(string message, int hResult)
            : base(message)
        {
            HResult = hResult;
        }
    }

    public static class ExceptionHandler
    {
        public static void HandleException(object sender, string method, Exception ex)
        {
            Console.Error.WriteLine("{0}.{1}: {2}", sender == null ? "" : sender.GetType().Name, method, ex);
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.Data
{
    public enum ReturnCodeRobAPI
    {
        FileNotFound = unchecked((int)0xC0040401),
        FileReadOnly = unchecked((int)0xC0040402),
        GENAPI_BAD_FILENAME = unchecked((int)0xC0040403),
        RAPID_SYNTAX_ERROR = unchecked((int)0xC0040404),
        RAPID_DATATYPE_MISMATCH = unchecked((int)0xC0040405),
        BadMove = unchecked((int)0xC0040406),
        AxesNotExtended = unchecked((int)0xC0040407),
        MotionPointerNotActive = unchecked((int)0xC0040408),
        SymbolNotFound = unchecked((int)0xC0049000)
    }
}

namespace DRAVEVIO.Robotics.Dcl
{
    public enum MastershipResource
    {
        Motion
    }

    public static class ExceptionHelp
    {
        /// <summary>Wraps an exception into a GeneralException (keeping its HResult) and throws it.</summary>
        public static void GenerateException(object sender, string method, Exception ex, params object[] args)
        {
            throw new GeneralException(ex.Message, method, sender == null ? "" : sender.GetType().FullName, ex);
        }

        public static void ReThrowException(object sender, string method, GeneralException ex)
        {
            throw ex;
        }

        public static void ReThrowException(object sender, string method, GeneralException ex, string message)
        {
            throw new GeneralException(message, method, sender == null ? "" : sender.GetType().FullName, ex);
        }

        /// <summary>Reports the error on standard error and goes on.</summary>
        public static void HandleException(object sender, string method, Exception ex)
        {
            ExceptionHandler.HandleException(sender, method, ex);
        }
    }

    /// <summary>The pendant's view of the controller: user rights, operating mode, options, mastership.</summary>
    public class Controller : IDisposable
    {
        private readonly VirtualController _vc = VirtualController.Current;

        public enum OperatingModeType
        {
            Auto,
            ManualReducedSpeed,
            ManualFullSpeed
        }

        public class Grant
        {
            internal Grant()
            {
            }
        }

        public OperatingModeType OperatingMode
        {
            get { return (OperatingModeType)Enum.Parse(typeof(OperatingModeType), _vc.OperatingMode, true); }
        }

        public DateTime Time
        {
            get { return DateTime.Now; }
        }

        /// <summary>The grant when the user has the UAS right, else null.</summary>
        public Grant CheckUASRights(string right)
        {
            return _vc.HasEntry("grant", right) ? new Grant() : null;
        }

        public bool IsOptionPresent(string option)
        {
            return _vc.HasEntry("option", option);
        }

        public void RequestMaster(MastershipResource resource)
        {
            _vc.SetMotionMaster(MastershipStatus.Master);
        }

        public void ReleaseMaster(MastershipResource resource)
        {
            _vc.SetMotionMaster(MastershipStatus.None);
        }

        public void GetSystemPath(ref string systemPath, ref string dsqcPath)
        {
            systemPath = _vc.SystemPath;
            dsqcPath = _vc.SystemPath;
        }

        public void Dispose()
        {
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.Motion
{
    public class Motion : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Tps.SystemSettings
{
    /// <summary>Reads the pendant's system settings file (fpsettings.xml in the controller folder).</summary>
    public static class FPSettingsFile
    {
        public static string FileName
        {
            get { return Path.Combine(DRAVEVIO.Robotics.VirtualController.Current.Folder, "fpsettings.xml"); }
        }

        /// <summary>The attribute of the first element of that name, or "" when there is none.</summary>
        public static string Read(string file, string element, string attribute)
        {
            XElement found = XDocument.Load(file).Descendants(element).FirstOrDefault();
            return found == null ? "" : ((string)found.Attribute(attribute) ?? "");
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Settings
{
    /// <summary>The UAS view level that shows every menu; any other level hides what the user may not use.</summary>
    public enum UASViewLevelTypes
    {
        allmenus
    }

    public class TpsFPSystemSettings
    {
        private readonly string _file;

        public TpsFPSystemSettings(string file)
        {
            _file = string.IsNullOrEmpty(file) ? global::Tps.SystemSettings.FPSettingsFile.FileName : file;
        }

        public string GetProperty(string element, string attribute)
        {
            return global::Tps.SystemSettings.FPSettingsFile.Read(_file, element, attribute);
        }
    }
}

namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
    public class TafReflectionMessage
    {
        internal TafReflectionMessage()
        {
        }
    }

    /// <summary>Sends XML_FILE_CHANGED to its subscribers, on their UI thread, when fpsettings.xml changes.</summary>
    public static class TafReflector
    {
        private const string XmlFileChanged = "XML_FILE_CHANGED";
        private static readonly List<Subscription> _subscriptions = new List<Subscription>();
        private static System.Threading.Timer _timer;

        public static void SubscribeCategory(object subscriber, TafReflectionHandler handler, string[] categories)
        {
            if (!categories.Contains(XmlFileChanged))
            {
                return;
            }
            lock (_subscriptions)
            {
                string file = global::Tps.SystemSettings.FPSettingsFile.FileName;
                _subscriptions.Add(new Subscription { Subscriber = subscriber, Handler = handler, File = file, Stamp = File.GetLastWriteTimeUtc(file) });
                if (_timer == null)
                {
                    _timer = new System.Threading.Timer(Poll, null, 250, 250);
                }
            }
        }

        public static void UnsubscribeCategory(object subscriber, TafReflectionHandler handler, string[] categories)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Handler == handler);
            }
        }

        private static void Poll(object state)
        {
            List<Subscription> changed;
            lock (_subscriptions)
            {
                changed = _subscriptions.Where(s => File.GetLastWriteTimeUtc(s.File) != s.Stamp).ToList();
                changed.ForEach(s => s.Stamp = File.GetLastWriteTimeUtc(s.File));
            }
            foreach (Subscription s in changed)
            {
                var message = new TafReflectionMessage();
                var control = s.Subscriber as Control;
                if (control != null && control.IsHandleCreated)
                {
                    control.BeginInvoke(s.Handler, s.Subscriber, message);
                }
                else if (control == null || !control.IsDisposed)
                {
                    s.Handler(s.Subscriber, message);
                }
            }
        }

        private class Subscription
        {
            internal object Subscriber;
            internal TafReflectionHandler Handler;
            internal string File;
            internal DateTime Stamp;
        }
    }
}

namespace Taf.Reflector
{
    public delegate void TafReflectionHandler(object sender, TafReflectionMessage message);
}
