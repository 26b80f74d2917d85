/*
 * Pairs a numeric error code with an optional message. The enumeration constructor stores the
 * ErrorCode value as its uint number, and both values can be read but not changed through public
 * members.
 */
namespace CALDAREX
{
public class ErrorInfo
{
//////////////////////////////////////////////
// Public properties
//////////////////////////////////////////////

	private uint errorCode;
	private string errorMessage= "";

	public string ErrorMessage 
	{
		get {
			return errorMessage;
		}
	}

	public uint ErrorCode 
	{
		get {
			return errorCode;
		}
	}

	public ErrorInfo (uint errorCode, string message)
	{
		this.errorCode = errorCode;
		errorMessage = message;
	}

	public ErrorInfo (ErrorCode errorCode, string message)
	{
	  this.errorCode = (uint)errorCode;
	  errorMessage = message;
	}
	
	void Set (uint errorCode, string message)
	{
		this.errorCode = errorCode;
		errorMessage = message;
	}

	public override string ToString ()
	{
		string ret = "Code: " + errorCode.ToString ();
		// The message is appended only when it is non-null and non-empty, so ErrorInfo (5, "")
		// prints just "Code: 5".
		if (errorMessage != null && errorMessage.Length > 0)
			ret += "  message: " + errorMessage;
		return ret;
	}
}
}
