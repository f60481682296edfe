/*
 * Reflection and process helpers. They invoke a public method or read and write a property by
 * name, and return null or default instead of throwing when the member is missing. They also find
 * other windowed processes whose name contains the entry assembly's name, and empty a directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Pelnolia.VPSystem.VPFunctions
{
  public static class VPExtensionHelper
  {
    public static object InvokeMethod(this object instance, string methodName, Type[] types, params object[] parameters)
    {
      // A null instance, or no public overload whose parameter types match the given types, yields
      // null; exceptions raised by the invoked method still propagate, wrapped by reflection.
      var methodInfo = instance?.GetType().GetMethod(methodName, types);
      if (methodInfo != null && methodInfo.IsPublic)
      {
        return methodInfo.Invoke(instance, parameters);
      }
      return null;
    }
    public static void SetPropertyValue(this object instance, string propertyName, object value)
    {
      // Unlike the getters, this lookup includes non-public properties; properties without a
      // setter are skipped silently.
      var property = instance?.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (property != null && property.CanWrite)
      {
        property.SetValue(instance, value, null);
      }
    }
    public static TRetVal GetPropertyValue<TRetVal>(this object instance, string propertyName)
    {
      var property = instance?.GetType().GetProperty(propertyName);
      // The property type must equal TRetVal exactly, so a string property read as object returns
      // null rather than the value.
      if (property != null && property.CanRead && property.PropertyType == typeof(TRetVal))
      {
        return (TRetVal)property.GetValue(instance, null);
      }
      return default(TRetVal);
    }
    /// <summary>
    /// Reads a static property value; unlike the instance overload, the type is not checked here,
    /// so a mismatch throws InvalidCastException at the cast.
    /// </summary>
    public static TRetVal GetPropertyValue<TRetVal>(Type type, string propertyName)
    {
      var property = type?.GetProperty(propertyName);
      if (property != null && property.CanRead)
      {
        return (TRetVal)property.GetValue(type, null);
      }
      return default(TRetVal);
    }

    public static PropertyInfo GetProperty(object instance, string propertyName)
    {
      return instance?.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
    }

    public static IEnumerable<Process> ActiveProcessesOfMine(this Process currentProcess)
    {
      var list = new System.Collections.ObjectModel.Collection<Process>();

      var assemblyName = Assembly.GetEntryAssembly() != null ? new AssemblyName(Assembly.GetEntryAssembly().FullName) : null;

      // When there is no entry assembly, for example when called from unmanaged code, an empty
      // collection is returned.
      if (Assembly.GetEntryAssembly() != null)
      {
        foreach (var actProcess in Process.GetProcesses())
        {
          // Matches processes that have a main window, are not the current process, and whose name
          // contains the entry assembly's short name in any case; for example, "Tool" matches
          // "ToolHost".
          if (actProcess.MainWindowHandle != IntPtr.Zero &&
              actProcess.Id != currentProcess.Id &&
              actProcess.ProcessName.ToUpper().Contains(assemblyName.Name.ToUpper()))
          {
            list.Add(actProcess);
          }
        }
      }
      return list;
    }

    #region Directory

    /// <summary>
    /// Deletes the top-level files and then, if requested, each subdirectory with all its contents;
    /// the directory itself remains. The first delete that fails throws and stops the rest.
    /// </summary>
    public static void Clean(this DirectoryInfo directory, bool includeSubDirectories = true)
    {
      directory.GetFiles().ToList().ForEach(file => file.Delete());

      if (includeSubDirectories)
      {
        directory.GetDirectories().ToList().ForEach(dir => dir.Delete(true));
      }
    }
    #endregion
  }
}
