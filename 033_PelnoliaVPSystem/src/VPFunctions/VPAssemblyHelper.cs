/*
 * Reports identity details of the assembly that contains this class, each read going through
 * Assembly.GetExecutingAssembly and GetName, and falls back to version 1.0, an empty string or
 * ProcessorArchitecture.None when no name is available.
 */
using System;
using System.Reflection;

namespace Pelnolia.VPSystem.VPFunctions
{
	public static class VPAssemblyHelper
	{
        private static Assembly Executing { get { return Assembly.GetExecutingAssembly(); } }
        private static AssemblyName Name { get { return Executing != null ? Executing.GetName() : null; } }
        

        public static Version AssemblyVersion
	    {
            // Name is evaluated again on each access, so one property read calls
            // GetExecutingAssembly up to twice.
            get { return Name != null ? Name.Version : new Version(1, 0); }
	    }

        public static string AssemblyFullName
	    {
            get { return Name != null ? Name.FullName : string.Empty; }
	    }

        public static string AssemblyName
	    {
            get { return Name != null ? Name.Name : string.Empty; }
	    }

        public static ProcessorArchitecture AssemblyProcessorArchitecture
	    {
            get { return Name != null ? Name.ProcessorArchitecture : ProcessorArchitecture.None; }
	    }
	}
}
