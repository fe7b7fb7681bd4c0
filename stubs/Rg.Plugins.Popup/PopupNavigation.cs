// Stands in for Rg.Plugins.Popup: PopupPage and PopupNavigation.Instance.PushAsync/PopAsync.
// The popup stack is kept here; a pushed page is parented to the running Application (so its
// resources resolve) and is sent appearing, a popped one disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace but calls nothing from it.
    public static class NavigationExtension
    {
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImplementation();
    }

    public class PopupNavigationImplementation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                return Task.FromException(new ArgumentNullException(nameof(page)));
            stack.Add(page);
            page.Parent = Application.Current;
            Console.WriteLine($"[Popup] push {page.GetType().Name}");
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                return Task.FromException(new InvalidOperationException("No popup to pop."));
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            Console.WriteLine($"[Popup] pop {page.GetType().Name}");
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
