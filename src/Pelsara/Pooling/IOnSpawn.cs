namespace Pelsara.Pooling
{
	/// <summary>
	/// Called each time the instance is spawned from its pool.
	/// </summary>
	public interface IOnSpawn
	{
		void OnSpawn();
	}
}
