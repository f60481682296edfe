/*
 * Builds a parameter value dependency from the attributes of one XML element and recursively
 * parses its child dependency elements into a nested collection. Attributes that are absent leave
 * defaults or sentinel values in place.
 */
using System.Xml.Linq;
using System.Xml.XPath;



namespace Pelnolia.S7System.S7Configuration.Implementations
{
  internal class VPS7ParameterValueDependency:IVPS7ParameterValueDependency
  {
    private XElement _xContainer;

    public string Property {
      get;
      set;
    }

    public int ValidValuesId {
      get;
      set;
    }

    public int LangKey {
      get;
      set;
    }

    public string ParameterValue {
      get;
      set;
    }

    public string NewValue {
      get;
      set;
    }

    public int ParameterId {
      get;
      set;
    }

    public int ParameterMaskId {
      get;
      set;
    }

    public IVPS7ParameterValueDependencies Dependencies {
      get;
      set;
    }

    /// <summary>
    /// This is get-only, so only the constructor sets it, from the sourceProperty attribute.
    /// </summary>
    public string SourceValuePropertyName {
      get;
    }

    public VPS7ParameterValueDependency(XElement xContainer) {
      // A default of 1 remains when the element is null or has no validValuesId attribute.
      ValidValuesId = 1;
      _xContainer = xContainer;

      // With a null element every property keeps its default and Dependencies stays null. An
      // element without children gets an empty collection instead.
      if (_xContainer != null) {
        if (_xContainer.Attribute("parameterId") != null) {
          // int.Parse throws on non-integer text, so a malformed attribute stops construction.
          ParameterId = int.Parse(_xContainer.Attribute("parameterId").Value);
        }

        if (_xContainer.Attribute("parameterMaskId") != null) {
          ParameterMaskId = int.Parse(_xContainer.Attribute("parameterMaskId").Value);
        } else {
          // A missing mask id becomes -1, while a missing parameterId stays 0.
          ParameterMaskId = -1;
        }

        if (_xContainer.Attribute("property") != null) {
          Property = _xContainer.Attribute("property").Value;
        }

        if (_xContainer.Attribute("validValuesId") != null) {
          ValidValuesId = int.Parse(_xContainer.Attribute("validValuesId").Value);
        }

        // int.MinValue marks an absent caption.
        LangKey = (_xContainer.Attribute("captionId") != null) ? int.Parse(_xContainer.Attribute("captionId").Value) : int.MinValue;

        if (_xContainer.Attribute("value") != null) {
          ParameterValue = _xContainer.Attribute("value").Value;
        }

        if (_xContainer.Attribute("newvalue") != null) {
          NewValue = _xContainer.Attribute("newvalue").Value;
        }

        if (_xContainer.Attribute("sourceProperty") != null) {
          SourceValuePropertyName = _xContainer.Attribute("sourceProperty").Value;
        }

        // This selects only direct children named dependency, and each one recurses through this
        // constructor.
        var xecDependency = _xContainer.XPathSelectElements("dependency");

        Dependencies = new VPS7ParameterValueDependencies();

        foreach (var xDependency in xecDependency) {
          Dependencies.Add(new VPS7ParameterValueDependency(xDependency));
        }
      }
    }

  }
}
