using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace Pelnolia.S7System.S7Block.Search
{
    /// <summary>
    /// Defines an interface for performing text searches in an <see cref="IVPSearchTextProvider"/> object.
    /// </summary>
    public interface IVPTextSearch
    {
        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        VPTextSnapshotSearchResult FindNext(string text, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> from which the text for the search is provided.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is the 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        VPTextSnapshotSearchResult FindNext(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="cancellationToken">
        /// The cancellation token that will be checked prior to completing the returned task.
        /// </param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        Task<VPTextSnapshotSearchResult> FindNextAsync(string text, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> from which the text for the search is provided.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="cancellationToken">
        /// The cancellation token that will be checked prior to completing the returned task.
        /// </param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        Task<VPTextSnapshotSearchResult> FindNextAsync(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        List<VPTextSnapshotSearchResult> FindAll(string text, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> from which the text for the search is provided.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        List<VPTextSnapshotSearchResult> FindAll(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="cancellationToken">
        /// The cancellation token that will be checked prior to completing the returned task.
        /// </param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        Task<List<VPTextSnapshotSearchResult>> FindAllAsync(string text, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null);

        /// <summary>
        /// Performs a search for a specified text within a range of a specified text snapshot using the specified search options.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> from which the text for the search is provided.</param>
        /// <param name="searchOptions">An <see cref="IEditorSearchOptions"/> containing contextual information about how to perform the search.</param>
        /// <param name="cancellationToken">
        /// The cancellation token that will be checked prior to completing the returned task.
        /// </param>
        /// <param name="startOffset">
        /// The offset from which to start searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is 0 (i.e. the start of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>),
        /// the default value is the text length (i.e. the end of the text).
        /// The specified value will be saturated (i.e. minimum is 0 and maximum is <paramref name="endOffset"/>).
        /// </param>
        /// <param name="endOffset">
        /// The offset from which to end searching.
        /// When searching down (i.e. <paramref name="searchOptions"/> is either <see cref="EditorSearchDirection.CurrentLocation"/> or
        /// <see cref="EditorSearchDirection.Down"/>), the default value is the text length (i.e. the end of the text).
        /// When searching up (i.e. <paramref name="searchOptions"/> is <see cref="EditorSearchDirection.Up"/>), the default value is 0 (i.e. the start of the text).
        /// The specified value will be saturated (i.e. minimum is <paramref name="startOffset"/> and maximum is <paramref name="EndOffset"/>).
        /// </param>
        Task<List<VPTextSnapshotSearchResult>> FindAllAsync(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null);
    }
}
