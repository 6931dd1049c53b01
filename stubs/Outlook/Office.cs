// Stand-in for Office's ribbon interfaces (office.dll), which NuGet does not serve: only what the
// add-in's ribbon uses.
namespace Microsoft.Office.Core
{
    /// <summary>Office asks an add-in for its ribbon markup through this interface.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>Office hands the control that was clicked to a ribbon callback.</summary>
    public interface IRibbonControl
    {
        /// <summary>The window the ribbon belongs to: an Explorer or an Inspector.</summary>
        object Context { get; }
    }
}
