/*
 * Base view model holding a title, an icon and a busy flag, whose changes are announced through
 * MvvmLight change notification, plus a SetProperty helper for derived classes. IsBusy and
 * IsNotBusy share the one _isBusy field, so each setter notifies both names to keep bindings to
 * either in step. GoHomeCommand pops the current page off HostPage's navigation stack, so HostPage
 * must be assigned before the command runs.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace JaldeRia.ViewsModel
{
    public class BaseViewModel : ViewModelBase
    {
        string _title;
        string _icon;
        bool _isBusy;

        #region Properties

        public Page HostPage { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (object.Equals(value, _title)) return;
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                if (object.Equals(value, _icon)) return;
                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (object.Equals(value, _isBusy)) return;
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
                // IsNotBusy is derived from the same field, so its bindings would go stale without
                // this second notification.
                RaisePropertyChanged(() => IsNotBusy);
            }
        }

        public bool IsNotBusy
        {
            get { return !_isBusy; }
            set
            {
                // Stores the inverse, so setting IsNotBusy to true leaves IsBusy false; unlike the
                // other setters there is no equality check, so both notifications fire on every
                // assignment.
                _isBusy = !value;
                RaisePropertyChanged(() => IsNotBusy);
                RaisePropertyChanged(() => IsBusy);
            }
        }

        #endregion

        public void OnPropertyChanged([CallerMemberName] string property = null)
        {
            RaisePropertyChanged(property);
        }

        /// <summary>
        /// Compares with the default equality comparer for T; on a change it stores the value, runs
        /// onChanged before notifying, and returns true; an equal value returns false with no
        /// notification.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "",
            System.Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;

            onChanged?.Invoke();

            OnPropertyChanged(propertyName);
            return true;
        }

        #region Nav

        Command _goHomeCommand;

        public Command GoHomeCommand
        {
            get
            {
                // Created on first read and cached, so every later read returns the same command
                // instance.
                return _goHomeCommand ?? (_goHomeCommand = new Command(async () =>
                {
                    await Back();
                }));
            }
        }

        public async Task Back()
        {
            await HostPage.Navigation.PopAsync(true);
        }

        #endregion

    }
}
