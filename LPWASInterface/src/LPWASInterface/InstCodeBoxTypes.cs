namespace LPWASInterface
{
	/// <summary>
	/// The columns of the inst code box, in the order AddActivationRequest adds them.
	/// </summary>
	public enum InstCodeBoxTypes
	{
		REQUIRED = 0,
		TYPE = 1,
		DESC = 2,
		CODE = 3
	}
}
