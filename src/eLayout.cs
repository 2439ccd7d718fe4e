/*
 * Names three layout choices; Simple is zero, so it is the default.
 */
namespace MiroTro
{
	public enum eLayout
	{
		Simple,
		Hierarchical,
		Details
	}
}
