/*
 * Flattens an SDB properties object into a dictionary by reflection, in the form
 * VPSdbDataConfiguration reads. Each public property takes one of four paths. A List of a
 * VPSdbPropertiesBase subtype becomes a list of dictionaries under the element type's name. A
 * Dictionary<string,string> is spread into "Property.Key" entries. A nested VPSdbPropertiesBase
 * object becomes a nested dictionary under its type name, and anything else is stored as it is
 * under the property name. Recursion follows nested objects and list items.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class VPSdbPropertiesHelper
    {
        public static Dictionary<string, object> ReturnPropertiesAsDictionary(object newSdbProperties)
        {
            Dictionary<string, object> outputDictionary = new Dictionary<string, object>();

            var properties = newSdbProperties.GetType().GetProperties();
            foreach (var property in properties)
            {
                bool isList = false;
                // Subtypes are found only in the executing assembly, and the scan is repeated for
                // every property.
                foreach (Type type in Assembly.GetExecutingAssembly().GetTypes().Where(t => typeof(VPSdbPropertiesBase).IsAssignableFrom(t) && t != typeof(VPSdbPropertiesBase)).ToList())
                {
                    // Only an exact List<T> of a subtype counts; other collection types fall
                    // through to the paths below.
                    if (typeof(List<>).MakeGenericType(type) == property.PropertyType)
                    {
                        // An empty list is left out.
                        if (((System.Collections.IList)property.GetValue(newSdbProperties)).Count > 0)
                        {
                            List<Dictionary<string, object>> blockList = new List<Dictionary<string, object>>();
                            foreach (var item in (System.Collections.IList)property.GetValue(newSdbProperties))
                            {
                                blockList.Add(ReturnPropertiesAsDictionary(item));
                            }

                            if (blockList.Any())
                            {
                                // Keyed by the element type, so each element type may appear in
                                // only one list property; Add throws on a repeated key.
                                outputDictionary.Add(type.Name, blockList);
                            }
                        }
                        isList = true;
                        break;
                    }
                }
                if (!isList)
                {
                    if (property.PropertyType == typeof(Dictionary<string, string>))
                    {
                        foreach (var dictionaryItem in (Dictionary<string, string>)property.GetValue(newSdbProperties))
                        {
                            outputDictionary.Add(property.Name + "." + dictionaryItem.Key, dictionaryItem.Value);
                        }
                    }
                    else if (IsEqualBaseClass(typeof(VPSdbPropertiesBase), property.PropertyType))
                    {

                        var value = property.GetValue(newSdbProperties);
                        if (value != null)
                        {
                            // Keyed by the property's declared type name, and a null object is
                            // left out.
                            outputDictionary.Add(property.PropertyType.Name, ReturnPropertiesAsDictionary(value));
                        }
                    }
                    else
                    {
                        // Null values are kept, so a missing value still appears as a key.
                        outputDictionary.Add(property.Name, property.GetValue(newSdbProperties));
                    }
                }
            }
            return outputDictionary;
        }

        /// <summary>
        /// Follows the BaseType chain, so any class deriving from the base at any depth matches;
        /// interfaces are not considered.
        /// </summary>
        private static bool IsEqualBaseClass(Type baseClassType, Type classType)
        {
            return classType == baseClassType || (classType.BaseType != null && IsEqualBaseClass(baseClassType, classType.BaseType));
        }
    }
}
