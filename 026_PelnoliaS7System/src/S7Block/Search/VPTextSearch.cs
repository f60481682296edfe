using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Block.Search
{
    using System.Threading;
    using System.Threading.Tasks;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// Search methods for <see cref="ITextSnapshot"/> elements. Specially tailored for the VP environment.
    /// </summary>
    public class VPTextSearch : IVPTextSearch
    {
        #region methods

        public VPTextSnapshotSearchResult FindNext(string text, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null)
        {
            // Create a snapshot representing the text.
            var result = FindNext(new EditorDocument { Text = text }.CurrentSnapshot, searchOptions, startOffset, endOffset);
            
            return result;
        }

        public async Task<VPTextSnapshotSearchResult> FindNextAsync(string text, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null)
        {
            // The token only stops a task that has not started yet. It is not passed to the search
            // itself.
            return await Task.Run(() => FindNext(text, searchOptions, startOffset, endOffset), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Useful for verification purposes. Otherwise synchronous (in current implementation).
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="searchOptions"></param>
        /// <param name="startOffset"></param>
        /// <param name="endOffset"></param>
        /// <returns></returns>
        public VPTextSnapshotSearchResult FindNext(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null)
        {
            // When there is no match, an empty result with IsMatch false is returned instead of
            // null. Passing false keeps up-search results in document order, so the first element
            // is the one nearest the end.
            return FindAllInternal(snapshot, searchOptions, startOffset, endOffset, false).FirstOrDefault() ?? new VPTextSnapshotSearchResult();
        }

        public async Task<VPTextSnapshotSearchResult> FindNextAsync(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null)
        {
            return await Task.Run(() => FindNext(snapshot, searchOptions, startOffset, endOffset), cancellationToken).ConfigureAwait(false);
        }


        public List<VPTextSnapshotSearchResult> FindAll(string text, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null)
        {
            var result = FindAll(new EditorDocument { Text = text }.CurrentSnapshot, searchOptions, startOffset, endOffset);

            return result;
        }

        /// <summary>
        /// Useful for verification purposes. Otherwise synchronous (in current implementation).
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="searchOptions"></param>
        /// <param name="startOffset"></param>
        /// <param name="endOffset"></param>
        /// <returns></returns>
        public List<VPTextSnapshotSearchResult> FindAll(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null)
        {
            return FindAllInternal(snapshot, searchOptions, startOffset, endOffset).ToList();
        }

        public async Task<List<VPTextSnapshotSearchResult>> FindAllAsync(string text, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null)
        {
            return await Task.Run(() => FindAll(text, searchOptions, startOffset, endOffset), cancellationToken).ConfigureAwait(false);
        }


        public async Task<List<VPTextSnapshotSearchResult>> FindAllAsync(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, CancellationToken cancellationToken, int? startOffset = null, int? endOffset = null)
        {
            return await Task.Run(() => FindAll(snapshot, searchOptions, startOffset, endOffset), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Similar to the text snapshot FindAll() method, however capable to start the search at a given offset and terminate it at another given offset.
        /// <para>
        /// Also, it limits search results to the start and end offset, so that intended results are not missed.
        /// </para>
        /// </summary>
        ///  <param name="startOffset">
        /// The optional first offset to specify where to start the search. If set to null, the beginning of the document or the end of the document will be used, depending on <see cref="ISearchOptions.SearchUp"/>.
        /// <para>When starting the search in the middle of the text and if <see cref="ISearchOptions.SearchUp"/> is <c>false</c>, then  those search results will be found as well, which where found and highlighted before for the same text. This is because <c>null</c> means to search to the end of the text, but FindAll seems start at position 0.</para>
        /// </param>
        ///   <param name="endOffset">
        /// The optional end offset to specify where to end the search. If set to null, the beginning of the document or the end of the document will be used, depending on <see cref="ISearchOptions.SearchUp"/>
        /// <para>When ending the search in the middle of the text and if <see cref="ISearchOptions.SearchUp"/> is <c>true</c>, then  those search results will be found as well, which where found and highlighted before for the same text. This is because <c>null</c> means to search from the end of the text, but FindAll seems start at position 0.</para>
        /// </param>
        /// <param name="reverseResultsForSearchUp">Used for unit testing in order to keep proper order for results independent of the search direction. Normally search results are returned as first occurence first, regardless of the search direction. If
        /// <see cref="ISearchOptions.SearchUp"/> is true, then the first occurence of a result ends up last. Setting this parameter to <c>false</c> allows to reverse this order back again.</param>
        private IEnumerable<VPTextSnapshotSearchResult> FindAllInternal(ITextSnapshot snapshot, IEditorSearchOptions searchOptions, int? startOffset = null, int? endOffset = null, bool reverseResultsForSearchUp = true)
        {
            if (startOffset != null && startOffset < 0)
            {
                throw new  ArgumentOutOfRangeException(nameof(startOffset), $"{nameof(startOffset)} ({startOffset}) is less than 0.");
            }

            if (startOffset != null && startOffset > snapshot.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(startOffset), $"{nameof(startOffset)} ({startOffset}) is higher than the last offset of the text ({snapshot.Length}).");
            }

            if (endOffset != null && endOffset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(endOffset), $"{nameof(endOffset)} ({endOffset}) is less than 0.");
            }

            if (endOffset != null && endOffset > snapshot.Length)
            {
                throw new  ArgumentOutOfRangeException(nameof(endOffset), $"{nameof(endOffset)} ({endOffset}) is higher than the last offset of the text ({snapshot.Length}).");
            }


            // Examine the allowed offset ranges for both, up and down search, and throw if the range is not allowed.
            if (startOffset < endOffset && searchOptions.SearchUp)
            {
                throw new ArgumentOutOfRangeException($"{nameof(startOffset)}", $"{nameof(startOffset)} ({startOffset}) is smaller than {nameof(endOffset)} ({endOffset}), which is not allowed for an up-search.");
            }

            if (startOffset > endOffset && !searchOptions.SearchUp)
            {
                throw new ArgumentOutOfRangeException($"{nameof(startOffset)}", $"{nameof(startOffset)} ({startOffset}) is larger than {nameof(endOffset)} ({endOffset}), which is not allowed for a down-search.");
            }


            // Stop processing immediately, if the search range does not cover any text at all.
            if (startOffset == endOffset && endOffset != null)
            {
                return new List<VPTextSnapshotSearchResult>();
            }


            // We need to collect all results and filter them individually afterwards below, so set the option here directly.
            searchOptions.MaximumResultCount = int.MaxValue;

            // Examine all single finds and return the result list.
            IEnumerable<ISearchResult> findAllResults;
            // A down-search from offset 0 or with no start uses the plain whole-text search. Every
            // other case walks the matches one by one.
            if (!searchOptions.SearchUp && (startOffset ?? -1) <= 0)
            {
                // No start offset: use the very beginning of the text (legacy).
                var result = snapshot.FindAll(searchOptions).Results;
                findAllResults = result;
            }
            else
            {
                // With start offset.
                findAllResults = searchOptions.SearchUp ? FindAllUpInternal(searchOptions, snapshot) : FindAllDownInternal(searchOptions, snapshot, startOffset.Value);
            }

            // Flatten search results into search captures.
            IEnumerable<ISearchCapture> results = findAllResults.SelectMany(sr => sr.Captures);
            
            if (startOffset != null)
            {
                // Filter out results up to the proposed start offset (normally those left of the "marker").
                results = results.Where(c => searchOptions.SearchUp ? c.TextRange.LastOffset <= startOffset.Value : c.TextRange.FirstOffset >= startOffset.Value);
            }

            if (endOffset != null)
            {
                // Filter out results down to the proposed end offset (normally those right of the "marker").
                results = results.Where(c => searchOptions.SearchUp ? c.TextRange.StartOffset >= endOffset.Value : c.TextRange.LastOffset <= endOffset.Value);
            }


            // If we search up, then we might have to reverse the order in which the captures are published.
            if (searchOptions.SearchUp && reverseResultsForSearchUp)
            {
                // The up-walk yields matches nearest the end first, so reversing them restores
                // document order.
                results = results.Reverse();
            }


            // Convert search captures into VPTextSnapshotSearchResult list.
            return results.Select(c => new VPTextSnapshotSearchResult(snapshot, new VPTextRange(c.TextRange.FirstOffset, c.TextRange.LastOffset)));
        }


        /// <summary>
        /// Extracted from text snapshot FindAll function, adopted to support search start point at startOffset and searching up. 
        /// </summary>
        /// <param name="searchOptions"></param>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private static IEnumerable<ISearchResult> FindAllUpInternal(ISearchOptions searchOptions, ITextSnapshot snapshot)
        {
            // The walk starts at the last offset and moves backwards. Each next search begins at
            // the first offset of the previous match.
            var internalStartOffset = snapshot.TextRange.LastOffset;
            int? startOffset = snapshot.TextRange.LastOffset;

            do
            {
                ISearchResultSet results = snapshot.FindNext(searchOptions, internalStartOffset, false, snapshot.TextRange);
                if (results.Results.Count == 0)
                {
                    break;
                }

                ISearchResult result = results.Results.First();
                TextRange textRange = result.Captures.First().TextRange;
                if (textRange.FirstOffset >= internalStartOffset)
                {
                    break;
                }

                internalStartOffset = textRange.FirstOffset;

                // The condition rejects a match that reaches past the walk's start. A match found
                // again at the same position, or behind it, ends the walk above.
                if (snapshot.TextRange.Contains(textRange) && textRange.FirstOffset < startOffset.Value && textRange.LastOffset <= startOffset.Value)
                {
                    yield return result;
                }
            }
            while (internalStartOffset >= 0);
        }


        /// <summary>
        /// Extracted from text snapshot FindAll function, adopted to support search start point at startOffset and searching down.
        /// </summary>
        /// <param name="searchOptions"></param>
        /// <param name="snapshot"></param>
        /// <param name="startOffset"></param>
        /// <returns></returns>
        private static IEnumerable<ISearchResult> FindAllDownInternal(ISearchOptions searchOptions, ITextSnapshot snapshot, int startOffset)
        {
            // Each next search starts at the LastOffset of the previous match, so matches that
            // touch or overlap at that offset can be found again. Callers filter by offset but do
            // not remove duplicates.
            var tmpStartOffset = startOffset;

            // NOTE: Found via Experiment that the search up to a given start offset does always include the given offset, even when searching down.
            while (true)
            {
                // The range is limited to the rest of the text, so the search does not wrap back
                // to the beginning.
                ISearchResultSet results = snapshot.FindNext(searchOptions, tmpStartOffset, false, new TextRange(tmpStartOffset, snapshot.Length));
                if (results.Results.Count == 0)
                {
                    break;
                }


                ISearchResult result = results.Results.First();
                TextRange textRange = result.Captures.First().TextRange;

                tmpStartOffset = textRange.LastOffset;
                yield return result;
            }
        }

        #endregion

    }
}
