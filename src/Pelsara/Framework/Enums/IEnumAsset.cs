namespace Pelsara.Framework.Enums
{
	/// <summary>
	/// What the <see cref="EnumRegistry"/> reads of an enum asset, whatever its item type.
	/// </summary>
	internal interface IEnumAsset
	{
		string Guid { get; }
	}
}
