using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Annotations
{
  /// <summary>
  /// Indicates that a parameter is a path to a file or a folder within a web project; base of the
  /// view attribute in AspMvcAnnotations. Path can be relative or absolute, starting from
  /// the web root (~).
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
  public class PathReferenceAttribute : Attribute
  {
    public PathReferenceAttribute()
    {
    }

    public PathReferenceAttribute(string basePath)
    {
      BasePath = basePath;
    }

    public string BasePath { get; private set; }
  }
}
