/*
 * Gives content view-models a typed input. The parameter arrives either as the Shell query value
 * under "extra" or as a JSON string passed to Init. It is kept in yk, and Prepare runs once it is
 * non-null. Init only deserializes while yk is still null, so a parameter that came from the query
 * wins. The two-type variant adds Return, which sends a result through the messenger and then
 * navigates back.
 */
using System.Collections.Generic;
using System;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Runtime.CompilerServices;
using EllaLio.Core.Utils;

namespace AASW15.ViewModels
{
    public abstract class BaseContentViewModel<TParameter> : BaseContentViewModel, IQueryAttributable where TParameter : class
    {

        protected TParameter yk;

        public abstract void Prepare(TParameter parameter);


        #region IQueryAttributable
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Overwrites yk on every call, so a second call runs Prepare again. A value that isn't
            // a TParameter becomes null through as, and then Prepare is skipped.
            yk = query["extra"] as TParameter;
            if (yk != null)
            {
                OnPropertyChanged("_Device");
                Prepare(yk);
            }
        }
        #endregion

        public virtual void Init(string extra)
        {
            if (yk == null)
            {
                // The JSON text "null" yields null here, which leaves yk unset so a later call can
                // try again.
                yk = JsonConvert.DeserializeObject<TParameter>(extra);
                // As ApplyQueryAttributes: the screen has its parameter before Initialize reads it.
                if (yk != null)
                    Prepare(yk);
            }
        }



        public BaseContentViewModel(
          ILoggerFactory logP,
          IShellNavigationService navigation,
          IUtilInfo util,
          CommunityToolkit.Mvvm.Messaging.IMessenger messenger,
          IPrefService prefs,
          IUIService uiService,
          IUIDialog dialog,
          IVComService vcomService,
          bool showToolbar = true
        )
          : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, showToolbar)
        {
        }


    }

    /// <summary>
    /// Contents viewModel can return value from exit page
    /// </summary>
    /// <typeparam name="TParameter"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    public abstract class BaseContentViewModel<TParameter, TResult> : BaseContentViewModel<TParameter> where TParameter : class where TResult : class
    {

        /// <summary>
        /// This is async void, so the caller can't await it, and an exception from the navigation
        /// does not come back to the caller.
        /// </summary>
        public virtual async void Return(TResult parameter)
        {
            // Sent with token 0, so only recipients registered on that token receive it. It goes
            // out before the navigation is started.
            _Messenger.Send<ReturnMessage<TResult>, int>(new ReturnMessage<TResult>(this, parameter), 0);
            await _shellNavigationService.NavigateToAsync("..");
        }

        public BaseContentViewModel(
          ILoggerFactory logP,
          IShellNavigationService navigation,
          IUtilInfo util,
          CommunityToolkit.Mvvm.Messaging.IMessenger messenger,
          IPrefService prefs,
          IUIService uiService,
          IUIDialog dialog,
          IVComService vcomService,
          bool showToolbar = true
        )
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, showToolbar)
        {
        }





    }



}
