/*
 * Reads and writes one SoE element of a slave, addressed by channel Chn and IDN, through bindable
 * properties and two commands. Read asks for Size bytes and shows the result as text in
 * ValueToRead. Write converts ValueToWrite into bytes and clears the field on success. Both report
 * failures through the device view model's master error display. Reading is always enabled, while
 * writing is disabled during disposal or when the device is in capture file mode.
 */
using EcCore;
using EcEniEngine;
using EcViewModel.TreeVM;
using JetBrains.Annotations;

using Execute = System.Action;
using CanExecute = System.Predicate<object>;

namespace EcViewModel.ItemVM
{
  public class DiagSlaveSoeViewModel : ViewModelBase
  {
    private readonly DeviceViewModel _deviceVm;
    private readonly EcSlave _slave;

    private byte _chn;
    private uint _idn;
    /// <summary>
    /// Default length requested by Read; Write does not use it.
    /// </summary>
    private uint _size = 2;
    private string _valueToWrite;
    private string _valueToRead;
    private RelayCommand _readCommand;
    private RelayCommand _writeCommand;

    #region Properties

    [UsedImplicitly]
    public byte Chn
    {
      get { return _chn; }
      set
      {
        if (value == _chn) return;

        _chn = value;
        OnPropertyChanged("Chn");
      }
    }

    [UsedImplicitly]
    public uint Idn
    {
      get { return _idn; }
      set
      {
        if (value == _idn) return;

        _idn = value;
        OnPropertyChanged("Idn");
      }
    }

    [UsedImplicitly]
    public uint Size
    {
      get { return _size; }
      set
      {
        if (_size == value) return;

        _size = value;
        OnPropertyChanged("Size");
      }
    }

    [UsedImplicitly]
    public string ValueToWrite
    {
      get { return _valueToWrite; }
      set
      {
        if (_valueToWrite == value) return;

        _valueToWrite = value;
        OnPropertyChanged("ValueToWrite");
      }
    }

    [UsedImplicitly]
    public string ValueToRead
    {
      get { return _valueToRead; }
      set
      {
        if (_valueToRead == value) return;

        _valueToRead = value;
        OnPropertyChanged("ValueToRead");
      }
    }

    private bool CanRead
    {
      get { return true; }
    }

    private bool CanWrite
    {
      get { return !IsDisposing && _deviceVm.IsNotCaptureFileMode; }
    }

    #endregion

    public DiagSlaveSoeViewModel(DeviceViewModel deviceVm, EcSlave slave)
    {
      _deviceVm = deviceVm;
      _slave = slave;

      _chn = 0;
      _idn = 0;
    }

    [UsedImplicitly]
    public System.Windows.Input.ICommand ReadCommand
    {
      get
      {
        return _readCommand ?? (_readCommand = new RelayCommand(
          delegate(object param)
          {
            Read();
          },
          delegate(object param)
          {
            return CanRead;
          }));
      }
    }

    [UsedImplicitly]
    public System.Windows.Input.ICommand WriteCommand
    {
      get
      {
        return _writeCommand ?? (_writeCommand = new RelayCommand(
          delegate(object param)
          {
            Write();
          },
          delegate(object param)
          {
            return CanWrite;
          }));
      }
    }

    private void Read()
    {
      // Read SoE element
      EcSlaveDiagSoe soe = EcSlaveDiagSoe.Create(_slave);

      byte[] value;

      // A failed read leaves the previous ValueToRead unchanged.
      if (soe.Read(_chn, _idn, _size, out value) == true)
        ValueToRead = EcTypeConverter.ConvertByteArrayToString(value);

      else
        _deviceVm.ShowMasterError(EC_T_CAUS_EN.eCAUSLIB_Diag_SoE_Failed_Read);
    }

    private void Write()
    {
      // Write SoE element
      byte[] value = EcTypeConverter.ConvertStringToByteArray(ValueToWrite);

      // Input that does not convert aborts silently, with no error shown and the text kept.
      if (value == null)
        return;

      EcSlaveDiagSoe soe = EcSlaveDiagSoe.Create(_slave);

      // The element length comes from the converted bytes, not from Size.
      if (soe.Write(_chn, _idn, value) == true)
        ValueToWrite = string.Empty;

      else
        _deviceVm.ShowMasterError(EC_T_CAUS_EN.eCAUSLIB_Diag_SoE_Failed_Write);
    }
  }
}
