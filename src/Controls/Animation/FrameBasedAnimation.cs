using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Peltano.Cloud.Outlook.AddIn.Controls.Animation
{
    /// <summary>
    /// A storyboard that plays frames: each frame's setters take effect at its KeyTime, one cycle
    /// per Duration, repeating for as long as the storyboard runs.
    /// </summary>
    public class FrameBasedAnimation : Storyboard
    {
        /// <summary>
        /// Gets the frames, to be filled before Render is called.
        /// </summary>
        public FrameCollection Frames { get; } = new FrameCollection();

        /// <summary>
        /// Builds one discrete key-frame animation for each target name and property that the
        /// frames set. String values are converted to the property's type.
        /// </summary>
        public void Render()
        {
            var animations = new Dictionary<ObjectPropertyPair, ObjectAnimationUsingKeyFrames>();
            Children.Clear();

            foreach (Frame frame in Frames)
            {
                foreach (Setter setter in frame)
                {
                    var pair = new ObjectPropertyPair(setter.TargetName, setter.Property);
                    ObjectAnimationUsingKeyFrames animation;
                    if (!animations.TryGetValue(pair, out animation))
                    {
                        animation = new ObjectAnimationUsingKeyFrames();
                        SetTargetName(animation, pair.TargetName);
                        SetTargetProperty(animation, new PropertyPath(pair.TargetProperty));
                        animations.Add(pair, animation);
                        Children.Add(animation);
                    }

                    var text = setter.Value as string;
                    var value = text == null
                                    ? setter.Value
                                    : TypeDescriptor.GetConverter(pair.TargetProperty.PropertyType).ConvertFromInvariantString(text);
                    animation.KeyFrames.Add(new DiscreteObjectKeyFrame(value, frame.KeyTime));
                }
            }

            RepeatBehavior = RepeatBehavior.Forever;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new FrameBasedAnimation();
        }
    }
}
