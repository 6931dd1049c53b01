using System.Windows;
using System.Windows.Media.Animation;

namespace Peltano.Cloud.Outlook.AddIn.Controls.Animation
{
    /// <summary>
    /// Describes post-keytime values for various DependencyProperties
    /// </summary>
    public class Frame : System.Collections.ObjectModel.ObservableCollection<Setter>
    {
        /// <summary>
        /// Gets or sets the time of this KeyFrame.
        /// </summary>
        public KeyTime KeyTime { get; set; }
    }

    /// <summary>
    /// BusyIndicator adds frames in ascending KeyTime order, one second apart.
    /// </summary>
    public class FrameCollection : System.Collections.ObjectModel.ObservableCollection<Frame> { }
}
