/*
 * Login outcomes: zero is Success, negatives are lockouts and missing or multiple members,
 * positives are other outcomes.
 */
namespace MeldaRen.Core.Constants
{
	public enum LoginResult
	{
		MultipleMatch = -4,
		MemberMissing = -3,
		AccountAutoLocked = -2,
		AccountManuallyLocked = -1,
		Success = 0,
		NotMatched = 1,
		GeneralFailure = 2,
		PinError = 3,
		CallCenterLoginFailure = 4,
		ForcedPasswordReset = 5,
		SecurityPolicyUpdate = 6,
		HasParentalConsent = 7
	}
}
