using System;
using System.Windows;

namespace Peltano.Cloud.Outlook.AddIn.Controls.Animation
{
    /// <summary>
    /// Helper clas for the Timeline class that allows it to manage the 
    /// state of a Target-TargetProperty combination as well as provide
    /// the Timeline class with a HashCode and the ability to compare 
    /// itself with another ObjectPropertyPair.
    /// </summary>
    internal class ObjectPropertyPair
    {
        #region TargetName (field)
        /// <summary>
        /// Gets or sets the TargetName.
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// Gets or sets the TargetProperty.
        /// </summary>
        public DependencyProperty TargetProperty { get; set; }
        #endregion

        #region Constructors  
        //Sets the proeprties of a new instance on the ObjectPropertyPair.
        public ObjectPropertyPair(string targetName, DependencyProperty targetProperty)
        {
            // Both values are needed for hashing, because GetHashCode dereferences each of them.
            TargetName = targetName;
            TargetProperty = targetProperty;
        }
        #endregion

        #region CompareTo Overrides
        /// <summary>
        /// Overridden in order to compare  the properties.
        /// This method is invoked by the Timeline.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            ObjectPropertyPair obj2 = obj as ObjectPropertyPair;
            if (obj2 == null)
                return false;


            // A match needs the same target name and the same DependencyProperty instance.
            // DependencyProperty is compared by reference here.
            return TargetName == obj2.TargetName && TargetProperty == obj2.TargetProperty;
        }

        /// <summary>
        /// Overridden in order to specify a different hashing method.
        /// This method is invoked by the Timeline.
        /// </summary>
        public override int GetHashCode()
        {
            // This throws if TargetName or TargetProperty is null, so both must be set before the
            // pair is used as a hash key. Equal pairs always give equal hashes.
            return TargetName.GetHashCode() ^ TargetProperty.GetHashCode();
        }
        #endregion

    }
}
