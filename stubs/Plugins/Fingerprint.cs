// Stand-in for Plugin.Fingerprint (not served here): a simulated sensor, available and accepting unless
// SimulatedSensor says otherwise (or DORVENIA_FINGERPRINT=unavailable|reject).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>What the prompt shows.</summary>
    public class AuthenticationRequestConfiguration
    {
        /// <summary>Creates a prompt with a title and a reason.</summary>
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        /// <summary>Whether the device PIN/pattern may stand in for a finger.</summary>
        public bool AllowAlternativeAuthentication { get; set; }
    }

    /// <summary>How an authentication ended.</summary>
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    /// <summary>The outcome of an authentication.</summary>
    public class FingerprintAuthenticationResult
    {
        /// <summary>True only when the finger was accepted.</summary>
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>The fingerprint service.</summary>
    public interface IFingerprint
    {
        /// <summary>Whether a sensor (or, if allowed, a device credential) can be used.</summary>
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        /// <summary>Prompts for a finger.</summary>
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    /// <summary>Test hook: the simulated sensor's state.</summary>
    public static class SimulatedSensor
    {
        private static bool? _available;
        private static bool? _accepts;

        /// <summary>Whether a sensor is enrolled (default: true unless DORVENIA_FINGERPRINT=unavailable).</summary>
        public static bool Available
        {
            get => _available ?? !string.Equals(Environment.GetEnvironmentVariable("DORVENIA_FINGERPRINT"), "unavailable", StringComparison.OrdinalIgnoreCase);
            set => _available = value;
        }

        /// <summary>Whether the next finger is accepted (default: true unless DORVENIA_FINGERPRINT=reject).</summary>
        public static bool Accepts
        {
            get => _accepts ?? !string.Equals(Environment.GetEnvironmentVariable("DORVENIA_FINGERPRINT"), "reject", StringComparison.OrdinalIgnoreCase);
            set => _accepts = value;
        }

        /// <summary>Whether a device PIN exists for callers that allow alternatives (default: true).</summary>
        public static bool HasDeviceCredential { get; set; } = true;

        /// <summary>Time a user takes to touch the sensor (default: none).</summary>
        public static TimeSpan TouchDelay { get; set; } = TimeSpan.Zero;

    }

    /// <summary>Entry point of the plugin.</summary>
    public static class CrossFingerprint
    {
        /// <summary>The simulated fingerprint service.</summary>
        public static IFingerprint Current { get; } = new SimulatedFingerprint();

        private sealed class SimulatedFingerprint : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
            {
                return Task.FromResult(SimulatedSensor.Available || (allowAlternativeAuthentication && SimulatedSensor.HasDeviceCredential));
            }

            public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                if (authRequestConfig == null)
                {
                    throw new ArgumentNullException(nameof(authRequestConfig));
                }
                var allowAlternative = authRequestConfig.AllowAlternativeAuthentication && SimulatedSensor.HasDeviceCredential;
                if (!SimulatedSensor.Available && !allowAlternative)
                {
                    return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "No fingerprint sensor is available." };
                }
                try
                {
                    if (SimulatedSensor.TouchDelay > TimeSpan.Zero)
                    {
                        await Task.Delay(SimulatedSensor.TouchDelay, cancellationToken);
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled, ErrorMessage = "Authentication was canceled." };
                }
                return SimulatedSensor.Accepts
                    ? new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded }
                    : new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "The fingerprint was not recognized." };
            }
        }
    }
}
