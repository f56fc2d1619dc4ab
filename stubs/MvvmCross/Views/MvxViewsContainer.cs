// Stand-in for MvvmCross (not served here): the lookup from view model type to view type.
using System;
using System.Collections.Generic;
using MvvmCross.Exceptions;

namespace MvvmCross.Views
{
    public interface IMvxViewFinder
    {
        Type GetViewType(Type viewModelType);
    }

    public interface IMvxViewsContainer : IMvxViewFinder
    {
        void Add(Type viewModelType, Type viewType);
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);
        void AddSecondary(IMvxViewFinder finder);
    }

    /// <summary>
    /// Direct lookup first, then the secondary finders in the order they were added.
    /// </summary>
    public abstract class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _Lookup = new Dictionary<Type, Type>();
        private readonly List<IMvxViewFinder> _Secondary = new List<IMvxViewFinder>();

        public void Add(Type viewModelType, Type viewType)
        {
            _Lookup[viewModelType] = viewType;
        }

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
                Add(pair.Key, pair.Value);
        }

        public void AddSecondary(IMvxViewFinder finder)
        {
            _Secondary.Add(finder);
        }

        public Type GetViewType(Type viewModelType)
        {
            if (viewModelType != null && _Lookup.TryGetValue(viewModelType, out Type viewType))
                return viewType;

            foreach (var finder in _Secondary)
            {
                var found = finder.GetViewType(viewModelType);
                if (found != null)
                    return found;
            }

            throw new MvxException("View not found for {0}", viewModelType);
        }
    }
}
