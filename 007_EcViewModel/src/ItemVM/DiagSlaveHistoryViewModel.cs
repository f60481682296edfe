/*
 * Shows the diagnosis message history of a slave, or of the whole device when the slave is null,
 * as a list of items plus a drop-down of commands that can be run on that history. A read starts
 * from one of two paths: Update runs ReadItemsInBackground inside a progress dialog, and a
 * slave-state notification schedules it on the device under a job monitor. ReadItemsInBackground
 * reads the history and schedules UpdateItemsIfChanged. That method copies the flags and mode into
 * properties, rebuilds the task list from the current history state, and replaces Items only when
 * the entries differ. ExecuteTask turns the selected task into a history write and reads again on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using EcCore;
using EcEniEngine;
using EcResources;
using EcResources.Language;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;
using EcViewResources;
using JetBrains.Annotations;

using Execute = System.Action;
using CanExecute = System.Predicate<object>;

namespace EcViewModel.ItemVM
{
  public class DiagSlaveHistoryViewModel : ViewModelBase
  {
    #region Classes

    /// <summary>
    /// Order matters: a Task reads its label from language entry 5940 plus the enum value, so
    /// inserting or reordering members shifts every label; ENone is the placeholder kept in slot 0
    /// of the task list.
    /// </summary>
    public enum EAction
    {
      [UsedImplicitly] ENone,
      EEnableInfoMessages,
      EDisableInfoMessages,
      EEnableWarningMessages,
      EDisableWarningMessages,
      EEnableErrorMessages,
      EDisableErrorMessages,
      EEnableEmergencyMessages,
      EDisableEmergencyMessages,
      EEnableAcknowledgeMode,
      EDisableAcknowledgeMode,
      EClearAllMessages,
      EClearAcknowledgedMessages,
      EAcknowledgeAllMessages
    }

    /// <summary>
    /// One drop-down entry that pairs an action with its localized label.
    /// </summary>
    public class Task
    {
      #region Properties

      public EAction Action { get; private set; }

      public string Text { get; private set; }

      #endregion

      #region Constructors

      public Task(EAction action)
      {
        Action = action;
        // For example, EClearAllMessages has value 11, so its label is language entry 5951.
        Text = EcLanguageManager.Instance[5940 + (int)action].Text;
      }

      #endregion

      #region Methods

      public override string ToString()
      {
        return Text;
      }

      #endregion
    }

    #endregion

    #region Privates

    private readonly MainDialogViewModel _mainVm;
    private readonly DeviceViewModel _deviceVm;
    private readonly EcSlave _slave;

    private bool _showInfoMessages;
    private bool _showWarningMessages;
    private bool _showErrorMessages;
    private bool _showEmergencyMessages;
    private string _mode;
    private string _messageCount;

    /// <summary>
    /// The constructor and UpdateItemsIfChanged both put an ENone placeholder at index 0;
    /// CanExecuteTask and the selection resets rely on that slot.
    /// </summary>
    private List<Task> _tasks;
    private Task _selectedTask;

    private ObservableCollection<DiagSlaveHistoryViewModelItem> _items;

    private RelayCommand _executeTaskCommand;

    #endregion

    #region Actions

    /// <summary>
    /// Created once on first access; enablement follows CanExecuteTask, so the command stays
    /// disabled while the placeholder is selected.
    /// </summary>
    public ICommand ExecuteTaskCommand
    {
      get
      {
        return _executeTaskCommand ?? (_executeTaskCommand = new RelayCommand(
          delegate(object param) { ExecuteTask(); },
          delegate(object param) { return CanExecuteTask; }));
      }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// A null slave makes reads and writes fall back to the device object. The placeholder mode
    /// text and the single ENone task keep the command disabled until the first read fills in real
    /// tasks.
    /// </summary>
    public DiagSlaveHistoryViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, EcSlave slave)
    {
      _mainVm = mainVm;
      _deviceVm = deviceVm;
      _slave = slave;

      Mode = LangMan[5935].Text;

      Tasks = new List<Task> { new Task(EAction.ENone) };
      SelectedTask = Tasks[0];
    }

    #endregion

    #region Properties

    public bool CanExecuteTask
    {
      get
      {
        // True only for a task other than the slot 0 placeholder. Right after construction Tasks
        // has one entry, so the result is false.
        if ((SelectedTask == null) || (Tasks == null) || (Tasks.Count <= 1)) return false;
        return SelectedTask != Tasks[0];
      }
    }

    public bool ShowInfoMessages
    {
      get { return _showInfoMessages; }

      set
      {
        if (_showInfoMessages == value) return;

        _showInfoMessages = value;
        OnPropertyChanged("ShowInfoMessages");
      }
    }

    public bool ShowWarningMessages
    {
      get { return _showWarningMessages; }

      set
      {
        if (_showWarningMessages == value) return;

        _showWarningMessages = value;
        OnPropertyChanged("ShowWarningMessages");
      }
    }

    public bool ShowErrorMessages
    {
      get { return _showErrorMessages; }

      set
      {
        if (_showErrorMessages == value) return;

        _showErrorMessages = value;
        OnPropertyChanged("ShowErrorMessages");
      }
    }

    public bool ShowEmergencyMessages
    {
      get { return _showEmergencyMessages; }

      set
      {
        if (_showEmergencyMessages == value) return;

        _showEmergencyMessages = value;
        OnPropertyChanged("ShowEmergencyMessages");
      }
    }

    public string Mode
    {
      get { return _mode; }

      set
      {
        if (_mode == value) return;

        _mode = value;
        OnPropertyChanged("Mode");
      }
    }

    public List<Task> Tasks
    {
      get { return _tasks; }

      set
      {
        if (_tasks == value) return;

        _tasks = value;
        OnPropertyChanged("Tasks");
      }
    }

    public Task SelectedTask
    {
      get { return _selectedTask; }

      set
      {
        if (_selectedTask == value) return;

        _selectedTask = value;
        OnPropertyChanged("SelectedTask");
      }
    }

    public ObservableCollection<DiagSlaveHistoryViewModelItem> Items
    {
      get { return _items; }

      set
      {
        if (_items == value) return;

        _items = value;
        OnPropertyChanged("Items");
      }
    }

    public string MessageCount
    {
      get { return _messageCount; }

      set
      {
        if (_messageCount == value) return;

        _messageCount = value;
        OnPropertyChanged("MessageCount");
      }
    }

    #endregion

    #region Event Handling

    /// <summary>
    /// A reload is only queued when nothing is loaded yet; once items exist, reactivation keeps
    /// them and only OnRefresh or a notification reads again.
    /// </summary>
    public override void OnActivation()
    {
      base.OnActivation();

      if ((Items != null) && (Items.Count != 0)) return;

      // Layout is updated BEFORE this Dispatcher action is executed.
      // This is why we can avoid GUI freezes by calling Update here.
#pragma warning disable 618
      Dispatcher.CurrentDispatcher.BeginInvoke(new Execute(Update));
#pragma warning restore 618
    }

    /// <summary>
    /// Forces a full read even when items are already loaded.
    /// </summary>
    public override void OnRefresh()
    {
      Update();
    }

    /// <summary>
    /// Job monitor token shared by the notification handler, ReadItemsInBackground and
    /// UpdateItemsIfChanged; a notification-driven read starts it and each of its exits stops it.
    /// </summary>
    private readonly object _job = EcGuiDevice.JobMonitor.Create("DiagSlaveHistoryViewModel");
    /// <summary>
    /// Guards Update against re-entry; it is cleared once ProgressDialogViewModelHelper.Show
    /// returns.
    /// </summary>
    private bool _updateInProgress;

    /// <summary>
    /// Each enable/disable pair maps to one write command, with the enable flag set only for the
    /// enable member. EClearAcknowledgedMessages sends the same clear-all command as
    /// EClearAllMessages. The clear and acknowledge actions leave enable false.
    /// </summary>
    public void ExecuteTask()
    {
      Task task = SelectedTask;
      if ((task == null) || (task.Action == EAction.ENone)) return;

      EcSlaveDiagHistory.ETask caTask = EcSlaveDiagHistory.ETask.ENone;
      bool enable = false;

      switch (task.Action)
      {
        case EAction.EEnableInfoMessages:
        case EAction.EDisableInfoMessages:
          caTask = EcSlaveDiagHistory.ETask.EEnableInfoMessages;
          enable = task.Action == EAction.EEnableInfoMessages;
          break;

        case EAction.EEnableWarningMessages:
        case EAction.EDisableWarningMessages:
          caTask = EcSlaveDiagHistory.ETask.EEnableWarningMessages;
          enable = task.Action == EAction.EEnableWarningMessages;
          break;

        case EAction.EEnableErrorMessages:
        case EAction.EDisableErrorMessages:
          caTask = EcSlaveDiagHistory.ETask.EEnableErrorMessages;
          enable = task.Action == EAction.EEnableErrorMessages;
          break;

        case EAction.EEnableEmergencyMessages:
        case EAction.EDisableEmergencyMessages:
          caTask = EcSlaveDiagHistory.ETask.EEnableEmergencyMessages;
          enable = task.Action == EAction.EEnableEmergencyMessages;
          break;

        case EAction.EEnableAcknowledgeMode:
        case EAction.EDisableAcknowledgeMode:
          caTask = EcSlaveDiagHistory.ETask.EEnableAcknowledgeMode;
          enable = task.Action == EAction.EEnableAcknowledgeMode;
          break;

        case EAction.EClearAllMessages:
        case EAction.EClearAcknowledgedMessages:
          caTask = EcSlaveDiagHistory.ETask.EClearAllMessages;
          break;

        case EAction.EAcknowledgeAllMessages:
          caTask = EcSlaveDiagHistory.ETask.EAcknowledgeAllMessages;
          break;
      }

      // Actions without a mapping write nothing.
      if (caTask == EcSlaveDiagHistory.ETask.ENone) return;

      // If slave is null, this method is used for a device as a whole and not for a specific slave
      if (EcSlaveDiagHistory.Write(_slave == null ? _deviceVm.Device.Device : _slave.Device, _slave == null ? (ushort)0 : (ushort)_slave.Address, caTask, enable))
      {
        // Resetting to the placeholder and reading again lets the task list show the new state;
        // for example, after enabling info messages the entry becomes the disable action.
        SelectedTask = Tasks[0];
        Update();
      }

      else _deviceVm.ShowMasterError(EC_T_CAUS_EN.eCAUSLIB_Diag_History_Failed_Write);
    }

    /// <summary>
    /// Passes false to the background read, so this path never touches the job monitor.
    /// </summary>
    public void Update()
    {
      if (_updateInProgress == true)
        return;

      _updateInProgress = true;

      ProgressDialogViewModelHelper.Show(_mainVm, LangMan[5934].Text,
        () =>
        {
          ReadItemsInBackground(new object[] { false });
        }, false);

      _updateInProgress = false;
    }

    /// <summary>
    /// Only slave-state changes for the active view trigger a read, and only while no progress
    /// operation is running.
    /// </summary>
    public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
    {
      if (code != NotificationCode.ESlaveStateChanged) return;

      // Not from this view or in progress of changing parameters/dictionaries
      if ((!_mainVm.IsActiveView(this)) || EcProgress.IsRunning()) return;

      // Ignore high frequency updates, because algorithm doesn't work for them
      if (!_deviceVm.Device.JobMon.IsStopped(_job, 5)) return;

      // The job is started before the read is scheduled with true, so the read path knows it must
      // stop the job when it finishes.
      _deviceVm.Device.JobMon.Start(_job);
      _deviceVm.Device.ScheduleAction(false, ReadItemsInBackground, new object[] { true });
    }

    /// <summary>
    /// paramList[0] says whether the job monitor was started for this read. When the read fails,
    /// the job is stopped here because UpdateItemsIfChanged is never scheduled.
    /// </summary>
    private void ReadItemsInBackground(object[] paramList)
    {
      var updateInProgress = (bool)paramList[0];

      // The history is created for the slave when one is given, otherwise for the device object.
      EcSlaveDiagHistory history = EcSlaveDiagHistory.Create(_slave ?? (object)_deviceVm.Device.Device);

      // Check whether the most current messages are available
      if (history.Read() == true)
      {
        _deviceVm.Device.ScheduleAction(true, UpdateItemsIfChanged, new object[] { updateInProgress, history });
      }
      else
      {
        // Stop monitoring if error occurred (it's already done in UpdateItemsIfChanged action)
        if (updateInProgress == true)
          _deviceVm.Device.JobMon.Stop(_job);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates an observable collection with one item for each entry
    /// in the history buffer. If the history is null, the returned list will be empty.
    /// </summary>
    public static ObservableCollection<DiagSlaveHistoryViewModelItem> CreateItems(
      [CanBeNull] DiagSlaveHistoryViewModel vm,
      EcSlaveDiagHistory history)
    {
      // The collection is never null; a null history yields an empty list.
      var items = new ObservableCollection<DiagSlaveHistoryViewModelItem>();

      if (history == null)
        return items;

      foreach (EcSlaveDiagHistory.Entry entry in history.Entries)
      {
        var item = new DiagSlaveHistoryViewModelItem();

        // Any entry type other than EInfo or EWarning gets the error icon and the "ERR" label.
        if (entry.Type == EcSlaveDiagHistory.EType.EInfo)
          item.Icon = EcIconManager.Instance["info.png"];

        else if (entry.Type == EcSlaveDiagHistory.EType.EWarning)
          item.Icon = EcIconManager.Instance["warn.png"];

        else
          item.Icon = EcIconManager.Instance["error.png"];

        if (entry.Type == EcSlaveDiagHistory.EType.EInfo)
          item.Type = "INF";

        else if (entry.Type == EcSlaveDiagHistory.EType.EWarning)
          item.Type = "WRN";

        else
          item.Type = "ERR";

        // MsgId is padded to three digits (7 becomes "007") and DiagCode is shown as eight hex
        // digits (0xABCD becomes "0x0000ABCD").
        item.MsgId = string.Format("{0:D3}", entry.MsgId);
        item.DiagCode = string.Format("0x{0:X8}", entry.DiagCode);
        item.Acknowledged = EcLanguageManager.Instance[entry.Acknowledged ? 20017 : 20018].Text;
        item.Time = EcLanguageManager.Instance[5936].Text;
        item.Message = entry.Message;

        // A zero time keeps the placeholder text from language entry 5936.
        if (entry.Time > 0UL)
        {
          // The raw time is divided by 1,000,000 and then added as milliseconds, so it counts
          // nanoseconds since 2000-01-01. For example, 1,500,000,000 gives 1500 ms. The
          // unspecified-kind date is treated as UTC by ToLocalTime and shown as local time.
          var timeSrc = (long)(entry.Time / 1000000);
          DateTime timeDst = new DateTime(2000, 1, 1, 0, 0, 0, 0).AddMilliseconds(timeSrc).ToLocalTime();
          item.Time = timeDst.ToString();
        }

        items.Add(item);
      }

      return items;
    }

    /// <summary>
    /// paramList holds the job flag and the history read by ReadItemsInBackground. Every return
    /// path stops the job when the flag is true.
    /// </summary>
    private void UpdateItemsIfChanged(object[] paramList)
    {
      // One of the conditions for switching from NC to OP state is calling this very method
      // in a PDO write event notification
      // We don't want to end up in a dead loop, accordingly via the parameter
      // we detect whether this method was called by ReadItemsInBackground
      var updateInProgress = (bool)paramList[0];

      var history = (EcSlaveDiagHistory)paramList[1];
      var items = CreateItems(this, history);

      if (items == null)
        return;

      ShowInfoMessages = history.ShowInfoMessages;
      ShowWarningMessages = history.ShowWarningMessages;
      ShowErrorMessages = history.ShowErrorMessages;
      ShowEmergencyMessages = history.ShowEmergencyMessages;

      // Mode is one of four language entries, chosen by buffer overrun and acknowledge mode.
      if (history.BufferOverrun == true)
        Mode = history.AcknowledgeMode ? LangMan[5913].Text : LangMan[5912].Text;

      else
        Mode = history.AcknowledgeMode ? LangMan[5911].Text : LangMan[5910].Text;

      #region Generate list of tasks

      // Each toggle offers the opposite of the current state; for example, ShowInfoMessages true
      // yields EDisableInfoMessages.
      var tasks = new List<Task>
      {
        new Task(EAction.ENone),
        new Task(history.ShowInfoMessages ?EAction.EDisableInfoMessages : EAction.EEnableInfoMessages),
        new Task(history.ShowWarningMessages ? EAction.EDisableWarningMessages : EAction.EEnableWarningMessages),
        new Task(history.ShowErrorMessages ? EAction.EDisableErrorMessages : EAction.EEnableErrorMessages)
      };

      // Slave-only features
      if (_slave != null)
      {
        tasks.Add(new Task(history.ShowEmergencyMessages ? EAction.EDisableEmergencyMessages : EAction.EEnableEmergencyMessages));
        tasks.Add(new Task(history.AcknowledgeMode ? EAction.EDisableAcknowledgeMode : EAction.EEnableAcknowledgeMode));
      }

      // In acknowledge mode, the clear entry becomes the acknowledged-only variant once
      // NewestAckMessage is above zero.
      if (history.AcknowledgeMode)
      {
        tasks.Add(new Task(EAction.EAcknowledgeAllMessages));
        tasks.Add(new Task(history.NewestAckMessage > 0 ? EAction.EClearAcknowledgedMessages : EAction.EClearAllMessages));
      }
      else
      {
        tasks.Add(new Task(EAction.EClearAllMessages));
      }

      #endregion

      #region Check whether list of tasks has changed

      // The lists are compared action by action. Replacing Tasks only on a change keeps the user's
      // current selection across periodic re-reads.
      bool tasksChanged = false;

      if ((Tasks == null) || (Tasks.Count != tasks.Count))
      {
        tasksChanged = true;
      }
      else if (Tasks.Where((t, i) => t.Action != tasks[i].Action).Any())
      {
        tasksChanged = true;
      }

      if (tasksChanged == true)
      {
        Tasks = tasks;
        SelectedTask = Tasks[0];
      }

      #endregion

      #region Check whether list of items has changed

      // The first time Update() is called
      if (_items == null)
      {
        // MessageCount is formatted from language entry 5927 with the item count and the history's
        // maximum.
        Items = items;
        MessageCount = string.Format(LangMan[5927].Text, items.Count, history.MaximumMessages);

        if (updateInProgress == true)
          _deviceVm.Device.JobMon.Stop(_job);

        return;
      }

      // Different size
      if (_items.Count != items.Count)
      {
        Items = items;
        MessageCount = string.Format(LangMan[5927].Text, items.Count, history.MaximumMessages);

        if (updateInProgress == true)
          _deviceVm.Device.JobMon.Stop(_job);

        return;
      }

      // Check whether items has changed
      foreach (var srcItem in _items)
      {
        // Each old item must match some new item on Time, Acknowledged and Message; MsgId,
        // DiagCode and Type are not compared.
        bool found = false;

        foreach (var dstItem in items)
        {
          if (srcItem.Time.Equals(dstItem.Time) &&
            srcItem.Acknowledged.Equals(dstItem.Acknowledged) &&
            srcItem.Message.Equals(dstItem.Message))
          {
            found = true;
            break;
          }
        }

        // Different item found => update full list
        if (found == false)
        {
          Items = items;
          MessageCount = string.Format(LangMan[5927].Text, items.Count, history.MaximumMessages);

          if (updateInProgress == true)
            _deviceVm.Device.JobMon.Stop(_job);

          return;
        }
      }

      #endregion

      // Update not necessary
      if (updateInProgress == true)
        _deviceVm.Device.JobMon.Stop(_job);
    }

    #endregion
  }

  // View model for subitems
  public class DiagSlaveHistoryViewModelItem
  {
    /// <summary>
    /// All values are display-ready, prepared by CreateItems.
    /// </summary>
    public BitmapImage Icon { get; set; }
    public string MsgId { get; set; }
    public string DiagCode { get; set; }
    public string Acknowledged { get; set; }
    public string Type { get; set; }
    public string Time { get; set; }
    public string Message { get; set; }
  }
}
