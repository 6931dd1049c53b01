using Peltano.Cloud.Outlook.AddIn.Controls.Animation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Peltano.Cloud.Outlook.AddIn.Controls
{
    /// <summary>
    /// Interaction logic for BusyIndicator.xaml
    /// </summary>
    public partial class BusyIndicator : UserControl
    {
        public BusyIndicator()
        {
            InitializeComponent();


            //define timing for frame based animation
            KeyTime lastKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            // There is one frame per line. With the eight lines in the XAML, a cycle lasts 8
            // seconds at one second per frame.
            int childrenCount = canvas.Children.Count;
            frameAnim.Duration = new Duration(TimeSpan.FromSeconds(childrenCount));
            for (int i = 0; i < childrenCount; i++)
            {
                Animation.Frame f = new Animation.Frame();

                //add the frame to frames ienumerable
                frameAnim.Frames.Add(f);

                //define timing
                f.KeyTime = lastKeyTime;
                lastKeyTime = lastKeyTime.TimeSpan + TimeSpan.FromSeconds(1);

                // Frame i lengthens line i to -16 and resets its neighbours to -14. Adding
                // childrenCount keeps the index non-negative, for example i=0 gives (0+8-1)%8 = 7.
                f.Add(new Setter(Line.Y2Property, "-14", ((Line)canvas.Children[(i + childrenCount - 1) % childrenCount]).Name));
                f.Add(new Setter(Line.Y2Property, "-16", ((Line)canvas.Children[(i + childrenCount + 0) % childrenCount]).Name));
                f.Add(new Setter(Line.Y2Property, "-14", ((Line)canvas.Children[(i + childrenCount + 1) % childrenCount]).Name));

                // Line i becomes fully opaque, and lines i+1 and i-4 are dimmed back to 0.2.
                f.Add(new Setter(Line.OpacityProperty, "0.2", ((Line)canvas.Children[(i + childrenCount - 4) % childrenCount]).Name));
                f.Add(new Setter(Line.OpacityProperty, "1", ((Line)canvas.Children[(i + childrenCount + 0) % childrenCount]).Name));
                f.Add(new Setter(Line.OpacityProperty, "0.2", ((Line)canvas.Children[(i + childrenCount + 1) % childrenCount]).Name));
            }

            //initialize animation
            frameAnim.Render();

            //play it, with this control holding the named lines
            frameAnim.Begin(this, true);
        }

        /// <summary>
        /// The animation in this control's resources. The markup compiler makes no field for a
        /// resource's x:Name, so it is looked up by its key.
        /// </summary>
        private FrameBasedAnimation frameAnim
        {
            get { return (FrameBasedAnimation)Resources["frameAnim"]; }
        }
    }
}
