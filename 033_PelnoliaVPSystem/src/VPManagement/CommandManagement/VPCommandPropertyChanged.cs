namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.ComponentModel;

    /// <summary>
    /// Base of the command parts that notify bound UI of property changes.
    /// </summary>
    public abstract class VPCommandPropertyChanged : IVPCommandPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
