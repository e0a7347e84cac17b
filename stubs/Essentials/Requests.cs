// Stand-in for Xamarin.Essentials Email, Share, Launcher and Browser: nothing leaves the machine; each
// request is checked (files exist, URIs are absolute) and recorded in DeviceRecorder for tests to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>One request the app made to the outside (mail, share sheet, file viewer, browser…).</summary>
    public sealed class DeviceRequest
    {
        internal DeviceRequest(string kind, string details, object data)
        {
            Kind = kind;
            Details = details;
            Data = data;
            Time = DateTime.Now;
        }

        /// <summary>"Email", "Share", "Launcher", "Browser" or "Permission".</summary>
        public string Kind { get; }

        /// <summary>A readable summary (recipients, subject, paths, URI…).</summary>
        public string Details { get; }

        /// <summary>The request object the app passed (EmailMessage, ShareFileRequest, Uri…).</summary>
        public object Data { get; }

        /// <summary>When it was made.</summary>
        public DateTime Time { get; }

        public override string ToString() => $"{Kind}: {Details}";
    }

    /// <summary>Test hook: every outside request, in order, plus an event raised for each.</summary>
    public static class DeviceRecorder
    {
        private static readonly List<DeviceRequest> _requests = new List<DeviceRequest>();

        /// <summary>Raised after a request is recorded (a host can print it).</summary>
        public static event EventHandler<DeviceRequest> Recorded;

        /// <summary>A snapshot of the recorded requests.</summary>
        public static IReadOnlyList<DeviceRequest> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>Forgets every recorded request.</summary>
        public static void Clear()
        {
            lock (_requests)
            {
                _requests.Clear();
            }
        }

        internal static void Record(string kind, string details, object data)
        {
            var request = new DeviceRequest(kind, details, data);
            lock (_requests)
            {
                _requests.Add(request);
            }
            Recorded?.Invoke(null, request);
        }
    }

    /// <summary>A file given by its full path.</summary>
    public class FileBase
    {
        /// <summary>Wraps the file at <paramref name="fullPath"/>.</summary>
        public FileBase(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }
            FullPath = fullPath;
        }

        /// <summary>The path given.</summary>
        public string FullPath { get; }

        /// <summary>The file name part.</summary>
        public string FileName => Path.GetFileName(FullPath);

        internal void EnsureExists()
        {
            if (!File.Exists(FullPath))
            {
                throw new FileNotFoundException("The file does not exist.", FullPath);
            }
        }
    }

    /// <summary>A file attached to a mail.</summary>
    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath)
        {
        }
    }

    /// <summary>A file handed to another app to read.</summary>
    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }

    /// <summary>A file handed to the share sheet.</summary>
    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    /// <summary>A mail to compose.</summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    /// <summary>Opens the mail composer (recorded).</summary>
    public static class Email
    {
        /// <summary>Records the mail; every attachment must exist.</summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            foreach (var attachment in message.Attachments ?? new List<EmailAttachment>())
            {
                attachment.EnsureExists();
            }
            var to = string.Join(",", message.To ?? new List<string>());
            var files = string.Join(",", (message.Attachments ?? new List<EmailAttachment>()).Select(x => x.FullPath));
            DeviceRecorder.Record("Email", $"to={to}; subject={message.Subject}; attachments={files}", message);
            return Task.CompletedTask;
        }
    }

    /// <summary>Text for the share sheet.</summary>
    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Title { get; set; }
    }

    /// <summary>A file for the share sheet.</summary>
    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    /// <summary>Opens the share sheet (recorded).</summary>
    public static class Share
    {
        /// <summary>Records shared text.</summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null || request.Text == null)
            {
                throw new ArgumentException("A text to share is required.", nameof(request));
            }
            DeviceRecorder.Record("Share", $"title={request.Title}; text={request.Text}", request);
            return Task.CompletedTask;
        }

        /// <summary>Records a shared file, which must exist.</summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentException("A file to share is required.", nameof(request));
            }
            request.File.EnsureExists();
            DeviceRecorder.Record("Share", $"title={request.Title}; file={request.File.FullPath}", request);
            return Task.CompletedTask;
        }
    }

    /// <summary>A file to open in another app.</summary>
    public class OpenFileRequest
    {
        public string Title { get; set; }

        public ReadOnlyFile File { get; set; }
    }

    /// <summary>Opens files in other apps (recorded).</summary>
    public static class Launcher
    {
        /// <summary>Records the file, which must exist; returns true.</summary>
        public static Task<bool> OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentException("A file to open is required.", nameof(request));
            }
            request.File.EnsureExists();
            DeviceRecorder.Record("Launcher", $"file={request.File.FullPath}", request);
            return Task.FromResult(true);
        }
    }

    /// <summary>Where a link opens.</summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    /// <summary>Opens web pages (recorded).</summary>
    public static class Browser
    {
        /// <summary>Records the URI (must be absolute); returns true.</summary>
        public static Task<bool> OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>Records the URI (must be absolute) and the mode; returns true.</summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }
            var parsed = new Uri(uri, UriKind.Absolute);
            DeviceRecorder.Record("Browser", $"{launchMode} {parsed.AbsoluteUri}", parsed);
            return Task.FromResult(true);
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Dials a phone number (recorded).</summary>
    public static class PhoneDialer
    {
        /// <summary>Records the number to call; an empty number is refused, as a device would.</summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new System.ArgumentNullException(nameof(number));
            }
            DeviceRecorder.Record("PhoneDialer", $"number={number}", number);
        }
    }

    /// <summary>Thrown when the device can't do what was asked.</summary>
    public class FeatureNotSupportedException : System.NotSupportedException
    {
    }
}
