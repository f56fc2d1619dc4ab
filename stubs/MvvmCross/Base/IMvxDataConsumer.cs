// Stand-in for MvvmCross (not served here): the data-context contract of views.
namespace MvvmCross.Base
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }
}
