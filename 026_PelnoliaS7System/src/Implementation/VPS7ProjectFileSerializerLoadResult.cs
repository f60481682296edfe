using System.Xml.Linq;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Implementation
{
    /// <summary>
    ///     Contains the the load result of a VPS project that results from
    ///     <see cref="VPS7ProjectFileSerializer.LoadS7Project(System.IO.Stream)" />
    /// </summary>
    public class VPS7ProjectFileSerializerLoadResult
    {
        #region Constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="VPS7ProjectFileSerializerLoadResult" /> class that describes an
        ///     erroneous load result
        /// </summary>
        /// <param name="loadError">The error</param>
        public VPS7ProjectFileSerializerLoadResult(EVPS7ProjectFileSerializerLoadError loadError)
        {
            // ProjectElement stays null here, so callers check IsErroneous before reading it.
            LoadError = loadError;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="VPS7ProjectFileSerializerLoadResult" /> class that describes a
        ///     successful load result containing the loaded copy of the <see cref="ProjectElement" />
        /// </summary>
        /// <param name="projectElement">
        ///     The loaded copy of the project element where all relative working paths and file names were
        ///     made valid for the actually loaded project location. Must not be null.
        /// </param>
        public VPS7ProjectFileSerializerLoadResult(XElement projectElement)
        {
            // LoadError stays null, which makes IsErroneous false; a null element passed here
            // would still count as a success.
            ProjectElement = projectElement;
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///     Gets the loaded copy of root project element of the deserialized project.
        /// </summary>
        public XElement ProjectElement { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether the loading was erroneous (i.e. the file did not exists) or successful.
        /// </summary>
        public bool IsErroneous
        {
            // Success and failure are told apart only by whether LoadError holds a value, not by
            // ProjectElement.
            get { return LoadError != null; }
        }

        /// <summary>
        ///     Gets in case of an error the cause of it; <c>null</c> in case of success.
        /// </summary>
        public EVPS7ProjectFileSerializerLoadError? LoadError { get; private set; }
        #endregion
    }
}
