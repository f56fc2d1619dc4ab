// Stand-in for MvvmCross.Platforms.Wpf (not served here): the presentation attributes a view class
// carries to say where the presenter shows it.
using System;

namespace MvvmCross.Platforms.Wpf.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
    }

    /// <summary>
    /// The view becomes the content of the presenter's root (the main window).
    /// </summary>
    public class MvxContentPresentationAttribute : MvxBasePresentationAttribute
    {
    }
}
