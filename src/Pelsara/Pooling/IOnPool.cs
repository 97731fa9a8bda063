namespace Pelsara.Pooling
{
	/// <summary>
	/// Called once, when the pool creates the instance.
	/// </summary>
	public interface IOnPool
	{
		void OnPool();
	}
}
