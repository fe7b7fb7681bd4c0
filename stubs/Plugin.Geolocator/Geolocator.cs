// Stands in for Xam.Plugin.Geolocator (the phone's GPS): CrossGeolocator.Current.
// The position comes from the environment variables JALDERIA_GPS_LAT and JALDERIA_GPS_LON
// (invariant culture, read on each call); geolocation is available and enabled when both are set.
// As on a phone, no position is given until the app holds the location permission.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => Read() != null;
        public bool IsGeolocationEnabled => Read() != null;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Permitted() ? Read() : null);

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();
            return Task.FromResult(Permitted() ? Read() : null);
        }

        static bool Permitted() => CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).Result == PermissionStatus.Granted;

        static Position Read()
        {
            double lat, lon;
            if (!double.TryParse(Environment.GetEnvironmentVariable("JALDERIA_GPS_LAT"), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(Environment.GetEnvironmentVariable("JALDERIA_GPS_LON"), NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                return null;
            return new Position { Latitude = lat, Longitude = lon };
        }
    }
}
