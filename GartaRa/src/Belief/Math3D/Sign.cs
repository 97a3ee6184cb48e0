/*
 * Sign values of -1, 0 and 1, plus a separate Mixed value stored as 2.
 */
namespace Belief.Math3D
{
	public enum Sign
	{
		Negative = -1,
		Zero =  0,
		Positive = 1,
		Mixed =  2
	};

}
