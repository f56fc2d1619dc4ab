// Stand-in for MvvmCross (not served here): the binding context of a view (its data context) and the
// fluent binding set a view creates.
using MvvmCross.Base;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : IMvxDataConsumer
    {
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        public MvxBindingContext(object dataContext = null)
        {
            DataContext = dataContext;
        }

        public object DataContext { get; set; }
    }

    /// <summary>
    /// Holds only its owner and has no Bind or Apply, so no bindings exist, unlike MvvmCross, where
    /// Apply creates those described by Bind.
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            BindingContextOwner = bindingContextOwner;
        }

        public TOwningTarget BindingContextOwner { get; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self) where TOwningTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
        }
    }
}
