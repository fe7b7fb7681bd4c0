// Stands in for Acr.UserDialogs (UserDialogs.Instance: Alert, ShowLoading, HideLoading).
// Nothing is drawn here: each dialog is written to standard output and kept readable as state.
using System;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    /// <summary>
    /// The real IUserDialogs also offers Confirm, Prompt, Toast and more; this stub has only these
    /// three calls.
    /// </summary>
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImplementation();
    }

    /// <summary>The alert on screen: what Alert was given.</summary>
    public class AlertDialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
    }

    public class UserDialogsImplementation : IUserDialogs
    {
        /// <summary>The last alert shown; null once it was disposed.</summary>
        public AlertDialog CurrentAlert { get; private set; }
        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }
        public MaskType? LoadingMaskType { get; private set; }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var alert = new AlertDialog { Title = title, Message = message, OkText = okText };
            OnMainThread(() =>
            {
                CurrentAlert = alert;
                Console.WriteLine($"[Alert] {title}: {message} [{okText ?? "OK"}]");
            });
            return new Dismiss(() => OnMainThread(() => { if (CurrentAlert == alert) CurrentAlert = null; }));
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => OnMainThread(() =>
        {
            IsLoading = true;
            LoadingTitle = title;
            LoadingMaskType = maskType;
            Console.WriteLine($"[Loading] on {title}");
        });

        public void HideLoading() => OnMainThread(() =>
        {
            IsLoading = false;
            LoadingTitle = null;
            LoadingMaskType = null;
            Console.WriteLine("[Loading] off");
        });

        static void OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        class Dismiss : IDisposable
        {
            readonly Action action;
            public Dismiss(Action action) { this.action = action; }
            public void Dispose() => action();
        }
    }
}
