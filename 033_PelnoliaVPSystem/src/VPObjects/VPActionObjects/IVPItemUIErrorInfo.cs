namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System;
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using System.Windows.Controls;

    /// <summary>
    /// Information for item error info.
    /// </summary>
    public interface IVPItemUIErrorInfo
    {
        /// <summary>
        /// Gets or sets the owner creates IVPItemErrorInfo inetrface.
        /// </summary>
        IVPItemUIInfo Owner { get; set; }

        /// <summary>
        /// Gets or sets the error number
        /// </summary>
        int Number { get; set; }

        /// <summary>
        /// Gets or sets the message text. This is language independent error text which is *.xml file.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets or sets a function which delivers language indepemdent error text.
        /// </summary>
        Func<List<int>, string> CreateLanguageIndependentErrorText { get; set; }

        /// <summary>
        /// Gets or sets a list of language indepedent error numbers, which are for errors.
        /// </summary>
        List<int> LanguageIndependentErrorNumbers { get; set; }

        /// <summary>
        /// Gets or sets a function which delivers language indepemdent error text for a compiler error (alarming check).
        /// </summary>
        Func<List<int>, string> CreateLanguageIndependentCompilerErrorText { get; set; }

        /// <summary>
        /// Gets or sets a list of language indepedent error numbers for a compiler error (alarming check).
        /// </summary>
        List<int> LanguageIndependentCompilerErrorNumbers { get; set; }

        /// <summary>
        /// Gets or sets a detail text
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets an image for error
        /// </summary>
        Image ImageObject { get; }
        
        /// <summary>
        /// Gets or sets a source name for error
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// Gets or sets the line number for an error.
        /// </summary>
        int Line { get; set; }

        /// <summary>
        /// Gets or sets the column number for an error.
        /// </summary>
        int Column { get; set; }

        /// <summary>
        /// Gets or sets a value if this item error is a generic error or a spcific idendified error. In case of an generic error there is no navigation
        /// to a bad element. Genric error means an error message which was read from a source file without specific informations for the error.
        /// </summary>
        bool IsGenericInfo { get; set; }

        /// <summary>
        /// Copy data from interface
        /// </summary>
        /// <param name="source">Data source</param>
        void Copy(IVPItemUIErrorInfo source);

        /// <summary>
        /// Call this function at the end of last action
        /// </summary>
        void OnDispose();
    }
}
