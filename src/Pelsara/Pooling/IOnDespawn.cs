namespace Pelsara.Pooling
{
	/// <summary>
	/// Called each time the instance returns to its pool.
	/// </summary>
	public interface IOnDespawn
	{
		void OnDespawn();
	}
}
