namespace Pelsara.Framework.Core.ServiceLocator
{
	/// <summary>
	/// A service that is ready only once it reports so with <see cref="ServiceLocator.ReportInstanceReady{T}"/>,
	/// or when <see cref="IsServiceReady"/> is true at registration.
	/// </summary>
	public interface IAsyncService
	{
		/// <summary>
		/// Read once, at registration. Becoming ready later needs ReportInstanceReady.
		/// </summary>
		bool IsServiceReady { get; }
	}
}
