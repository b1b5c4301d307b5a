using Wrap.Devices.Portos.Models;

namespace Wrap.Devices.Portos
{
    /// <summary>
    /// An error answer of the Portos eKasa service, with the problem details it carried.
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>The code with which the service answers 503 while it still verifies its licence.</summary>
        public const int LicenseVerificationInProgressCode = -503;

        public ApiException(int statusCode, ProblemDetailsDTO? problem, string? body)
            : base(problem?.Detail ?? problem?.Title ?? (string.IsNullOrEmpty(body) ? $"HTTP {statusCode}" : body))
        {
            StatusCode = statusCode;
            Problem = problem;
        }

        public int StatusCode { get; }

        public ProblemDetailsDTO? Problem { get; }

        /// <summary>The service's own error code, when the problem details carry one.</summary>
        public int? CodeNumber => Problem?.Code;

        public bool IsLicenseVerificationInProgress => StatusCode == 503 && CodeNumber == LicenseVerificationInProgressCode;
    }
}
