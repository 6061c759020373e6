// Stand-in for the phone's services: Xamarin.Essentials (network, GPS, launcher), Acr.UserDialogs (toasts),
// Xamarin.Forms.GoogleMaps (a map that keeps its pins, style and region) and ImageCircle. The host sets what they report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Reports Internet until the host changes it, whereas Xamarin.Essentials reads the
        /// device's actual network state.
        /// </summary>
        internal static NetworkAccess Access = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => Access;
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Geolocation
    {
        internal static Location Current;

        public static Task<Location> GetLocationAsync()
        {
            // Returns whatever the host stored, or null if nothing was set, whereas
            // Xamarin.Essentials asks the device for its location.
            return Task.FromResult(Current);
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        internal static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (!File.Exists(request.File.FullPath))
            {
                throw new FileNotFoundException("No file to open", request.File.FullPath);
            }
            // Records the path instead of handing the file to another app, as Xamarin.Essentials
            // does.
            Opened.Add(request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        internal static readonly List<string> Toasts = new List<string>();

        public static IUserDialogs Instance { get; } = new Dialogs();

        sealed class Dialogs : IUserDialogs, IDisposable
        {
            public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
            {
                // Records and prints the message and ignores dismissTimer, rather than showing a
                // toast on screen.
                Toasts.Add(message);
                Console.WriteLine("Toast: " + message);
                return this;
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public sealed class BitmapDescriptor
    {
        internal Color Color;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(Color color)
        {
            return new BitmapDescriptor { Color = color };
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public sealed class MapStyle
    {
        public string JsonStyle { get; private set; }

        public static MapStyle FromJson(string json)
        {
            return new MapStyle { JsonStyle = json };
        }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapStyle MapStyle { get; set; }
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
