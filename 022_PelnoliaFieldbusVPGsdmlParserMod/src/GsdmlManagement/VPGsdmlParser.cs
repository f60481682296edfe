using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
  /// <summary>
  /// Caches parsed GSDML files by file name and resolves device access points in them.
  /// </summary>
  internal class VPGsdmlParser
  {
    private List<VPGsdmlFile> _gsdmlFileContainer;
    private readonly VPGsdmlFileManager _ownerManager;

    public VPGsdmlParser(VPGsdmlFileManager gsdmlFileManager)
    {
      _ownerManager = gsdmlFileManager;
    }

    // All loaded files.
    public IEnumerable<VPGsdmlFile> AllGsdmlFiles
    {
      // Null until Clear or a load call creates the list.
      get { return _gsdmlFileContainer; }
    }

    /// <summary>
    ///   Clears the internal list of GSDML-Files
    /// </summary>
    public void Clear()
    {
      _gsdmlFileContainer = new List<VPGsdmlFile>();
    }

    /// <summary>
    ///   Returns the access point within the GSDML-file that matches the order number.
    /// </summary>
    /// <param name="relativeFilePath">The relative file path witin the process folder.</param>
    /// <param name="orderNumberOfDevice"></param>
    /// <param name="loadImplicity"></param>
    /// <returns>The device access point item or NULL.</returns>
    public VPDeviceAccessPointItem GetAccessPointItem(string relativeFilePath, string orderNumberOfDevice = null,
      bool loadImplicity = false)
    {
      var gsFile = ExistsGsdmlFile(relativeFilePath, true, orderNumberOfDevice);
      if (gsFile == null)
      {
        return null;
      }

      // Exact order number match; with a null order number, only access points whose order number
      // is null match.
      return gsFile.Devices.FirstOrDefault(accPointItem => accPointItem.ModulInfo.OrderNumber == orderNumberOfDevice);
    }

    public VPDeviceAccessPointItem GetAccessPointItemWithDapId(string relativeFilePath, string dapId,
      string orderNumberOfDevice = null, bool loadImplicity = false)
    {
      var gsFile = ExistsGsdmlFile(relativeFilePath, true, orderNumberOfDevice);
      if (orderNumberOfDevice == null)
      {
        if (gsFile == null)
        {
          return null;
        }

        // Without an order number, the access point is found by its id alone.
        return gsFile.Devices.FirstOrDefault(accPointItem => accPointItem.Id == dapId);
      }

      if (gsFile == null)
      {
        return null;
      }

      // Matches case-insensitively when the requested order number contains the access point's
      // order number, so a longer variant number still finds its base entry.
      return gsFile.Devices.FirstOrDefault(accPointItem =>
        accPointItem.ModulInfo.OrderNumber != null
        && orderNumberOfDevice.ToLower().Contains(accPointItem.ModulInfo.OrderNumber.ToLower())
        && accPointItem.Id == dapId);
    }

    /// <summary>
    ///   Check if the file exists within the processing folder. If not load it otionally implicitly.
    /// </summary>
    /// <param name="relativeFilePath">The relative file path witin the process folder.</param>
    /// <param name="loadImplicity"></param>
    /// <param name="orderNumberOfDevice"></param>
    /// <returns>Content of the GSD-Xml-file or NULL.</returns>
    public VPGsdmlFile ExistsGsdmlFile(string relativeFilePath, bool loadImplicity = false, string orderNumberOfDevice = null)
    {
      VPGsdmlFile foundFile = null;
      if (_gsdmlFileContainer != null)
      {
        // A cached file counts as found only when an order number is given and one of its access
        // points matches it exactly; otherwise the method falls through to loading.
        foundFile = _gsdmlFileContainer.FirstOrDefault(file => file.FileName == relativeFilePath);
        if (foundFile != null)
        {
          if (!string.IsNullOrEmpty(orderNumberOfDevice) &&
              foundFile.Devices.Any(accPointItem => accPointItem.ModulInfo.OrderNumber == orderNumberOfDevice))
            return foundFile;
        }
      }

      if (loadImplicity)
      {
        LoadGsdmlFile(relativeFilePath);
        // Recurses with loading off, so it runs at most one level deep.
        return ExistsGsdmlFile(relativeFilePath, false, orderNumberOfDevice);
      }

      // Can return a cached file even when the order number did not match, if loading is off.
      return foundFile;
    }

    /// <summary>
    ///   Load a file from process storage.
    /// </summary>
    /// <param name="filePath">The full path of the file including the file name with extension.</param>
    /// <returns>A FileHandler instance or null.</returns>
    public VPGsdmlFile LoadGsdmlFile(string filePath)
    {
      if (_gsdmlFileContainer == null)
      {
        _gsdmlFileContainer = new List<VPGsdmlFile>();
      }

      // Loading is off here, so without an order number this returns the cached file or null and
      // never recurses.
      var foundFile = ExistsGsdmlFile(filePath);
      if (foundFile != null)
      {
        return foundFile;
      }

      VPCatalogProfiler.Instance.LoadObjectStart(this, $"Load {filePath} ...");
      // Check if the routed path exists.
      if (File.Exists(filePath) == false)
      {
        // Check if the operating system has a different name for it.
        var mappedPath = _ownerManager.CacheEntries.FirstOrDefault(c => c.File == filePath);
        if (mappedPath != null)
        {
          // Retries under the GSDML folder using the name from the cache entry.
          filePath = Path.Combine(_ownerManager.GsdmlPath, mappedPath.File);
        }
      }

      if (File.Exists(filePath))
      {
        foundFile = new VPGsdmlFile(filePath);
        foundFile.Parse();
        // Files from disk are added without an IsValid check; Parse stops early if the document
        // has no root.
        _gsdmlFileContainer.Add(foundFile);
        VPCatalogProfiler.Instance.LoadObjectEnd(this, $"Load {filePath} ...");
        return foundFile;
      }

      // The last ressort: Redirect the search to the internal GSDML-file directory.
      var xdoc = VPFileManager.Instance.LoadXDocument("InternalGsdmlFiles/" + filePath, Assembly.GetExecutingAssembly());
      if (xdoc != null)
      {
        foundFile = new VPGsdmlFile(xdoc, filePath);
        if (foundFile.IsValid)
        {
          foundFile.Parse();
          _gsdmlFileContainer.Add(foundFile);
          VPCatalogProfiler.Instance.LoadObjectEnd(this, $"Load {filePath} ...");
          return foundFile;
        }
      }

      VPCatalogProfiler.Instance.LoadObjectEnd(this, $"Load {filePath} ...");

      return null;
    }
    /// <summary>
    /// Same as the file-based overload, but uses an already loaded document and never reads from
    /// disk.
    /// </summary>
    public VPGsdmlFile LoadGsdmlFile(XDocument xdoc,string filePath)
    {
      if (_gsdmlFileContainer == null)
      {
        _gsdmlFileContainer = new List<VPGsdmlFile>();
      }

      var foundFile = ExistsGsdmlFile(filePath);
      if (foundFile != null)
      {
        return foundFile;
      }

      VPCatalogProfiler.Instance.LoadObjectStart(this, $"Load {filePath} ...");
             
      if (xdoc != null)
      {
        foundFile = new VPGsdmlFile(xdoc, filePath);
        if (foundFile.IsValid)
        {
          foundFile.Parse();
          _gsdmlFileContainer.Add(foundFile);
          VPCatalogProfiler.Instance.LoadObjectEnd(this, $"Load {filePath} ...");
          return foundFile;
        }
      }

      VPCatalogProfiler.Instance.LoadObjectEnd(this, $"Load {filePath} ...");
      return null;
    }
  }
}
