/*
 * One dependency of a parameter value: target property, valid-values id, language key, old and new
 * values, and parameter and mask ids.
 */
namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterValueDependency
    {
        string Property { get; set; }
        int ValidValuesId { get; set; }

        int LangKey { get; set; }

        string ParameterValue { get; set; }

        string NewValue { get; set; }

        int ParameterId { get; set; }

        int ParameterMaskId { get; set; }

        /// <summary>
        /// Dependencies nest, since each one can hold its own collection.
        /// </summary>
        IVPS7ParameterValueDependencies Dependencies { get; set; }

        string SourceValuePropertyName { get; }
    }
}
