/*
 * Names the region a view class is shown in; subclasses do not inherit it.
 */
using System;

namespace AASW17.Mvvm
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MvxRegionAttribute : Attribute
    {
        public string Name { get; private set; }

        public MvxRegionAttribute(string regionName)
        {
            Name = regionName;
        }
    }
}
