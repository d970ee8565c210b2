namespace MisaFen
{
	/// <summary>
	/// The last answer the server gave for one message id. A negative errorCode is a failure.
	/// </summary>
	public class ICMessageResponse
	{
		public int messageType;
		public int errorCode;
		public string errorMessage;

		public ICMessageResponse(int inMessageType, int inErrorCode, string inErrorMessage)
		{
			messageType = inMessageType;
			errorCode = inErrorCode;
			errorMessage = inErrorMessage;
		}
	}
}
