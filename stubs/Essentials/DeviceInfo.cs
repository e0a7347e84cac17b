// Stand-in for Xamarin.Essentials DeviceInfo/DeviceDisplay: the headless host poses as an Android phone;
// the model, OS version and display come from the machine or from settable values.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    /// <summary>An operating system family, compared by name.</summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        /// <summary>Android.</summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        /// <summary>iOS.</summary>
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    /// <summary>A kind of device (phone, tablet…), compared by name.</summary>
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _name;

        private DeviceIdiom(string name)
        {
            _name = name;
        }

        /// <summary>A phone.</summary>
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public bool Equals(DeviceIdiom other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    /// <summary>What the device is.</summary>
    public static class DeviceInfo
    {
        /// <summary>Android; a test may set another platform to take the app's other paths.</summary>
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;

        /// <summary>Always a phone.</summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        /// <summary>The host's description, e.g. "Headless X64".</summary>
        public static string Model => "Headless " + RuntimeInformation.OSArchitecture;

        /// <summary>The maker of the stand-in device.</summary>
        public static string Manufacturer => "Calnorex stand-in";

        /// <summary>The host OS version.</summary>
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    /// <summary>Size and density of a screen, in pixels.</summary>
    public readonly struct DisplayInfo
    {
        /// <summary>Creates a display description.</summary>
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }

        public override string ToString() => $"{Width}x{Height}@{Density}";
    }

    /// <summary>The screen. Settable so a test can pick another size.</summary>
    public static class DeviceDisplay
    {
        /// <summary>The main screen: 1080x2340 px at density 2.75 unless a test sets another.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 2340, 2.75);
    }
}
