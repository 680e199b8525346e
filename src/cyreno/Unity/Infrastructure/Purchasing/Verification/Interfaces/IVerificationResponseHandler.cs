namespace cyreno.Unity.Infrastructure.Purchasing.Verification.Interfaces
{
    /// <summary>
    /// Reads the verification server's reply.
    /// </summary>
    public interface IVerificationResponseHandler
    {
        VerificationResult Handle(string response);
    }
}
