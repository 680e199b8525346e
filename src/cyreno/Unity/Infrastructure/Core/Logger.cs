namespace cyreno.Unity.Infrastructure.Core
{
    /// <summary>
    /// The infrastructure's log: hands each message to the engine log.
    /// </summary>
    public static class Logger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
