// Stand-in for MvvmCross (not served here): a presentation change sent to the presenter.
namespace MvvmCross.ViewModels
{
    public class MvxPresentationHint
    {
        public MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        public MvxBundle Body { get; private set; }
    }
}
