// Stands in for Xam.Plugin.ExternalMaps (the phone's maps app): CrossExternalMaps.Current.NavigateTo.
// There is no maps app here: the request is written to standard output and kept readable.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType { Default, Walking, Driving }

    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
    }

    /// <summary>One NavigateTo request.</summary>
    public class NavigationRequest
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public NavigationType NavigationType { get; set; }
    }
}

namespace Plugin.ExternalMaps
{
    public static class CrossExternalMaps
    {
        public static IExternalMaps Current { get; } = new ExternalMapsImplementation();
    }

    public class ExternalMapsImplementation : IExternalMaps
    {
        /// <summary>The last request handed to the maps app; null before the first.</summary>
        public NavigationRequest LastRequest { get; private set; }

        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
        {
            LastRequest = new NavigationRequest { Name = name, Latitude = latitude, Longitude = longitude, NavigationType = navigationType };
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Maps] {0} at {1},{2} ({3})", name, latitude, longitude, navigationType));
            return Task.FromResult(true);
        }
    }
}
