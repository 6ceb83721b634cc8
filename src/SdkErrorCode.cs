namespace BraroNia.Services
{
    /// <summary>
    /// Why a call to the service failed; the service's error bodies name these members.
    /// </summary>
    public enum SdkErrorCode
    {
        UnknownError,
        ServiceUnavailable,
        NetworkTimeout,
        NetworkIssue,
    }
}
