using Microsoft.Maui.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace AASW15.ViewModels;

public class PresentationViewModel : BaseContentViewModel
{
    private int _Position;
    private ObservableCollection<SlideShowItem> _Items;
    private bool _Last;

    public PresentationViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService,
        IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService
#if J1_LITE
        , IOtgArqaService otgArqaService
#endif
) :
                base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, false
#if J1_LITE
                , otgArqaService
#endif
)
    {
        var lang = LanguageManager.Instance.ISOCodeShort;
        if (lang != "it" && lang != "en")
            lang = "en";

        _Items = new ObservableCollection<SlideShowItem>();
        for (var i = 1; i < 8; i++)
            _Items.Add(new SlideShowItem(lang + "_tutorial_" + i + ".jpg", false));
        _Items.Add(new SlideShowItem("tutorial_last.jpg", true));

        _Position = 0;
        _LoginPages = true;
        _Last = false;

        HeaderText = LanguageManager.Instance[LangID.TUTORIAL_TITLE];
        _Prefs.Set<Prefs.APP_INIT_STEPS>(_Prefs.Get<Prefs.APP_INIT_STEPS>(0) | Prefs.APP_INIT_STEPS.TUTORIAL); //step=2
    }

    public int Position
    {
        get
        {
            return _Position;
        }
        set
        {
            try
            {
                _Position = value;
                if (_Position == (_Items?.Count - 1 ?? null))
                {
                    Last = true;
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(500); //give it time to scroll after loading
                        await GoToLogin();
                    });
                }
            }
            catch { }
        }
    }

    public bool Last
    {
        get { return _Last; }
        set { SetProperty(ref _Last, value); }
    }

    #region Presstation

    public ObservableCollection<SlideShowItem>? Items
    {
        get { return _Items; }
    }

    #endregion

    public ICommand SkipPresentation
    {
        get { return new Command(() => _ = Task.Run(GoToLogin)); }
    }

    async Task GoToLogin()
    {
        try
        {
            await _shellNavigationService.NavigateToAsync("//" + nameof(UserLoginViewModel));
        }
        catch { }
    }
}
