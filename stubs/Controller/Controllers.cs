// Stand-in for the robot controller's PC interface (controller object, mastership, file system, RAPID data),
// run by the virtual controller in VirtualController.cs. Written from the callers in src/.
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Data;
using RapidData = DRAVEVIO.Robotics.Dcl.Rapid.RapidData;
using RapidDataInfo = DRAVEVIO.Robotics.Dcl.Rapid.RapidDataInfo;

namespace DRAVEVIO.Robotics.Controllers.Discovery
{
    /// <summary>Finds the folder of the controller: HOTEDIT_CONTROLLER_DIR, else controller/ beside the program.</summary>
    public static class ControllerFolder
    {
        public static string Path
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("HOTEDIT_CONTROLLER_DIR");
                return string.IsNullOrEmpty(folder) ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller") : folder;
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers
{
    public enum MastershipResource
    {
        Motion
    }

    public enum MastershipStatus
    {
        None,
        Master
    }

    public class MasterShip
    {
        internal MasterShip(MastershipStatus status)
        {
            Status = status;
        }

        public MastershipStatus Status { get; private set; }
    }

    public class MastershipChangedEventArgs : EventArgs
    {
        public MastershipChangedEventArgs(MastershipResource resource, MastershipStatus status)
        {
            Resource = resource;
            Status = status;
        }

        public MastershipResource Resource { get; private set; }

        public MastershipStatus Status { get; private set; }
    }

    /// <summary>The controller object that the host program creates and hands to HotEdit.</summary>
    public class Controller
    {
        private readonly VirtualController _vc = VirtualController.Current;

        public string Name
        {
            get { return _vc.SystemName; }
        }

        public FileSystem FileSystem
        {
            get { return new FileSystem(_vc); }
        }

        public Rapid Rapid
        {
            get { return new Rapid(_vc); }
        }

        public event EventHandler<MastershipChangedEventArgs> MastershipChanged
        {
            add { _vc.MastershipChanged += value; }
            remove { _vc.MastershipChanged -= value; }
        }

        public MasterShip GetCurrentMaster(MastershipResource resource)
        {
            return new MasterShip(_vc.MotionMaster);
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public class Rapid
    {
        private readonly VirtualController _vc;

        internal Rapid(VirtualController vc)
        {
            _vc = vc;
        }

        /// <summary>RAPID data by name, module/name, task/module/name or task/module/routine/name (one string or several).</summary>
        public RapidData GetRapidData(params string[] path)
        {
            string[] parts = string.Join("/", path).Split('/');
            string[] tasks = parts.Length >= 3 ? new[] { parts[0] } : Directory.GetDirectories(System.IO.Path.Combine(_vc.Folder, "RAPID")).Select(System.IO.Path.GetFileName).ToArray();
            foreach (string task in tasks)
            {
                RapidSymbol symbol = _vc.Find(parts.Length <= 2 ? new[] { task, parts.Length == 1 ? "#SYS" : parts[0], parts[parts.Length - 1] } : parts);
                if (symbol != null)
                {
                    return new RapidData(RapidDataInfo.CreateFromUrl(symbol.Url));
                }
            }
            throw VirtualController.Error(ReturnCodeRobAPI.SymbolNotFound, "No RAPID data '" + string.Join("/", path) + "'");
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    public class ControllerFileSystemInfo
    {
        internal ControllerFileSystemInfo(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; private set; }

        public string FullName { get; private set; }
    }

    /// <summary>The controller's file system: controller paths (either slash, any case) map into the controller folder.</summary>
    public class FileSystem
    {
        private readonly VirtualController _vc;

        internal FileSystem(VirtualController vc)
        {
            _vc = vc;
            RemoteDirectory = vc.SystemPath;
        }

        public string LocalDirectory
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "hotedit_local");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public string RemoteDirectory { get; set; }

        /// <summary>Local paths are the pendant's, where \ and / are the same separator.</summary>
        public void PutFile(string localFile, string remoteFile)
        {
            File.Copy(File.Exists(localFile) ? localFile : localFile.Replace('\\', '/'), Map(remoteFile), true);
        }

        public void GetFile(string remoteFile, string localFile)
        {
            string file = Map(remoteFile);
            if (!File.Exists(file))
            {
                throw VirtualController.Error(ReturnCodeRobAPI.FileNotFound, "No file '" + remoteFile + "'");
            }
            File.Copy(file, localFile.Replace('\\', '/'), true);
        }

        public ControllerFileSystemInfo[] GetFilesAndDirectories(string searchPattern)
        {
            return Directory.GetFileSystemEntries(Map(RemoteDirectory), searchPattern)
                .Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .Select(n => new ControllerFileSystemInfo(n, RemoteDirectory + "/" + n))
                .ToArray();
        }

        private string Map(string remotePath)
        {
            string path = remotePath.Replace('\\', '/');
            if (path.StartsWith(_vc.SystemPath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(_vc.SystemPath.Length);
            }
            string local = _vc.Folder;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string match = Directory.Exists(local)
                    ? Directory.GetFileSystemEntries(local).FirstOrDefault(e => VirtualController.Same(Path.GetFileName(e), part))
                    : null;
                local = match ?? Path.Combine(local, part);
            }
            return local;
        }
    }
}
