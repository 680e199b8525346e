namespace Assets.Scripts.MessengerPayloads
{
	/// <summary>
	/// Published when the user's Facebook picture has changed.
	/// </summary>
	public class UserPictureUpdatedPayload
	{
	}
}
