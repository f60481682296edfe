/*
 * A single shared zoom state for bindings. It holds a fixed list of percentage levels, the index
 * of the current level, the percentage itself, and the derived scale factor. Setting
 * ActualZoomIndex cascades into ZoomValue and then ZoomFactor, and each raises PropertyChanged.
 * The ZoomIn and ZoomOut commands step the index within the list. The private constructor means
 * instances come only from GetInstance, which creates one lazily and returns it on every later
 * call.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPGui.Models
{
    public class VPZoomModel : INotifyPropertyChanged
    {
        #region Constructs

        private VPZoomModel()
        {
            // Index 5 is 200, so a new model starts at 200% with factor 2.0. Level 0 at index 0
            // can only be reached by setting ActualZoomIndex directly, because ExecuteZoomOut
            // refuses to step onto it.
            ZoomLevels = new ObservableCollection<int>
            {
                0,
                25,
                50,
                75,
                100,
                200,
                300,
                400,
                500,
                600,
                700,
                800,
                900,
                1000
            };
            ActualZoomIndex = 5;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Vars

        private int _actualZoomIndex;
        private int _zoomValue;

        private double _zoomFactor;
        private VPDelegateCommand _zoomIn;
        private VPDelegateCommand _zoomOut;
        /// <summary>
        /// The public setter allows the list to be replaced without re-checking ActualZoomIndex or
        /// ZoomValue against the new list.
        /// </summary>
        public ObservableCollection<int> ZoomLevels { get; set; }

        #endregion

        #region Public Properties

        public int ActualZoomIndex
        {
            get { return _actualZoomIndex; }
            set
            {
                if (ZoomLevels == null) return;
                // Out-of-range indexes are ignored without error, and the old index and zoom stay
                // in place.
                if (value < 0 || value >= ZoomLevels.Count) return;

                _actualZoomIndex = value;
                // The index notification goes out before ZoomValue is updated. A handler for
                // ActualZoomIndex still reads the previous ZoomValue and ZoomFactor.
                OnPropertyChange("ActualZoomIndex");
                ZoomValue = ZoomLevels[value];
            }
        }

        public int ZoomValue
        {
            get { return _zoomValue; }
            set
            {
                _zoomValue = value;
                // Percent to factor: 75 becomes 0.75 and 200 becomes 2.0. ZoomFactor's own
                // notification therefore fires before the one for ZoomValue.
                ZoomFactor = value/100.0f;
                OnPropertyChange("ZoomValue");
            }
        }

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                _zoomFactor = value;
                OnPropertyChange("ZoomFactor");
            }
        }

        #endregion

        private static VPZoomModel Instance { get; set; }

        private void OnPropertyChange(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public static VPZoomModel GetInstance()
        {
            // Returns the cached model on each later call, so all bindings share one zoom state.
            return Instance ?? (Instance = new VPZoomModel());
        }

        #region Zoom commands

        public ICommand ZoomIn
        {
            get { return _zoomIn ?? (_zoomIn = new VPDelegateCommand(CanZoomIn, ExecuteZoomIn)); }
        }

        public bool CanZoomIn(object obj)
        {
            return true;
        }

        /// <summary>
        /// Both commands stay enabled at the ends of the list. This bound check turns a step past
        /// the last level into a no-op, as the one below does at the lowest non-zero level.
        /// </summary>
        public void ExecuteZoomIn(object parameter)
        {
            if (ActualZoomIndex < ZoomLevels.Count - 1)
                ActualZoomIndex++;
        }

        public ICommand ZoomOut
        {
            get { return _zoomOut ?? (_zoomOut = new VPDelegateCommand(CanZoomOut, ExecuteZoomOut)); }
        }

        public bool CanZoomOut(object obj)
        {
            return true;
        }

        public void ExecuteZoomOut(object parameter)
        {
            // From index 1 (25%) the previous level is 0, so this is a no-op. 25% is the lowest
            // level reachable by zooming out.
            if (ActualZoomIndex > 0 && ZoomLevels[ActualZoomIndex - 1] > 0)
                ActualZoomIndex--;
        }

        #endregion
    }
}
