namespace EcEniEngine
{
    /// <summary>
    /// Progress of a long running engine operation (ESI cache build, ENI generation). A host
    /// shows it by setting Current to a derived class; the default one keeps the state only.
    /// </summary>
    public class EcProgress
    {
        static EcProgress _current = new EcProgress();

        public static EcProgress Current
        {
            get { return _current; }
            set { _current = value ?? new EcProgress(); }
        }

        /// <summary>
        /// An operation started with UseProgress has not reached its end yet.
        /// </summary>
        public static bool IsRunning()
        {
            return _current.Running;
        }

        public int Minimum { get; private set; }
        public int Maximum { get; private set; }
        public int Value { get; private set; }
        public bool Running { get; private set; }
        public bool LongTimeNotification { get; private set; }

        /// <summary>
        /// Set by the host when the user cancels.
        /// </summary>
        public bool Cancel { get; set; }

        public virtual void UseProgress(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            Value = minimum;
            Cancel = false;
            Running = maximum > minimum;
        }

        /// <summary>
        /// Reports the progress; false when the operation shall stop (cancelled).
        /// </summary>
        public virtual bool SetProgress(int value)
        {
            Value = value < Minimum ? Minimum : value > Maximum ? Maximum : value;
            if (Value >= Maximum)
                Running = false;
            return !CancelPressed();
        }

        public virtual bool CancelPressed()
        {
            return Cancel;
        }

        public virtual void EnableLongTimeNotification()
        {
            LongTimeNotification = true;
        }
    }
}
