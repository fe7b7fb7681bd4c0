/*
 * Maps AppPages keys to page types and opens pages by building them through reflection and pushing
 * them onto the NavigationPage passed to Initialize. Configure must register a key and Initialize
 * must supply the navigation page before NavigateTo is used; an unknown key throws
 * ArgumentException. Every access to the key map is guarded by a lock on the dictionary itself.
 * GoBack works differently: it pops a modal page from the application's main page instead of using
 * the stored NavigationPage.
 */
using JaldeRia.Enums;
using JaldeRia.Interfaces;
using JaldeRia.Models;
using JaldeRia.Views.Chat;
using JaldeRia.Views.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Xamarin.Forms;

namespace JaldeRia.ViewsModel
{
  
    public class NavigationService : INavigationService
    {
        private readonly Dictionary<AppPages, Type> _pagesByKey = new Dictionary<AppPages, Type>();

        private NavigationPage _navigation;

        /// <summary>
        /// Reverse lookup from the current page's exact type to its key. If two keys share a type,
        /// the first one enumerated wins; an unregistered type gives null.
        /// </summary>
        public string CurrentPageKey
        {
            get
            {
                lock (_pagesByKey)
                {
                    if (_navigation.CurrentPage == null)
                    {
                        return null;
                    }

                    var pageType = _navigation.CurrentPage.GetType();

                    return _pagesByKey.ContainsValue(pageType) ? _pagesByKey.First(p => p.Value == pageType).Key.ToString() : null;
                }
            }
        }

        public void GoBack()
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Passing no parameter makes NavigateTo pick the parameterless constructor.
        /// </summary>
        public void NavigateTo(AppPages pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(AppPages pageKey, object parameter)
        {
            lock (_pagesByKey)
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    var type = _pagesByKey[pageKey];
                    ConstructorInfo constructor;
                    object[] parameters;

                    if (parameter == null)
                    {
                        constructor = type
                            .GetTypeInfo()
                            .DeclaredConstructors
                            .FirstOrDefault(c => !c.GetParameters().Any());

                        parameters = new object[]
                        {
                        };
                    }
                    else
                    {
                        // The constructor must take exactly one argument whose declared type
                        // equals the parameter's runtime type, so a constructor taking a base type
                        // or an interface does not match. Example: passing a string matches only a
                        // constructor with a single string parameter.
                        constructor = type
                            .GetTypeInfo()
                            .DeclaredConstructors
                            .FirstOrDefault(
                                c =>
                                {
                                    var p = c.GetParameters();
                                    return p.Count() == 1
                                        && p[0].ParameterType == parameter.GetType();
                                });

                        parameters = new[]
                        {
                        parameter
                    };
                    }

                    if (constructor == null)
                    {
                        throw new InvalidOperationException(
                            "No suitable constructor found for page " + pageKey);
                    }

                    try
                    {
                        var page = constructor.Invoke(parameters) as Page;
                        // PushAsync is not awaited, so the method returns and releases the lock
                        // before the push finishes.
                        _navigation.PushAsync(page);
                    }
                    catch (Exception e)
                    {
                        // A constructor failure reaches the caller, as the method's other failures do.
                        throw new InvalidOperationException("Page " + pageKey + " could not be opened", e);
                    }
                }
                else
                {
                    throw new ArgumentException(
                        string.Format("No such page: {0}. Did you forget to call NavigationService.Configure?", pageKey),
                        "pageKey");
                }
            }
        }

        /// <summary>
        /// Registering a key again replaces its type, so the last Configure call for a key wins.
        /// </summary>
        public void Configure(AppPages pageKey, Type pageType)
        {
            lock (_pagesByKey)
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    _pagesByKey[pageKey] = pageType;
                }
                else
                {
                    _pagesByKey.Add(pageKey, pageType);
                }
            }
        }

        public void Initialize(NavigationPage navigation)
        {
            this._navigation = navigation;
        }
    }
}
