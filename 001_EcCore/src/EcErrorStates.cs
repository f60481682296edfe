/*
 * Tracks error states per category, where each category is an integer type with a registered list
 * of codes. Add registers which error state each (type, code) pair stands for. Handle later feeds
 * in observed pairs: EStarted and EStopped bracket a run, and any other state is recorded as an
 * active error. When a stop leaves every category finished and error-free after some category had
 * errors, the optional notifier is told the errors are solved. IsErrorStateSet answers whether any
 * category still holds an error outside a given ignore list.
 */
using System.Collections.Generic;
using System.Linq;

namespace EcCore
{
    public class EcErrorStates
    {
        /// <summary>
        /// In Handle, EStarted and EStopped only change run state; every other value is stored as
        /// an error of the category.
        /// </summary>
        public enum EErrorState
        {
            ENoError,
            EStarted,
            EStopped,
            EOverlappingProcessData,
            ESlavesWithSamePhyAddressFound,
            ESlavesWithSameNameFound,
            EVariablesWithSameNameFound,
            EMasterHasNoDcSupport,
            EInvalidSlaveFound,
            EGenericPluginError,
            EProtocolIsNotSupportedFromMaster,
            EEniEngineErrorsFound,
            ELrwActivatedForSlave,
            ECfgData,
            EErrSlavesWithSameStationAliasAddressFound,
            EErrSlaveIsNotSupportedFromMaster,
            EWrnLineCrossed,
            EWrnDcOversamplingNotSupported,
            EErrUnconnectedSlaveFound,
            EErrInvalidTopology,
            EErrInvalidSlaveAddress,
            FixedIdPresent,
            Set
        }

        /// <summary>
        /// Called only from Handle, on a stop that leaves all categories solved.
        /// </summary>
        public interface INotifier
        {
            void EcErrorStatesOnSolved();
        }

        /// <summary>
        /// May be null, in which case no solved notification is sent.
        /// </summary>
        private readonly INotifier _notifier;
        /// <summary>
        /// Holds one Category per distinct Type, created on the first Add for that type.
        /// </summary>
        private readonly List<Category> _states = new List<Category>();

        public EcErrorStates(INotifier notifier = null)
        {
            _notifier = notifier;
        }

        /// <summary>
        /// A repeated code can be added, but Handle acts only on the first matching entry.
        /// </summary>
        public void Add(int type, int code, EErrorState state)
        {
            var c = _states.FirstOrDefault(e => e.Type == type);
            if (c == null)
            {
                c = new Category { Type = type };
                _states.Add(c);
            }
            c.Codes.Add(new ErrorCode { Code = code, ErrorState = state });
        }

        /// <summary>
        /// Unregistered (type, code) pairs are ignored, and each call acts on one matching code at
        /// most.
        /// </summary>
        public void Handle(int type, int code)
        {
            foreach (var state in _states)
            {
                if (state.Type == type)
                {
                    foreach (var elem in state.Codes)
                    {
                        if (elem.Code == code)
                        {
                            if (elem.ErrorState == EErrorState.EStarted)
                            {
                                state.Started = true;
                                // Remembers whether the previous run ended with errors before they
                                // are cleared, so a later stop can tell a recovery from a run that
                                // never failed.
                                state.ErrorStatesSet = state.ErrorStates.Count > 0;
                                state.ErrorStates.Clear();
                                return;
                            }
                            if (elem.ErrorState == EErrorState.EStopped)
                            {
                                state.Started = false;
                                if ((_notifier != null) && AllFinishedAndSloved())
                                    _notifier.EcErrorStatesOnSolved();
                                return;
                            }
                            // Each error state is kept once per category, however often its code
                            // arrives.
                            if (!state.ErrorStates.Any(errorState => errorState == elem.ErrorState))
                                state.ErrorStates.Add(elem.ErrorState);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when no category is running, no category has errors, and at least one category
        /// had errors at its last start. Example: start, error, stop gives false; a second start
        /// records ErrorStatesSet = true and clears the errors, so the following clean stop gives
        /// true.
        /// </summary>
        private bool AllFinishedAndSloved()
        {
            foreach (var state in _states)
            {
                if (state.Started)
                    return false;
            }
            foreach (var state in _states)
            {
                if (state.ErrorStates.Count > 0)
                    return false;
            }
            foreach (var state in _states)
            {
                if (state.ErrorStatesSet)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called without arguments, params yields an empty array and every stored error counts;
        /// ignored is null only when null is passed explicitly.
        /// </summary>
        public bool IsErrorStateSet(params EErrorState[] ignored)
        {
            foreach (var state in _states)
            {
                var errorStates = state.ErrorStates;
                if (ignored != null)
                {
                    errorStates = errorStates
                        .Where(e => ignored.All(e2 => e2 != e))
                        .ToList();
                }
                if (errorStates.Count > 0)
                    return true;
            }
            return false;
        }

        private class ErrorCode
        {
            public int Code { get; set; }
            public EErrorState ErrorState { get; set; }
        }

        private class Category
        {
            public Category()
            {
                ErrorStates = new List<EErrorState>();
                Codes = new List<ErrorCode>();
            }
            public int Type { get; set; }
            public bool ErrorStatesSet { get; set; }
            public bool Started { get; set; }
            public List<EErrorState> ErrorStates { get; private set; }
            public List<ErrorCode> Codes { get; private set; }
        }
    }
}
