namespace Sydevex.Maps.PointNames
{
	/// <summary>
	/// How corners are named: 1, 2, 3...; Α, Β, Γ...; α, β, γ...
	/// </summary>
	public enum PointNameTypeEnum
	{
		Number,
		Greek,
		alpha
	}
}
