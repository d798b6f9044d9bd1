// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.UI.ViewModel.
using System.ComponentModel;

namespace Rhino.UI
{
    /// <summary>Base of view models: raises PropertyChanged for the bound views.</summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string memberName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
}
