/*
 * Holds a tuning session, which is a translation, rotation and external-axis offset plus a list of
 * robot targets, and applies the offset to every target in one controller task. It can also
 * restore or commit those targets, or every target in the task. A small state machine decides when
 * offsetting may run, and sessions that are skipped wait in a pending queue. When the monitoring
 * option is present, each operation builds an array of records. A thread-pool worker writes the
 * records one at a time to controller data and paces itself on a change flag whose events arrive
 * through rdSeamDispChange_ValueChanged.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;

using Controller = DRAVEVIO.Robotics.Controllers.Controller;
using Task = DRAVEVIO.Robotics.Dcl.Rapid.Task;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Enables Hot Edit functionality.
  /// </summary>
  public class TpsCtrlHotEditOffsetExecute : IDisposable
  {
      #region Private Enums.
      /// <summary>
      /// Tracks which inputs of the current session have arrived. Empty means none have.
      /// OffsetLoaded means SetOffsetPose ran. TargetsLoaded means TargetInfoList was read while
      /// empty. Ready means both happened, and it is the only state in which ProcessOffsetTargets
      /// does any work. RestoreToOrignal and CommitToCurrent accept TargetsLoaded or Ready, and
      /// both return the state to Empty.
      /// </summary>
      private enum State
      {
          Empty = 0,
          OffsetLoaded = 1,
          TargetsLoaded = 2,
          Ready = 3
      }
      #endregion

      #region Properties

    /// <summary>
    /// Gets the name of the part in tuning session
    /// </summary>
    public string PartName
    {
      get
      {
        // Reads and writes go to whichever session is current. A name set before OffsetTargets
        // travels with the queued session, and the session that replaces it starts with an empty
        // name.
        return _currentSession.PartName;
      }
      set
      {
        _currentSession.PartName = value;
      }
    }

    /// <summary>
    /// Sets the name of the seam in tuning session
    /// </summary>
    public string SeamName
    {
      set
      {
        // Kept for the whole object rather than per session, so it is trimmed and copied into
        // every log record built after it is set.
        _seamName = value;
      }
    }

    /// <summary>
    /// Sets the name of the procedure in tuning session
    /// </summary>
    public string ProcName
    {
      set
      {
        // Kept per object like the seam name, and copied into the ProcName field of every log
        // record built after it is set.
        _procName = value;
      }
    }

    /// <summary>
    /// Returns true if any tuning session is pending.
    /// </summary>
    public bool PendingSessions
    {
      get
      {
        // Stays true while ProcessOffsetTargets has left sessions queued because their part was
        // executing. Processed sessions are removed at the end of each run.
        if (_pendingSessionsCol.Count > 0)
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// Gets the list of targets in session
    /// </summary>
    public ArrayList TargetInfoList
    {
      get
      {
        // Reading the list while it is empty counts as loading targets, so Empty becomes
        // TargetsLoaded and OffsetLoaded becomes Ready. A non-empty list, or any other state,
        // leaves the state unchanged.
        if (_currentSession.TargetInfoCol.Count <= 0)
        {
          switch (_state)
          {
            case State.Empty:
              _state = State.TargetsLoaded;
              break;
            case State.OffsetLoaded:
              _state = State.Ready;
              break;
          }
        }
        // Returns the session's own ArrayList, not a copy, so items added through it become the
        // targets of the current session.
        return _currentSession.TargetInfoCol;
      }
    }
    #endregion
      #region Constructor 
      /// <summary>
      /// Initializes a new instance of the <see cref="TpsCtrlHotEditOffsetExecute" /> class.
      /// </summary>
      /// <param name="HotEditController"></param>
      /// <param name="TaskName"></param>
      public TpsCtrlHotEditOffsetExecute(Controller HotEditController, string TaskName)
      {
          try
          {
              _tpsRM = new TpsResourceManager();
              _state = State.Empty;
              _currentSession = new TuneSession();
              _pendingSessionsCol = new ArrayList();
              _taskName = TaskName;
              _controller = HotEditController;

              // This separate controller object is used only to test for the monitoring option and
              // is disposed at once. All other work uses the controller passed in.
              using (DRAVEVIO.Robotics.Dcl.Controller dclController = new DRAVEVIO.Robotics.Dcl.Controller())
              {
                  _logToProdMonitoring = dclController.IsOptionPresent("PRMO");
                  if (_logToProdMonitoring)
                  {
                      string tAwSysVar = string.Empty;
                      // Only the four listed task names give a task for the change flag. Any other
                      // task name leaves tAwSysVar as an empty string.
                      switch (_taskName)
                      {
                          case "T_ROB1":
                              tAwSysVar = "tAwSys_1";
                              break;
                          case "T_ROB2":
                              tAwSysVar = "tAwSys_2";
                              break;
                          case "T_ROB3":
                              tAwSysVar = "tAwSys_3";
                              break;
                          case "T_ROB4":
                              tAwSysVar = "tAwSys_4";
                              break;
                      }
                      // The flag fetched here is kept for the object's lifetime. Its ValueChanged
                      // event releases the logging worker between records, and Dispose detaches
                      // it.
                      _rdSeamDispChange = _controller.Rapid.GetRapidData(tAwSysVar, "PM_SeamDispChang");
                      _rdSeamDispChange.ValueChanged += new DataValueChangedEventHandler(this.rdSeamDispChange_ValueChanged);
                  }
              }
          }
          catch (Exception ex)
          {
              // Any failure during setup, including in the monitoring lookup, goes to
              // GenerateException, and fields assigned before the failure keep their values.
              ExceptionHelp.GenerateException(this, "TpsCtrlHotEditOffsetExecute", ex);
          }
      }
      #endregion

      #region Public Methods like OffsetTargets and RestoreToOrignal
    /// <summary>
    /// Performs the tuning in a task
    /// </summary>
    public void OffsetTargets()
    {
      try
      {
        // Without the part check, every pending session is offset, including sessions an earlier
        // internal call left queued.
        ProcessOffsetTargets(false);
      }
      catch (GeneralException ex)
      {
          // GeneralException is passed on through ReThrowException and any other exception goes
          // through GenerateException. The other public operations use the same split.
          ExceptionHelp.ReThrowException(this, "OffsetTargets", ex);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "OffsetTargets", ex);
      }
    }

    /// <summary>
    /// Performs the Tuning of given session in a task
    /// </summary>
    internal void OffsetTargets(bool SuspendUntilPartNotExecuting)
    {
      try
      {
        // With SuspendUntilPartNotExecuting true, a session whose part is the one the task is
        // currently running is skipped and stays pending for a later call.
        ProcessOffsetTargets(SuspendUntilPartNotExecuting);
      }
      catch (GeneralException ex)
      {
          ExceptionHelp.ReThrowException(this, "OffsetTargetsInt", ex);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "OffsetTargetsInt", ex);
      }
    }

    /// <summary>
    /// Restores selecetd targets in session to original
    /// </summary>
    public void RestoreToOrignal()
    {
      RapidData rd = null;
      TargetData td = null;
      int i = 0;
      try
      {
        // In any other state the call does nothing: no target is restored, the list is kept and
        // nothing is logged.
        if (_state == State.Ready || _state == State.TargetsLoaded)
        {
            // The log array gets one slot per target, so the index i, which advances for every
            // target, stays inside it.
            if (_logToProdMonitoring)
                _seamDispParams = new SeamDispParam[_currentSession.TargetInfoCol.Count];

          foreach (TargetInfo target in _currentSession.TargetInfoCol)
          {
            td = new TargetData(target);
            // Restoring happens before the record is filled, so the position read back below is
            // the restored one.
            td.RestoreToOriginal();
            if (_logToProdMonitoring)
            {
                string moduleName = td.TargetInfo.TextRange.ModuleInfo.Name;
                string procName = GetRoutineName(td.TargetInfo.SymbolUrl, td.TargetInfo.TextRange.ModuleInfo.Name);
                _seamDispParams[i].ModuleName = moduleName;
                _seamDispParams[i].ProcName = _procName;
                _seamDispParams[i].PartName = _currentSession.PartName;
                _seamDispParams[i].TargetName = target.Name;
                _seamDispParams[i].SeamName = _seamName.Trim();
                _seamDispParams[i].RobotID = _taskName;
                _seamDispParams[i].UserID = "UserID";
                _seamDispParams[i].Operation = _tpsRM.GetString("VIEWHE_TXT_OPRESTSEL");
                // The deltas come from the session's offset fields. Restoring and clearing the
                // target list leave those fields untouched.
                _seamDispParams[i].DeltaX = this._currentSession.TransOffset.X;
                _seamDispParams[i].DeltaY = this._currentSession.TransOffset.Y;
                _seamDispParams[i].DeltaZ = this._currentSession.TransOffset.Z;
                _seamDispParams[i].DeltaRotX = this._currentSession.RotOffset.X;
                _seamDispParams[i].DeltaRotY = this._currentSession.RotOffset.Y;
                _seamDispParams[i].DeltaRotZ = this._currentSession.RotOffset.Z;
                // The "RAPID/" part of the symbol URL is removed before it is used as the data
                // path, and the value read is the target after the operation.
                rd = _controller.Rapid.GetRapidData(target.SymbolUrl.Replace("RAPID/", string.Empty));
                RobTarget robt = (RobTarget)rd.Value;
                _seamDispParams[i].NewX = robt.Trans.X;
                _seamDispParams[i].NewY = robt.Trans.Y;
                _seamDispParams[i].NewZ = robt.Trans.Z;
                double eulerX, eulerY, eulerZ;
                // The quaternion orientation is logged as three Euler angles rather than as its
                // four components.
                robt.Rot.ToEulerAngles(out eulerX, out eulerY, out eulerZ);
                _seamDispParams[i].NewRotX = eulerX;
                _seamDispParams[i].NewRotY = eulerY;
                _seamDispParams[i].NewRotZ = eulerZ;
                // DispMag is the Euclidean length of the translation offset only. For example,
                // offset (3, 4, 0) gives sqrt(9 + 16 + 0) = 5, and the rotation offset plays no
                // part.
                _seamDispParams[i].DispMag = Math.Sqrt((this._currentSession.TransOffset.X * this._currentSession.TransOffset.X) +
                                                        (this._currentSession.TransOffset.Y * this._currentSession.TransOffset.Y) +
                                                        (this._currentSession.TransOffset.Z * this._currentSession.TransOffset.Z));
                // The data handle is released for each target so that only one is open at a time.
                // If a step above throws, the finally block releases the one left open.
                if (rd != null)
                    rd.Dispose();
                rd = null;
            }
            i++;
            td.Dispose();
          }

          // Clearing the list and returning to Empty ends the session's targets. The offset values
          // stay in the session object until SetOffsetPose overwrites them.
          _currentSession.TargetInfoCol.Clear();
          _state = State.Empty;
          if (_logToProdMonitoring)
                ThreadPool.QueueUserWorkItem(new WaitCallback(LogToProductionMonitoring), _seamDispParams);
        }
      }
        catch (GeneralException gEx)
        {
            ExceptionHelp.ReThrowException(this, "RestoreToOrignal", gEx);
        }
        catch (Exception ex)
        {
            ExceptionHelp.GenerateException(this, "RestoreToOrignal", ex);
        }
        finally
        {
            if (rd != null)
            {
                rd.Dispose();
            }
            rd = null;
            if (td != null)
            {
                td.Dispose();
            }
            td = null;
        }
    }

    /// <summary>
    /// Restores all targets in a task to orignal
    /// </summary>
    public void RestoreAllToOrignal()
    {
      try
      {
        // Acts on the whole task by name, regardless of the session state, and leaves the
        // session's target list unchanged.
        TaskInfo ti = new TaskInfo(_taskName);
        Task task = new Task(ti);
        task.RestoreRobTargetsToOriginal();
        task.Dispose();

        if (_logToProdMonitoring)
        {
          // A task-wide restore is logged as one record with dashes for the names and zero for
          // every number. Only RobotID and Operation carry information.
          _seamDispParams = new SeamDispParam[1];
          _seamDispParams[0].ModuleName = "-";
          _seamDispParams[0].ProcName = "-";
          _seamDispParams[0].PartName = "-";
          _seamDispParams[0].TargetName = "-";
          _seamDispParams[0].SeamName = "-";
          _seamDispParams[0].RobotID = _taskName;
          _seamDispParams[0].UserID = "UserID";
          _seamDispParams[0].Operation = _tpsRM.GetString("VIEWHE_TXT_OPRESTALL");
          _seamDispParams[0].DeltaX = 0;
          _seamDispParams[0].DeltaY = 0;
          _seamDispParams[0].DeltaZ = 0;
          _seamDispParams[0].DeltaRotX = 0;
          _seamDispParams[0].DeltaRotY = 0;
          _seamDispParams[0].DeltaRotZ = 0;
          _seamDispParams[0].NewX = 0;
          _seamDispParams[0].NewY = 0;
          _seamDispParams[0].NewZ = 0;
          _seamDispParams[0].NewRotX = 0;
          _seamDispParams[0].NewRotY = 0;
          _seamDispParams[0].NewRotZ = 0;
          _seamDispParams[0].DispMag = 0;
          ThreadPool.QueueUserWorkItem(new WaitCallback(LogToProductionMonitoring), _seamDispParams);
        }
      }
      catch (GeneralException gEx)
      {
          ExceptionHelp.ReThrowException(this, "RestoreAllToOrignal", gEx);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "RestoreAllToOrignal", ex);
      }
    }

    /// <summary>
    /// Commits all shift data in session to current
    /// </summary>
    public void CommitToCurrent()
    {
      RapidData rd=null;
      TargetData td=null;
      int i = 0;
      try
      {
        // Same gate as RestoreToOrignal: any state other than TargetsLoaded or Ready makes the
        // call do nothing.
        if (_state == State.Ready || _state == State.TargetsLoaded)
        {
          if (_logToProdMonitoring)
            _seamDispParams = new SeamDispParam[_currentSession.TargetInfoCol.Count];
          
          foreach (TargetInfo target in _currentSession.TargetInfoCol)
          {
            td = new TargetData(target);
            // Committing happens before the record is filled, so the position read back below is
            // the committed one.
            td.CommitToCurrent();
            if (_logToProdMonitoring)
            {
                string moduleName = td.TargetInfo.TextRange.ModuleInfo.Name;
                string procName = GetRoutineName(td.TargetInfo.SymbolUrl, td.TargetInfo.TextRange.ModuleInfo.Name);
                _seamDispParams[i].ModuleName = moduleName;
                _seamDispParams[i].ProcName = _procName;
                _seamDispParams[i].PartName = _currentSession.PartName;
                _seamDispParams[i].TargetName = target.Name;
                _seamDispParams[i].SeamName = _seamName.Trim();
                _seamDispParams[i].RobotID = _taskName;
                _seamDispParams[i].UserID = "UserID";
                _seamDispParams[i].Operation = _tpsRM.GetString("VIEWHE_TXT_OPCOMTOCUR");
                _seamDispParams[i].DeltaX = this._currentSession.TransOffset.X;
                _seamDispParams[i].DeltaY = this._currentSession.TransOffset.Y;
                _seamDispParams[i].DeltaZ = this._currentSession.TransOffset.Z;
                _seamDispParams[i].DeltaRotX = this._currentSession.RotOffset.X;
                _seamDispParams[i].DeltaRotY = this._currentSession.RotOffset.Y;
                _seamDispParams[i].DeltaRotZ = this._currentSession.RotOffset.Z;
                rd = _controller.Rapid.GetRapidData(target.SymbolUrl.Replace("RAPID/", string.Empty));
                RobTarget robt = (RobTarget)rd.Value;
                _seamDispParams[i].NewX = robt.Trans.X;
                _seamDispParams[i].NewY = robt.Trans.Y;
                _seamDispParams[i].NewZ = robt.Trans.Z;
                double eulerX, eulerY, eulerZ;
                robt.Rot.ToEulerAngles(out eulerX, out eulerY, out eulerZ);
                _seamDispParams[i].NewRotX = eulerX;
                _seamDispParams[i].NewRotY = eulerY;
                _seamDispParams[i].NewRotZ = eulerZ;
                _seamDispParams[i].DispMag = Math.Sqrt((this._currentSession.TransOffset.X * this._currentSession.TransOffset.X) +
                                                        (this._currentSession.TransOffset.Y * this._currentSession.TransOffset.Y) +
                                                        (this._currentSession.TransOffset.Z * this._currentSession.TransOffset.Z));
                if (rd != null)
                    rd.Dispose();
                rd = null;
            }

            i++;
            td.Dispose();
          }

          // As with restore, only the target list is cleared, and the offset values remain in the
          // session.
          _currentSession.TargetInfoCol.Clear();
          _state = State.Empty;
          if (_logToProdMonitoring)
            ThreadPool.QueueUserWorkItem(new WaitCallback(LogToProductionMonitoring), _seamDispParams);
        }
      }
      catch (GeneralException gEx)
      {
          ExceptionHelp.ReThrowException(this, "CommitToCurrent", gEx);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "CommitToCurrent", ex);
      }
      finally
      {
        if (rd != null)
          rd.Dispose();
        rd = null;
        if (td != null)
          td.Dispose();
        td = null;
      }
    }

    /// <summary>
    /// Commits all targets in a task to current
    /// </summary>
    public void CommitAllToCurrent()
    {
      TaskInfo ti;
      Task task=null;
      try
      {
        // Like RestoreAllToOrignal, this acts on every target in the task through a Task object,
        // regardless of session state.
        ti = new TaskInfo(_taskName);
        task = new Task(ti);
        task.CommitRobTargetsToCurrent();
        task.Dispose();
        // Setting the reference to null after disposing stops the finally block from disposing the
        // task a second time.
        task=null;

        if (_logToProdMonitoring)
        {
          // One record with dashes and zeros stands for the whole task commit. Its Operation text
          // tells it apart from the restore-all record.
          _seamDispParams = new SeamDispParam[1];
          _seamDispParams[0].ModuleName = "-";
          _seamDispParams[0].ProcName = "-";
          _seamDispParams[0].PartName = "-";
          _seamDispParams[0].TargetName = "-";
          _seamDispParams[0].SeamName = "-";
          _seamDispParams[0].RobotID = _taskName;
          _seamDispParams[0].UserID = "UserID";
          _seamDispParams[0].Operation = _tpsRM.GetString("VIEWHE_TXT_OPCOMALL");
          _seamDispParams[0].DeltaX = 0;
          _seamDispParams[0].DeltaY = 0;
          _seamDispParams[0].DeltaZ = 0;
          _seamDispParams[0].DeltaRotX = 0;
          _seamDispParams[0].DeltaRotY = 0;
          _seamDispParams[0].DeltaRotZ = 0;
          _seamDispParams[0].NewX = 0;
          _seamDispParams[0].NewY = 0;
          _seamDispParams[0].NewZ = 0;
          _seamDispParams[0].NewRotX = 0;
          _seamDispParams[0].NewRotY = 0;
          _seamDispParams[0].NewRotZ = 0;
          _seamDispParams[0].DispMag = 0;
          ThreadPool.QueueUserWorkItem(new WaitCallback(LogToProductionMonitoring), _seamDispParams);
        }
      }
      catch (GeneralException gEx)
      {
          ExceptionHelp.ReThrowException(this, "CommitAllToCurrent", gEx);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "CommitAllToCurrent", ex);
      }
      finally
      {
        if (task != null)
          task.Dispose();
        task = null;
      }
    }
    #endregion

      #region Internal methodscalled by hot edit service

    /// <summary>
    /// Sets the offset pose in tuning session
    /// </summary>
    /// <param name="Trans"></param>
    /// <param name="Rot"></param>
    /// <param name="Ext"></param>
    /// <param name="CoordSys"></param>
    internal void SetOffsetPose(Pos Trans, Pos Rot, ExtJoint Ext, CoordinateSystemType CoordSys)
    {
      try
      {
        // This is the other half of the handshake with TargetInfoList: Empty becomes OffsetLoaded
        // and TargetsLoaded becomes Ready. Calling it again in OffsetLoaded or Ready only replaces
        // the values.
        switch (_state)
        {
          case State.Empty:
            _state = State.OffsetLoaded;
            break;
          case State.TargetsLoaded:
            _state = State.Ready;
            break;
        }

        // The components are copied one by one into the session's own Pos and ExtJoint objects,
        // which TuneSession's constructor created.
        _currentSession.TransOffset.X = Trans.X;
        _currentSession.TransOffset.Y = Trans.Y;
        _currentSession.TransOffset.Z = Trans.Z;

        _currentSession.RotOffset.X = Rot.X;
        _currentSession.RotOffset.Y = Rot.Y;
        _currentSession.RotOffset.Z = Rot.Z;

        _currentSession.ExtOffset.Eax_a = Ext.Eax_a;
        _currentSession.ExtOffset.Eax_b = Ext.Eax_b;
        _currentSession.ExtOffset.Eax_c = Ext.Eax_c;
        _currentSession.ExtOffset.Eax_d = Ext.Eax_d;
        _currentSession.ExtOffset.Eax_e = Ext.Eax_e;
        _currentSession.ExtOffset.Eax_f = Ext.Eax_f;
        
        _currentSession.CoordSys = CoordSys;
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "SetOffsetPose", ex);
      }
    }
    #endregion

    #region Implementation of Tuning and Restoration Methods
    /// <summary>
    /// PerformPartCheck is true only when the call comes from the internal OffsetTargets overload
    /// with SuspendUntilPartNotExecuting set.
    /// </summary>
    private void ProcessOffsetTargets(bool PerformPartCheck)
    {
      try
      {
        // The wait cursor is shown for the whole run and reset in finally, even when nothing
        // happens because the state is not Ready.
        Cursor.Current = Cursors.WaitCursor;
        if (_state == State.Ready)
        {
          //Queue current session
          _pendingSessionsCol.Add(_currentSession);
          // A fresh session replaces the queued one, so the next edit's offset, targets and part
          // name start empty and the state is reset to Empty.
          _currentSession = new TuneSession();
          _state = State.Empty;

          // Every pending session is visited, not only the new one, so sessions skipped earlier
          // are retried in the order they were queued.
          for (int i = 0; i < _pendingSessionsCol.Count; i++)
          {
            TuneSession session = (TuneSession)_pendingSessionsCol[i];
            if (PerformPartCheck)
            {
              // The part URL is the first target's URL plus "/" and the part name, so a URL "X/Y"
              // with part "P1" gives "X/Y/P1". Because the check reads index 0, it needs at least
              // one target.
              TargetInfo ti = (TargetInfo)session.TargetInfoCol[0];
              string sInstanceUrl = ti.Url;
              sInstanceUrl = sInstanceUrl + "/" + session.PartName;
              // Perform Offset only if Part in targetUrl is not the part currently executing
              if (IsPartExecuting(sInstanceUrl))
              {
                continue;
              }
            }
            // Processed is set before offsetting, so a session whose offset throws is still
            // removed from the queue by the finally block.
            session.Processed = true;
            OffsetSession(session);
          }
        }
      }
      catch (GeneralException gEx)
      {
          ExceptionHelp.ReThrowException(this, "ProcessOffsetTargets", gEx);
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "ProcessOffsetTargets", ex);
      }
      finally
      {
        // Runs even after a failure. Afterwards, only sessions skipped by the part check, or not
        // yet reached when an exception ended the loop, stay queued.
        RemoveSessions(_pendingSessionsCol);
        Cursor.Current = Cursors.Default;
      }
    }

    private void RemoveSessions(ArrayList list)
    {
      try
      {
        if (list != null && list.Count > 0)
        {
          // The clone is walked while items are removed from the original, so the removals do not
          // shift the indices being walked.
          ArrayList tempList = (ArrayList)list.Clone();
          for (int i = 0; i < tempList.Count; i++)
          {
            TuneSession session = tempList[i] as TuneSession;
            if (session != null && session.Processed)
            {
              list.Remove(session);
            }
          }
        }
      }
      catch (Exception ex)
      {
          // Errors here go to HandleException rather than GenerateException, as GeneralException
          // does in the logger and the event handler.
          ExceptionHelp.HandleException(this, "RemoveSessions", ex);
      }
    }

    private void OffsetSession(TuneSession session)
    {
      RapidData rd = null;
      TargetData td = null;
      int tgtIdx = 0;
      int offsetCount = 0;
      double dispMag = 0.0;
      double rotMag = 0.0;
      try
      {
          // The magnitudes only decide logging. Zero translation and zero rotation give 0 and 0,
          // so no array is built and nothing is queued, while translation (1, 2, 2) gives 3 and
          // logging goes ahead. The offset itself is applied to every target in both cases.
          dispMag = Math.Sqrt((session.TransOffset.X * session.TransOffset.X) + (session.TransOffset.Y * session.TransOffset.Y) + (session.TransOffset.Z * session.TransOffset.Z));
          rotMag = Math.Sqrt((session.RotOffset.X * session.RotOffset.X) + (session.RotOffset.Y * session.RotOffset.Y) + (session.RotOffset.Z * session.RotOffset.Z));
          if (_logToProdMonitoring)
          {
              if (dispMag > 0 || rotMag > 0)
              {
                  _seamDispParams = new SeamDispParam[session.TargetInfoCol.Count];
              }
          }
          foreach (TargetInfo target in session.TargetInfoCol)
          {
            td = new TargetData(target);
            td.OffsetRobTarget(session.TransOffset, session.RotOffset, session.ExtOffset, session.CoordSys);
            // offsetCount counts targets whose offset call returned, while tgtIdx advances only
            // after logging. The rollback below uses offsetCount, so a target whose logging failed
            // is still undone.
            offsetCount++;
            if (_logToProdMonitoring)
            {
                if (dispMag > 0 || rotMag > 0)
                {
                    string moduleName = td.TargetInfo.TextRange.ModuleInfo.Name;
                    string procName = GetRoutineName(td.TargetInfo.SymbolUrl, td.TargetInfo.TextRange.ModuleInfo.Name);
                    _seamDispParams[tgtIdx].ModuleName = moduleName;
                    _seamDispParams[tgtIdx].ProcName = _procName;
                    _seamDispParams[tgtIdx].PartName = session.PartName;
                    _seamDispParams[tgtIdx].TargetName = target.Name;
                    _seamDispParams[tgtIdx].SeamName = _seamName.Trim();
                    _seamDispParams[tgtIdx].RobotID = _taskName;
                    _seamDispParams[tgtIdx].UserID = "UserID";
                    _seamDispParams[tgtIdx].Operation = _tpsRM.GetString("VIEWHE_TXT_OPOFFSESSION");
                    _seamDispParams[tgtIdx].DeltaX = session.TransOffset.X;
                    _seamDispParams[tgtIdx].DeltaY = session.TransOffset.Y;
                    _seamDispParams[tgtIdx].DeltaZ = session.TransOffset.Z;
                    _seamDispParams[tgtIdx].DeltaRotX = session.RotOffset.X;
                    _seamDispParams[tgtIdx].DeltaRotY = session.RotOffset.Y;
                    _seamDispParams[tgtIdx].DeltaRotZ = session.RotOffset.Z;
                    rd = _controller.Rapid.GetRapidData(target.SymbolUrl.Replace("RAPID/", string.Empty));
                    RobTarget robt = (RobTarget)rd.Value;
                    _seamDispParams[tgtIdx].NewX = robt.Trans.X;
                    _seamDispParams[tgtIdx].NewY = robt.Trans.Y;
                    _seamDispParams[tgtIdx].NewZ = robt.Trans.Z;
                    double eulerX, eulerY, eulerZ;
                    robt.Rot.ToEulerAngles(out eulerX, out eulerY, out eulerZ);
                    _seamDispParams[tgtIdx].NewRotX = eulerX;
                    _seamDispParams[tgtIdx].NewRotY = eulerY;
                    _seamDispParams[tgtIdx].NewRotZ = eulerZ;
                    _seamDispParams[tgtIdx].DispMag = Math.Sqrt((session.TransOffset.X * session.TransOffset.X) + (session.TransOffset.Y * session.TransOffset.Y) + (session.TransOffset.Z * session.TransOffset.Z));
                    if (rd != null)
                        rd.Dispose();
                    rd = null;
                }
            }
            // tgtIdx moves in step with the foreach, so it never runs past the array sized from
            // TargetInfoCol.Count.
            tgtIdx++;
            if (td != null)
              td.Dispose();
          }

          if (_logToProdMonitoring)
          {
              if (dispMag > 0 || rotMag > 0)
              {
                  ThreadPool.QueueUserWorkItem(new WaitCallback(LogToProductionMonitoring), _seamDispParams);
              }
          }
      }
        catch (GeneralException gEx)
        {
            // Rollback runs only when the loop stopped early. For example, with five targets and a
            // failure in the third target's offset, offsetCount is 2, so the negated offset is
            // applied to the targets at index 1 and then index 0. Other exception types skip this
            // rollback.
            if (tgtIdx != session.TargetInfoCol.Count)
            {
                //Some target change has occurred prior to the error.
                //Invert the offset session and apply it again 
                InvertOffsetPose(session);
          
                //Restore the Offset
                tgtIdx = offsetCount;
                while (tgtIdx > 0)
                {
                    TargetInfo target = (TargetInfo)session.TargetInfoCol[(tgtIdx - 1)];
                    td = new TargetData(target);

                    td.OffsetRobTarget(session.TransOffset, session.RotOffset, session.ExtOffset, session.CoordSys);
                    tgtIdx--;
                    td.Dispose();
                }

                //Return the inverted offset session to initial setting
                InvertOffsetPose(session);
            }
          // After any rollback the original GeneralException is still passed on, so callers see
          // the failure.
          ExceptionHelp.ReThrowException(this, "OffsetSession", gEx);
        }
        catch (Exception ex)
        {
          ExceptionHelp.GenerateException(this, "OffsetSession", ex);
        }
        finally
        {
            if (rd != null)
            {
                rd.Dispose();
            }
            rd = null;
            if (td != null)
            {
                td.Dispose();
            }
            td = null;
        }
    }
    #endregion

    #region private functions related to production monitoring
    /// <summary>
    /// Runs on a thread-pool thread. The Monitor lock makes concurrent workers log one after
    /// another, and each run creates its own AutoResetEvent for the ValueChanged handler to signal.
    /// </summary>
    private void LogToProductionMonitoring(object initData)
    {
        UserDefined uddata;
        Bool bData;
        RapidData rdSeamDispRecords = null;
        // Each change hands its own records; one change is logged at a time
        SeamDispParam[] seamDispParams = (SeamDispParam[])initData;
        Monitor.Enter(_logToProdMonitoringLock);
        try
        {
            _autoResetEvt = new AutoResetEvent(false);
            // Every record goes through this one data item. For each entry, the worker reads its
            // value, fills the 21 components as strings in the order shown, writes it back, and
            // then sets the change flag true.
            rdSeamDispRecords = _controller.Rapid.GetRapidData("tblSeamDispRec");
            for (int i = 0; i <= seamDispParams.Length - 1; i++)
            {
                uddata = (UserDefined)rdSeamDispRecords.Value;
                uddata.Components[0].FillFromString(seamDispParams[i].TargetName);
                uddata.Components[1].FillFromString(seamDispParams[i].ProcName);
                uddata.Components[2].FillFromString(seamDispParams[i].SeamName);
                uddata.Components[3].FillFromString(seamDispParams[i].ModuleName);
                uddata.Components[4].FillFromString(seamDispParams[i].PartName);
                uddata.Components[5].FillFromString(seamDispParams[i].Operation);
                // Numbers are converted with ToString(), which uses the current culture. Under a
                // culture with a comma decimal separator, 2.5 is written as "2,5".
                uddata.Components[6].FillFromString(seamDispParams[i].DispMag.ToString());
                uddata.Components[7].FillFromString(seamDispParams[i].NewX.ToString());
                uddata.Components[8].FillFromString(seamDispParams[i].NewY.ToString());
                uddata.Components[9].FillFromString(seamDispParams[i].NewZ.ToString());
                uddata.Components[10].FillFromString(seamDispParams[i].NewRotX.ToString());
                uddata.Components[11].FillFromString(seamDispParams[i].NewRotY.ToString());
                uddata.Components[12].FillFromString(seamDispParams[i].NewRotZ.ToString());
                uddata.Components[13].FillFromString(seamDispParams[i].DeltaX.ToString());
                uddata.Components[14].FillFromString(seamDispParams[i].DeltaY.ToString());
                uddata.Components[15].FillFromString(seamDispParams[i].DeltaZ.ToString());
                uddata.Components[16].FillFromString(seamDispParams[i].DeltaRotX.ToString());
                uddata.Components[17].FillFromString(seamDispParams[i].DeltaRotY.ToString());
                uddata.Components[18].FillFromString(seamDispParams[i].DeltaRotZ.ToString());
                uddata.Components[19].FillFromString(seamDispParams[i].UserID);
                uddata.Components[20].FillFromString(seamDispParams[i].RobotID);
                rdSeamDispRecords.Value = uddata;
                bData = (Bool)_rdSeamDispChange.Value;
                bData.FillFromBool(true);
                _rdSeamDispChange.Value = bData;
                // The worker waits between records but not after the last one. With three records
                // it writes, waits, writes, waits, writes, then cleans up. WaitOne has no timeout,
                // so each wait lasts until the handler sees the flag false.
                if (i < seamDispParams.Length - 1)
                {
                    _autoResetEvt.WaitOne();
                }
            }

            if (rdSeamDispRecords != null)
                rdSeamDispRecords.Dispose();
            rdSeamDispRecords = null;            
            // The event is closed and cleared under the lock the handler also takes, so the
            // handler sees either an open event or null.
            lock (_autoResetEvtLock)
            {
                if (_autoResetEvt != null)
                    _autoResetEvt.Close();
                _autoResetEvt = null;
            }


        }
        catch (GeneralException gEx)
        {
            ExceptionHelp.HandleException(this, "LogToProductionMonitoring", gEx);
        }
        catch (Exception ex)
        {
            ExceptionHelp.GenerateException(this, "LogToProductionMonitoring", ex);
        }
        finally
        {
            if (rdSeamDispRecords != null)
                rdSeamDispRecords.Dispose();
            rdSeamDispRecords = null;
            lock (_autoResetEvtLock)
            {
                if (_autoResetEvt != null)
                    _autoResetEvt.Close();
                _autoResetEvt = null;
            }
            // The lock is released in finally, so a failed run does not keep later workers
            // blocked.
            Monitor.Exit(_logToProdMonitoringLock);
        }
    }

    /// <summary>
    /// Only a false value counts. It wakes the worker waiting between records if a run is active,
    /// while a true value is ignored.
    /// </summary>
    private void rdSeamDispChange_ValueChanged(object sender, DataValueChangedEventArgs e)
    {
      try
      {
        Bool bData = (Bool)_rdSeamDispChange.Value;
        if (!(bool)bData)
        {
          lock (_autoResetEvtLock)
          {
            if (_autoResetEvt != null)
            {
              _autoResetEvt.Set();
            }
          }
        }
      }
        catch (GeneralException gEx)
        {
            ExceptionHelp.HandleException(this, "rdSeamDispChange_ValueChanged", gEx);
        }
        catch (Exception ex)
        {
            ExceptionHelp.GenerateException(this, "rdSeamDispChange_ValueChanged", ex);
        }
    }
    #endregion

    #region GenericPrivate Functions
    /// <summary>
    /// Negates every translation, rotation and external-axis component in place, so (10, 0, -5)
    /// becomes (-10, 0, 5). Calling it twice restores the original values, which is how
    /// OffsetSession puts the session back after a rollback.
    /// </summary>
    private void InvertOffsetPose(TuneSession session)
    {
      try
      {
        session.TransOffset.X *= -1;
        session.TransOffset.Y *= -1;
        session.TransOffset.Z *= -1;

        session.RotOffset.X *= -1;
        session.RotOffset.Y *= -1;
        session.RotOffset.Z *= -1;

        session.ExtOffset.Eax_a *= -1;
        session.ExtOffset.Eax_b *= -1;
        session.ExtOffset.Eax_c *= -1;
        session.ExtOffset.Eax_d *= -1;
        session.ExtOffset.Eax_e *= -1;
        session.ExtOffset.Eax_f *= -1;
      }
      catch (Exception ex)
      {
          ExceptionHelp.GenerateException(this, "InvertOffsetPose", ex);
      }
    }

    /// <summary>
    /// Compares the name of the part the task is running, read from its system data, with the part
    /// named at PartInstURL. It returns true only when the two match.
    /// </summary>
    private bool IsPartExecuting(string PartInstURL)
    {
        RapidDataBrowser rdb = new RapidDataBrowser();
        bool PartIsExecuting = false;
        try
        {
            int chrIdx = 0;
            //Get Current Part Executing
            RapidDataInfo info = RapidDataInfo.CreateFromUrl(_controller.Name + "/RAPID/" + _taskName + "/#SYS/GapCurrPartProc");
            string GapCurrPartProc = rdb.ReadCurrentValue(info);
            // The first and last characters are trimmed, so "\"PartA\"" becomes PartA. A value
            // shorter than two characters is compared as read.
            if (GapCurrPartProc.Length >= 2)
            {
                GapCurrPartProc = GapCurrPartProc.Substring(1, GapCurrPartProc.Length - 2);
            }

            //Get Part in to be Hot edited
            info = RapidDataInfo.CreateFromUrl(PartInstURL);
            string PartName = rdb.ReadCurrentValue(info);
            // The first two characters are dropped, then everything from the next quote onward, so
            // [\"PartA\",5] becomes PartA\",5] and then PartA. If no quote remains, IndexOf
            // returns -1, Remove throws, and the error goes to GenerateException.
            if (PartName.Length >= 2)
            {
                PartName = PartName.Remove(0, 2);
                chrIdx = PartName.IndexOf("\"", 0, PartName.Length);
                PartName = PartName.Remove(chrIdx, PartName.Length - chrIdx);
            }

            //Compare them
            if (PartName == GapCurrPartProc)
            {
                PartIsExecuting = true;
            }
        }
        catch (GeneralException gEx)
        {
            // For IgnoredPartCheckHResult the check answers false, so the session is offset. Any
            // other GeneralException is passed on.
            switch (gEx.HResult)
            {
                case IgnoredPartCheckHResult:
                    PartIsExecuting = false;
                    break;
                default:
                    ExceptionHelp.ReThrowException(this, "IsPartExecuting", gEx);
                    break;
            }
        }
        catch (Exception ex)
        {
            ExceptionHelp.GenerateException(this, "IsPartExecuting", ex);
        }
        finally
        {
            rdb.Dispose();
        }
        return PartIsExecuting;
    }

    /// <summary>
    /// Returns the URL segment after the last occurrence of the module name. For example,
    /// "RAPID/T_ROB1/Mod1/main/p10" with module "Mod1" gives "main", and ".../Mod1/main" gives
    /// "main" as well. The + 1 skips the separator after the module name.
    /// </summary>
    private string GetRoutineName(string Url, string moduleName)
    {
        string RoutineName = string.Empty;
        try
        {
            int indx = Url.LastIndexOf(moduleName);
            string newUrl = Url.Remove(0, indx + moduleName.Length + 1);
            if (newUrl.IndexOf("/") < 0)
            {
                RoutineName = newUrl;
            }
            else
            {
                RoutineName = newUrl.Substring(0, newUrl.IndexOf("/"));
            }
        }
        catch (GeneralException gEx)
        {
            ExceptionHelp.HandleException(this, "GetRoutineName", gEx);
        }
        catch (Exception ex)
        {
            ExceptionHelp.GenerateException(this, "GetRoutineName", ex);
        }
        return RoutineName;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Implemented explicitly, so callers must cast to IDisposable. Removing the handler with a new
    /// delegate instance works because delegates compare equal by target and method.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        if (_rdSeamDispChange != null)
        {
            _rdSeamDispChange.ValueChanged -= new DataValueChangedEventHandler(this.rdSeamDispChange_ValueChanged);
            _rdSeamDispChange.Dispose();
            _rdSeamDispChange = null;
        }
    }
    #endregion
  
    #region Private Structures

    /// <summary>
    /// TuneSession
    /// </summary>
    private class TuneSession
    {
        /// <summary>
        /// Fields of one queued edit: the part name, the offset, its coordinate system and the
        /// targets it applies to.
        /// </summary>
        public string PartName;
        public DRAVEVIO.Robotics.Controllers.RapidDomain.Pos TransOffset;
        public DRAVEVIO.Robotics.Controllers.RapidDomain.Pos RotOffset;
        public DRAVEVIO.Robotics.Controllers.RapidDomain.ExtJoint ExtOffset;
        public DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType CoordSys;
        public ArrayList TargetInfoCol;
        /// <summary>
        /// Set just before the session is offset, and read by RemoveSessions to drop the session
        /// from the queue.
        /// </summary>
        public bool Processed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TuneSession"/> class.
        /// </summary>
        public TuneSession()
        {
            try
            {
                Processed = false;
                PartName = string.Empty;
                TransOffset = new DRAVEVIO.Robotics.Controllers.RapidDomain.Pos();
                RotOffset = new DRAVEVIO.Robotics.Controllers.RapidDomain.Pos();
                ExtOffset = new DRAVEVIO.Robotics.Controllers.RapidDomain.ExtJoint();
                // default gives the enum's zero value, which stays until SetOffsetPose assigns a
                // coordinate system.
                CoordSys = default(DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType);
                TargetInfoCol = new ArrayList();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TuneSession", ex);
            }
        }
    }
    #endregion
    #region Private variables
    /// <summary>
    /// The HResult for which IsPartExecuting treats the part as not executing instead of passing
    /// the exception on.
    /// </summary>
    private const int IgnoredPartCheckHResult = unchecked((int)0xC0049000);
    TpsResourceManager _tpsRM = null;
    private State _state;
    private string _seamName = string.Empty;
    private string _procName = string.Empty;
    /// <summary>
    /// Replaced with a fresh session each time ProcessOffsetTargets queues the old one.
    /// </summary>
    private TuneSession _currentSession;
    private readonly string _taskName;
    private Controller _controller;
    /// <summary>
    /// Holds the TuneSession objects queued by ProcessOffsetTargets. The logging worker never
    /// touches it.
    /// </summary>
    private ArrayList _pendingSessionsCol;
    private bool _logToProdMonitoring;
    /// <summary>
    /// Holds the records of the latest operation. Each operation assigns a new array before queuing
    /// it, and the worker uses the reference it was handed.
    /// </summary>
    private SeamDispParam[] _seamDispParams;
    private RapidData _rdSeamDispChange;
    /// <summary>
    /// Created at the start of each logging run and closed at its end. It is null between runs,
    /// which the ValueChanged handler checks.
    /// </summary>
    private AutoResetEvent _autoResetEvt;
    /// <summary>
    /// Guards creating, setting and closing the event, which the worker and the event handler both
    /// do.
    /// </summary>
    private readonly object _autoResetEvtLock = new object();
    /// <summary>
    /// Held for a whole logging run, so queued workers write their record batches one after
    /// another.
    /// </summary>
    private readonly object _logToProdMonitoringLock = new object();
    /// <summary>
    /// One log record. Its field order matches component indices 0 to 20 written by
    /// LogToProductionMonitoring, with numbers written as text.
    /// </summary>
    public struct SeamDispParam
    {
        public string TargetName;
        public string ProcName;
        public string SeamName;
        public string ModuleName;
        public string PartName;
        public string Operation;
        public double DispMag;
        public double NewX;
        public double NewY;
        public double NewZ;
        public double NewRotX;
        public double NewRotY;
        public double NewRotZ;
        public double DeltaX;
        public double DeltaY;
        public double DeltaZ;
        public double DeltaRotX;
        public double DeltaRotY;
        public double DeltaRotZ;
        public string UserID;
        public string RobotID;
    }
    #endregion 
  }//End class
}//End namespace
