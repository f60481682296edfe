/*
 * Builds two trees of slave, PDO and variable items: the input side from slaves with input
 * variables, which act as copy sources, and the output side from slaves with output variables,
 * which act as destinations. It also builds a flat list of the device's existing slave-to-slave
 * copy links. Selecting an input item dims output items of a different bit length. Selecting any
 * item that carries a link selects the matching link row, and that row then selects both of its
 * endpoints. The apply and clear commands call ApplyLink or ClearLink on the device's
 * slave-to-slave data. Update rebuilds everything on refresh, on activation when a rebuild is
 * pending, and on slave add, remove or move notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EcCore;
using EcResources;
using EcViewModel.TreeVM;
using EcViewResources;
using JetBrains.Annotations;

namespace EcViewModel.ItemVM
{
  using BitmapImage = System.Windows.Media.Imaging.BitmapImage;

  public class CfgSlaveToSlaveCopyViewModel : ViewModelBase
  {
    /// <summary>
    /// Used as a slave node's image when the slave's ENI data has no icon bytes.
    /// </summary>
    protected static BitmapImage DefaultImg           = ViewModelSettings.ConfigDeviceIcon;
    /// <summary>
    /// LinkImage on every tree item picks between these two shared images, depending on whether the
    /// item has a link.
    /// </summary>
    public static   BitmapImage ConnectedImg          = EcIconManager.Instance["connect.png"];
    public static   BitmapImage DisconnectedImg       = EcIconManager.Instance["disconnect.png"];

    private readonly MainDialogViewModel     _mainDialogVm  ;
    private readonly DeviceViewModel         _deviceVm      ;

    private ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm> _slavesIn                 ;
    private CfgSlaveToSlaveCopyViewModelBaseVm                    _selectedItemIn           ;

    private ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm> _slavesOut                ;
    private CfgSlaveToSlaveCopyViewModelBaseVm                    _selectedItemOut          ;

    private ObservableCollection<CfgSlaveToSlaveViewModelLink>    _links                    ;
    private CfgSlaveToSlaveViewModelLink                          _selectedLink             ;

    /// <summary>
    /// Starts true so the first OnActivation builds the trees; it is set true again when a slave
    /// notification arrives while this view is not active.
    /// </summary>
    private bool                                                  _isRefreshPending       = true;

    private RelayCommand                                          _applySlaveLinkCommand    ;
    private RelayCommand                                          _clearSlaveLinkCommand    ;


    public CfgSlaveToSlaveCopyViewModel([NotNull] MainDialogViewModel mainDialogVm, [NotNull] DeviceViewModel deviceVm)
    {
      _mainDialogVm       = mainDialogVm    ;
      _deviceVm           = deviceVm        ;

      SelectionHelperInputs  = new TreeSelectionHelper();
      SelectionHelperOutputs = new TreeSelectionHelper();
    }

    public TreeSelectionHelper  SelectionHelperInputs    { get; private set; }
    public TreeSelectionHelper  SelectionHelperOutputs   { get; private set; }

    public ICommand ApplySlaveLinkCommand
    {
      get
      {
        // Created lazily and cached. While disposing, null is stored, so the next read tries again
        // instead of keeping a dead command.
        return _applySlaveLinkCommand ?? (_applySlaveLinkCommand = !IsDisposing ? new RelayCommand(param => { this.ApplySlaveLink(); }, param => this.CanApplyLinkSlave) : null);
      }
    }

    public ICommand ClearSlaveLinkCommand
    {
      get
      {
        return _clearSlaveLinkCommand ?? (_clearSlaveLinkCommand = !IsDisposing ? new RelayCommand(param => { this.ClearSlaveLink(); }, param => this.CanClearSlaveLink) : null);
      }
    }

    #region "Properties"

    public ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm> SlavesIn
    {
      get { return _slavesIn; }
      set
      {
        // The reference check keeps property-changed events from firing when the same collection
        // is assigned again.
        if (_slavesIn == value)   return;
        {
          _slavesIn = value;
          OnPropertyChanged("SlavesIn");
        }
      }
    }

    public ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm> SlavesOut
    {
      get { return _slavesOut; }
      set
      {
        if (_slavesOut == value)   return;
        {
          _slavesOut = value;
          OnPropertyChanged("SlavesOut");
        }
      }
    }

    public CfgSlaveToSlaveCopyViewModelBaseVm SelectedItemIn
    {
      get { return _selectedItemIn; }
      set
      {
        // The equality guard also stops the mutual recursion between this setter, SelectedLink and
        // OnSelectLink once the selection settles.
        if (_selectedItemIn == value)   return;
        {
          _selectedItemIn = value;
          OnPropertyChanged("SelectedItemIn");

          // Dimming depends only on the input-side selection, so only this setter recalculates
          // opacity on the output tree.
          UpdateOpacity();

          // Choosing an already linked item jumps to its link row, which can also change
          // SelectedItemOut.
          if (_selectedItemIn != null && _selectedItemIn.Link != null)
          {
            OnSelectLink(_selectedItemIn.Link);
          }
        }
      }
    }

    public CfgSlaveToSlaveCopyViewModelBaseVm SelectedItemOut
    {
      get { return _selectedItemOut; }
      set
      {
        if (_selectedItemOut == value)   return;
        {
          _selectedItemOut = value;
          OnPropertyChanged("SelectedItemOut");

          // The output item's Link is the same CopyLink object as its source item's, so
          // OnSelectLink finds the row through the input side.
          if (_selectedItemOut != null && _selectedItemOut.Link != null)
          {
            OnSelectLink(_selectedItemOut.Link);
          }
        }
      }
    }

    #endregion

    #region "Commands properties"

    private bool CanApplyLinkSlave
    {
      get
      {
        if (IsDisposing)   return false;

        if (SelectedItemIn == null || SelectedItemOut == null)   return false;

        // Slave nodes report 0 bits and are never connectable, so only PDO or variable pairs pass.
        // Mixed pairs are allowed: a 16-bit input PDO and a 16-bit output variable qualify.
        if (SelectedItemIn.BitLen() != SelectedItemOut.BitLen())   return false;

        // Each side must be free of links, including, for a PDO, every variable inside it.
        if (!SelectedItemIn.IsConnectable() || !SelectedItemOut.IsConnectable())   return false;

        return true;
      }
    }

    private bool CanClearSlaveLink
    {
      get
      {
        if (IsDisposing)   return false;

        // Enabled when either side holds a link that is not read-only.
        return (SelectedItemIn != null && SelectedItemIn.IsDisconnectable()) || (SelectedItemOut != null && SelectedItemOut.IsDisconnectable());
      }
    }

    #endregion

    public ObservableCollection<CfgSlaveToSlaveViewModelLink> Links
    {
      get { return _links; }
      set
      {
        if (_links != value)
        {
          _links = value;
          OnPropertyChanged("Links");
        }
      }
    }

    public CfgSlaveToSlaveViewModelLink SelectedLink
    {
      get { return _selectedLink; }
      set
      {
        if (_selectedLink != value)
        {
          _selectedLink = value;
          OnPropertyChanged("SelectedLink");

          // The row's input-side item can be null when FillLink found no tree node for the source,
          // and then no selection follows.
          if (SelectedLink != null && SelectedLink.SelectedItemIn != null)
          {
            OnSelectLink(SelectedLink.SelectedItemIn.Link);
          }
        }
      }
    }

    /// <summary>
    /// Reads slave, bit offset, bit size and PDO index for both selected items and hands them to
    /// the device data. It does nothing when either item is a slave node or the sizes differ.
    /// </summary>
    public void ApplySlaveLink()
    {
      EcSlave     slaveIn;
      uint        offsetIn;
      uint        sizeIn;
      uint?       pdoIndexIn;

      if (!GetSelectedItemData(SelectedItemIn, out slaveIn, out offsetIn, out sizeIn, out pdoIndexIn))   return;

      EcSlave     slaveOut;
      uint        offsetOut;
      uint        sizeOut;
      uint?       pdoIndexOut;

      if (!GetSelectedItemData(SelectedItemOut, out slaveOut, out offsetOut, out sizeOut, out pdoIndexOut))   return;

      // Sizes are compared again here, so a direct call without the command check still cannot
      // pair unequal widths.
      if (sizeIn != sizeOut)   return;

      _deviceVm.Device.Device.SlaveToSlaveData.ApplyLink(slaveIn,  slaveOut, offsetIn, offsetOut, pdoIndexIn, pdoIndexOut, sizeIn, false, false);
    }

    /// <summary>
    /// Maps a tree item to link coordinates. A PDO gives its computed PDO offset, its BitLen and
    /// its index. A variable gives its own offset and size with a null PDO index. A slave node, or
    /// null, returns false.
    /// </summary>
    public bool GetSelectedItemData(CfgSlaveToSlaveCopyViewModelBaseVm item, out EcSlave slave, out uint offset, out uint size, out uint? pdoIndex)
    {
      // Outputs are reset first so a false return leaves defined values.
      slave    = null;
      offset   = 0  ;
      size     = 0  ;
      pdoIndex = null;

      var asPdo = item as CfgSlaveToSlaveViewModelPdoVm;

      if (asPdo != null)
      {
        slave      = asPdo.Slave;
        offset     = asPdo.Slave.VariablesData.CalculatePdoOffset(asPdo.Pdo);
        size       = asPdo.Pdo.BitLen;
        pdoIndex   = asPdo.Pdo.Index;

        return true;
      }

      var asVariable = item as CfgSlaveToSlaveViewModelVariableVm;

      if (asVariable != null)
      {
        slave    = asVariable.Variable.Slave;
        offset   = asVariable.Variable.Offset;
        size     = asVariable.Variable.Size;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Acts only when an input-side item is selected; the overload then checks both sides.
    /// </summary>
    public void ClearSlaveLink()
    {
      if (SelectedItemIn == null)   return;

      ClearSlaveLink(SelectedItemIn);
    }

    #region "IParentViewModel"

    public override void OnActivation()
    {
      base.OnActivation();

      // The flag is cleared before Update; Update clears it again at its end.
      if (_isRefreshPending)
      {
        _isRefreshPending = false;
        Update();
      }
    }

    public override void OnRefresh()
    {
      Update();
    }

    public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
    {
      switch (code)
      {
      case NotificationCode.EOnAddSlave:       // Fall through
      case NotificationCode.EOnRemoveSlave:     // Fall through
      case NotificationCode.EOnMoveSlave:
      {
        // Only rebuilds while this view is shown; otherwise it defers the rebuild to the next
        // activation.
        if (_mainDialogVm != null && _mainDialogVm.IsActiveView(this))
        {
          Update();
        }
        else
        {
          _isRefreshPending = true;
        }
        break;
      }
      }
    }

    #endregion

    /// <summary>
    /// Checks the input PDO, the output PDO, the input variable and the output variable in that
    /// order. It clears the first link it finds and returns, so one call removes at most one link.
    /// </summary>
    public void ClearSlaveLink(CfgSlaveToSlaveCopyViewModelBaseVm src)
    {
      {
        var asPdoIn = SelectedItemIn as CfgSlaveToSlaveViewModelPdoVm;

        if (asPdoIn != null && asPdoIn.Link != null)
        {
          _deviceVm.Device.Device.SlaveToSlaveData.ClearLink(asPdoIn.Link);
          return;
        }
      }
      {
        var asPdoOut = SelectedItemOut as CfgSlaveToSlaveViewModelPdoVm;

        if (asPdoOut != null && asPdoOut.Link != null)
        {
          _deviceVm.Device.Device.SlaveToSlaveData.ClearLink(asPdoOut.Link);
          return;
        }
      }
      {
        var asVariableIn = SelectedItemIn as CfgSlaveToSlaveViewModelVariableVm;

        if (asVariableIn != null && asVariableIn.Link != null)
        {
          _deviceVm.Device.Device.SlaveToSlaveData.ClearLink(asVariableIn.Link);
          return;
        }
      }
      {
        var asVariableOut = SelectedItemOut as CfgSlaveToSlaveViewModelVariableVm;

        if (asVariableOut != null && asVariableOut.Link != null)
        {
          _deviceVm.Device.Device.SlaveToSlaveData.ClearLink(asVariableOut.Link);
          return;
        }
      }
    }

    /// <summary>
    /// Returns without changes when the device is null. The trees are rebuilt before the links
    /// because FillLink looks up tree nodes in SlavesIn and SlavesOut.
    /// </summary>
    private void Update()
    {
      var device = _deviceVm.Device.Device;

      if (device == null)   return;

      var newSlavesIn  = CreateItems(true);
      var newSlavesOut = CreateItems(false);

      // The collection and selection are replaced only when the selection helper's Update returns
      // true, and the selection is then taken from the helper.
      if (SelectionHelperInputs.Update(SlavesIn, newSlavesIn, (TreeSelectionHelper.IItem) SelectedItemIn))
      {
        SlavesIn         = newSlavesIn;
        SelectedItemIn   = (CfgSlaveToSlaveCopyViewModelBaseVm) SelectionHelperInputs.SelectedItem;
      }

      if (SelectionHelperOutputs.Update(SlavesOut, newSlavesOut, (TreeSelectionHelper.IItem) SelectedItemOut))
      {
        SlavesOut        = newSlavesOut;
        SelectedItemOut  = (CfgSlaveToSlaveCopyViewModelBaseVm) SelectionHelperOutputs.SelectedItem;
      }

      var links = new ObservableCollection<CfgSlaveToSlaveViewModelLink>();

      // Each CopyLink is resolved to current slaves by UniqueId. Links whose source or destination
      // slave is no longer in device.Slaves get no row.
      foreach (var copyLink in device.SlaveToSlaveData.CopyLinks)
      {
        var srcSlave = device.Slaves.FirstOrDefault(s => s.UniqueId == copyLink.Src.UniqueId);
        if (srcSlave == null)   continue;

        var dstSlave = device.Slaves.FirstOrDefault(s => s.UniqueId == copyLink.Dst.UniqueId);
        if (dstSlave == null)   continue;

        var vmLink = new CfgSlaveToSlaveViewModelLink()
        {
          BitSize      = copyLink.BitSize,
          InOutConnect = " >> ",
        };

        FillLink(srcSlave, copyLink.Src, vmLink,  true);
        FillLink(dstSlave, copyLink.Dst, vmLink, false);

        links.Add(vmLink);
      }

      Links             = links;

      // Any refresh request that came in counts as handled once the lists are rebuilt.
      _isRefreshPending = false;
    }

    /// <summary>
    /// Fills either the input or the output half of a link row, depending on isSrc. If no matching
    /// PDO or variable is found, that half keeps its null name, offset and item.
    /// </summary>
    private void FillLink(EcSlave srcSlave, EcDeviceCfgSlaveToSlave.CopyLinkEntry src, CfgSlaveToSlaveViewModelLink vmLink, bool isSrc)
    {
      if (src.PdoIndex != null)
      {
        // PDO
        var pdo = srcSlave.PdosData.Pdos.FirstOrDefault(p => p.IsOutput != isSrc && p.Index == src.PdoIndex);
        if (pdo == null)   return;

        var offset = srcSlave.Device.SlaveToSlaveData.CalcAbsoluteBitOffset(src, isSrc);

        if (isSrc)
        {
          vmLink.InputName   = srcSlave.Name + "." + pdo.Name;
          // The absolute bit offset is shown as byte.bit, right-aligned to width 10. For example,
          // 83 gives 10 and 3, so "        10.3".
          vmLink.InputOffset = string.Format("{0,10}.{1:0}", offset / 8, offset % 8);
          vmLink.SelectedItemIn = FindItem(SlavesIn , srcSlave, pdo, null);
        }
        else
        {
          vmLink.OutputName   = srcSlave.Name + "." + pdo.Name;
          vmLink.OutputOffset = string.Format("{0,10}.{1:0}", offset / 8, offset % 8);
          vmLink.SelectedItemOut = FindItem(SlavesOut, srcSlave, pdo, null);
        }
      }
      else
      {
        var offset = srcSlave.Device.SlaveToSlaveData.CalcAbsoluteBitOffset(src, isSrc);

        // Variables are matched by direction and by their own offset against the entry's
        // BitOffset, not against the absolute offset calculated above.
        var variable = srcSlave.VariablesData.Variables.FirstOrDefault(v => v.IsInput == isSrc && v.Offset == src.BitOffset);
        if (variable == null)   return;

        if (isSrc)
        {
          vmLink.InputName    = variable.FullName;
          vmLink.InputOffset  = string.Format("{0,10}.{1:0}", offset / 8, offset % 8);
          vmLink.SelectedItemIn = FindItem(SlavesIn , srcSlave, null, variable);
        }
        else
        {
          vmLink.OutputName   = variable.FullName;
          vmLink.OutputOffset = string.Format("{0,10}.{1:0}", offset / 8, offset % 8);
          vmLink.SelectedItemOut = FindItem(SlavesOut, srcSlave, null, variable);
        }
      }
    }

    /// <summary>
    /// Collapses every slave node and its PDO nodes. Variable nodes are left as they are.
    /// </summary>
    private void CollapseAll(IEnumerable<CfgSlaveToSlaveViewModelSlaveVm> items)
    {
      foreach (var slave in items)
      {
        foreach (var pdo in slave.Pdos)
        {
          pdo.IsExpanded = false;
        }
        slave.IsExpanded = false;
      }
    }

    /// <summary>
    /// Only the first slave node whose Slave matches is searched, because the loop breaks after it.
    /// A PDO is matched by reference. A variable is searched only under the PDO node whose Pdo
    /// equals variable.Pdo. The result is null when nothing matches or both pdo and variable are
    /// null.
    /// </summary>
    private CfgSlaveToSlaveCopyViewModelBaseVm FindItem(IEnumerable<CfgSlaveToSlaveViewModelSlaveVm> items, EcSlave slave, EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgVariables.Variable variable)
    {
      foreach (var s in items)
      {
        if (s.Slave != slave)   continue;

        if (pdo != null)
        {
          foreach (var p in s.Pdos)
          {
            if (p.Pdo == pdo)   return p;
          }
        }

        if (variable != null)
        {
          foreach (var p in s.Pdos)
          {
            if (p.Pdo != variable.Pdo)   continue;

            foreach (var vm in p.Variables)
            {
              if (vm.Variable == variable)   return vm;
            }

            break;
          }
        }
        break;
      }
      return null;
    }

    /// <summary>
    /// Builds one tree for a direction. isInput chooses input or output PDOs and variables, and
    /// also decides whether links are matched by their source or destination entry.
    /// </summary>
    private ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm> CreateItems(bool isInput)
    {
      var result = new ObservableCollection<CfgSlaveToSlaveViewModelSlaveVm>();

      foreach (var slave in _deviceVm.Device.Device.Slaves)
      {
        // Slaves with no variable of this direction get no node at all.
        if (!slave.VariablesData.Variables.Any(v => v.IsInput == isInput))  continue;

        var img = slave.EniSlave.IconAsBytes != null ? EcUtility.ArrayToImage(slave.EniSlave.IconAsBytes) : DefaultImg;

        var slaveVm = new CfgSlaveToSlaveViewModelSlaveVm()
        {
          Parent = this,
          Slave  = slave,
          Name   = slave.Name,
          Image  = img,
        };

        foreach (var pdo in (isInput ? slave.PdosData.InputPdos : slave.PdosData.OutputPdos))
        {
          // PDOs without an Sm are left out of the tree.
          if (pdo.Sm == null)   continue;

          var pdoVm = new CfgSlaveToSlaveViewModelPdoVm()
          {
            Parent     = slaveVm,
            Slave      = slave,
            Pdo        = pdo,
            Name       = string.Format("{0} [{1} Bits]", pdo.Name, pdo.BitLen),
            Variables  = new ObservableCollection<CfgSlaveToSlaveViewModelVariableVm>(),
            Link       = GetLink(isInput, slave, slave.VariablesData.CalculatePdoOffset(pdo), pdo.Index),
          };

          slaveVm.Pdos.Add(pdoVm);

          // For each PDO, the whole variable list of the slave is scanned and filtered by
          // reference to that PDO.
          foreach (var variable in slave.VariablesData.Variables)
          {
            if (variable.Pdo != pdo)   continue;

            // Variables with a null or empty name are shown as "---".
            var variableName = string.IsNullOrEmpty(variable.Name) ? "---" : variable.Name;

            var variableVm = new CfgSlaveToSlaveViewModelVariableVm
            {
              Parent   = pdoVm,
              Variable = variable,
              Name     = string.Format("{0} [{1} Bits]", variableName, variable.Size),
              Link     = GetLink(isInput, slave, variable.Offset, null),
            };

            pdoVm.Variables.Add(variableVm);
          }
        }

        result.Add(slaveVm);
      }

      return result;
    }

    /// <summary>
    /// Returns the first copy link whose source entry (isSrc) or destination entry matches the
    /// slave's UniqueId and the bit offset. A PDO lookup also needs an equal PDO index, and a
    /// variable lookup needs a null index. This keeps a PDO link at offset 0 apart from a variable
    /// link at offset 0.
    /// </summary>
    private EcDeviceCfgSlaveToSlave.CopyLink GetLink(bool isSrc, EcSlave slave, uint offset, uint? pdoIndex)
    {
      foreach (var link in _deviceVm.Device.Device.SlaveToSlaveData.CopyLinks)
      {
        var linkEntry = isSrc ? link.Src : link.Dst;

        if (linkEntry.UniqueId != slave.UniqueId)   continue;
        if (linkEntry.BitOffset != offset)          continue;

        if (pdoIndex != null)
        {
          if (linkEntry.PdoIndex == null)          continue;
          if (pdoIndex.Value != linkEntry.PdoIndex.Value)   continue;
        }
        else
        {
          if (linkEntry.PdoIndex != null)   continue;
        }

        return link;
      }

      return null;
    }

    /// <summary>
    /// Dims output items whose bit length differs from a connectable input selection, to 0.25. All
    /// other output items are reset to 1. For example, with a free 32-bit input PDO selected,
    /// 16-bit output PDOs fade and 32-bit ones stay fully opaque.
    /// </summary>
    private void UpdateOpacity()
    {
      {
        var selectedPdo = _selectedItemIn as CfgSlaveToSlaveViewModelPdoVm;

        foreach (var slave__ in SlavesOut)
        {
          foreach (var pdo__ in slave__.Pdos)
          {
            // A linked or non-PDO input selection makes this false, so all output PDOs return to
            // full opacity.
            pdo__.Opacity = selectedPdo != null && selectedPdo.IsConnectable() && selectedPdo.Pdo.BitLen != pdo__.Pdo.BitLen
              ? 0.25
              : 1;
          }
        }
      }

      {
        var selectedVar = _selectedItemIn as CfgSlaveToSlaveViewModelVariableVm;

        foreach (var slave__ in SlavesOut)
        {
          foreach (var pdo__ in slave__.Pdos)
          {
            foreach (var var__ in pdo__.Variables)
            {
              var__.Opacity = selectedVar != null && selectedVar.IsConnectable() && selectedVar.Variable.Size != var__.Variable.Size
                ? 0.25
                : 1;
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds the row whose input item carries this CopyLink, selects it, and moves either side's
    /// selection to that row's endpoints. Each tree is collapsed first, but only if its selection
    /// actually changes.
    /// </summary>
    private void OnSelectLink(EcDeviceCfgSlaveToSlave.CopyLink selectedLink)
    {
      // Rows without an input-side item can never be found here.
      var link = Links.FirstOrDefault(l => l.SelectedItemIn != null && l.SelectedItemIn.Link == selectedLink);
      if (link == null)   return;

      SelectedLink = link;

      if (SelectedItemIn != SelectedLink.SelectedItemIn)
      {
        CollapseAll(SlavesIn);
        SelectedItemIn = SelectedLink.SelectedItemIn;
      }

      if (SelectedItemOut != SelectedLink.SelectedItemOut)
      {
        CollapseAll(SlavesOut);
        SelectedItemOut = SelectedLink.SelectedItemOut;
      }
    }
  }

  /// <summary>
  /// Top-level tree node for one slave. Its children are the PDO nodes that CreateItems fills in.
  /// </summary>
  public class CfgSlaveToSlaveViewModelSlaveVm : CfgSlaveToSlaveCopyViewModelBaseVm, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
  {
    public EcSlave                                     Slave    { get; set; }
    public ObservableCollection<CfgSlaveToSlaveViewModelPdoVm> Pdos { get; private set; }

    public CfgSlaveToSlaveViewModelSlaveVm()
    {
      Pdos = new ObservableCollection<CfgSlaveToSlaveViewModelPdoVm>();
    }

    public string ToListSelectionItem()
    {
      // Formats the slave address to 4 digits. Address 5 gives "0005".
      return string.Format("{0:D4}", Slave.Address);
    }

    public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
    {
    }

    public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
    {
      return Pdos;
    }
  }

  /// <summary>
  /// Middle tree node for one PDO. Its Parent is the slave node and its children are its variable
  /// nodes.
  /// </summary>
  public class CfgSlaveToSlaveViewModelPdoVm : CfgSlaveToSlaveCopyViewModelBaseVm, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
  {
    public EcSlaveCfgVariables.Variable                        Variable     { get; set; }
    public EcSlave                                             Slave        { get; set; }
    public EcSlaveCfgPdo.Pdo                                   Pdo          { get; set; }
    public ObservableCollection<CfgSlaveToSlaveViewModelVariableVm> Variables    { get; set; }

    /// <summary>
    /// Set by UpdateOpacity on the output tree to 0.25 or 1.
    /// </summary>
    private double _opacity = 1;
    public double Opacity
    {
      get { return _opacity; }
      set
      {
        if (_opacity == value)   return;
        {
          _opacity = value;
          OnPropertyChanged("Opacity");
        }
      }
    }

    public CfgSlaveToSlaveViewModelPdoVm()
    {
      Variables = new ObservableCollection<CfgSlaveToSlaveViewModelVariableVm>();
    }

    public override uint BitLen()
    {
      return Pdo.BitLen;
    }

    public override bool IsConnectable()
    {
      // A PDO counts as free only when neither it nor any of its variables is linked, so partly
      // linked PDOs cannot be linked as a whole.
      if (Link != null)   return false;

      return Variables.All(v => v.Link == null);
    }

    public override bool IsDisconnectable()
    {
      // Read-only links keep their endpoints linked and block clearing.
      return Link != null && !Link.IsReadOnly;
    }

    public string ToListSelectionItem()
    {
      // Address 5 with index 0x1A00 gives "0005-0x1A00", with the hex in uppercase.
      return string.Format("{0:D4}-0x{1:X4}", Slave.Address, Pdo.Index);
    }

    public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
    {
    }

    public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
    {
      return Variables;
    }
  }

  /// <summary>
  /// Leaf tree node for one PDO variable. Its Parent is the PDO node it was created under.
  /// </summary>
  public class CfgSlaveToSlaveViewModelVariableVm : CfgSlaveToSlaveCopyViewModelBaseVm, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
  {
    public EcSlaveCfgVariables.Variable                        Variable     { get; set; }

    private double _opacity = 1;
    public double Opacity
    {
      get { return _opacity; }
      set
      {
        if (_opacity == value)   return;
        {
          _opacity = value;
          OnPropertyChanged("Opacity");
        }
      }
    }

    public override uint BitLen()
    {
      return Variable.Size;
    }

    public override bool IsConnectable()
    {
      // The cast relies on CreateItems always setting Parent to a PDO node. A variable is blocked
      // when either the variable or its whole PDO is linked.
      return ((CfgSlaveToSlaveViewModelPdoVm) Parent).Link == null && Link == null;
    }

    public override bool IsDisconnectable()
    {
      return Link != null && !Link.IsReadOnly;
    }

    public string ToListSelectionItem()
    {
      // Uses the variable's offset to 4 digits. Offset 16 gives "0016".
      return string.Format("{0:D4}", Variable.Offset);
    }

    public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
    {
    }

    public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
    {
      // A variable node has no tree children.
      return null;
    }
  }

  /// <summary>
  /// One row of the link list, filled once by Update and FillLink. Its auto-properties raise no
  /// change notifications, so rows are replaced rather than edited.
  /// </summary>
  public class CfgSlaveToSlaveViewModelLink : ViewModelBase
  {
    public string         InputName            { get; set; }
    public string         InputOffset          { get; set; }
    public string         OutputName           { get; set; }
    public string         OutputOffset         { get; set; }
    /// <summary>
    /// Update sets this to " &gt;&gt; " as the visual separator between source and destination.
    /// </summary>
    public string         InOutConnect         { get; set; }
    public uint           BitSize              { get; set; }
    public CfgSlaveToSlaveCopyViewModelBaseVm SelectedItemIn  { get; set; }
    public CfgSlaveToSlaveCopyViewModelBaseVm SelectedItemOut { get; set; }
  }

  public class CfgSlaveToSlaveCopyViewModelBaseVm : ViewModelBase
  {
    /// <summary>
    /// Holds the view model for slave nodes, the slave node for PDO nodes, and the PDO node for
    /// variable nodes.
    /// </summary>
    public object    Parent      { get; set; }
    public BitmapImage Image       { get; set; }
    public string    Name        { get; set; }
    /// <summary>
    /// Set at build time by GetLink. Changing it raises nothing, and LinkImage depends on it, so
    /// link state is refreshed by rebuilding the trees in Update.
    /// </summary>
    public EcDeviceCfgSlaveToSlave.CopyLink Link { get; set; }

    private bool _isExpanded;
    public bool IsExpanded
    {
      get { return _isExpanded; }
      set
      {
        if (_isExpanded == value)   return;
        {
          _isExpanded = value;
          OnPropertyChanged("IsExpanded");
        }
      }
    }
    
    /// <summary>
    /// Each item gets its own black brush by default.
    /// </summary>
    private System.Windows.Media.Brush _textColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
    public System.Windows.Media.Brush TextColor
    {
      get { return _textColor; }
      set
      {
        if (Equals(_textColor, value))   return;
        {
          _textColor = value;
          OnPropertyChanged("TextColor");
        }
      }
    }

    public BitmapImage LinkImage
    {
      get
      {
        return Link == null
               ? CfgSlaveToSlaveCopyViewModel.DisconnectedImg
               : CfgSlaveToSlaveCopyViewModel.ConnectedImg;
      }
    }

    /// <summary>
    /// Slave nodes keep these defaults: 0 bits, never connectable or disconnectable.
    /// </summary>
    public virtual uint BitLen()
    {
      return 0;
    }

    public virtual bool IsConnectable()
    {
      return false;
    }

    public virtual bool IsDisconnectable()
    {
      return false;
    }
  }
}
