namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
    /// <summary>
    /// The verdict a response handler reads from the verification server's reply.
    /// </summary>
    public enum VerificationResult
    {
        Verified,
        NotVerified
    }
}
