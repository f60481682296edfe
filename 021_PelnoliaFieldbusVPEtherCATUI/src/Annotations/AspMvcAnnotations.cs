using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Annotations
{
  #region AspMvcAnnotations

  /// <summary>
  /// ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter is an MVC editor template
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {}

  /// <summary>
  /// ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter is an MVC template
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute
  {}

  /// <summary>
  /// ASP.NET MVC attribute. Allows specifying a View via attribute parameter, not via member name.
  /// If applied to a method or parameter, parameter value should be a valid non-empty MVC view name, or application-relative virtual path.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {}
  /// <summary>
  /// ASP.NET MVC attribute. Allows specifying an Action via attribute parameter, not via member name.
  /// If applied to a property or parameter, parameter value should be a valid non-empty MVC action name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {}

  #endregion

  #region RazorPageAnnotation

  /// <summary>
  /// ReSharpper razor section attribute marker.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute
  {
  }

  #endregion
}
