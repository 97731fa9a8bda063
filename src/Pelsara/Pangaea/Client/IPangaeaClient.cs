/*
 * The Pangaea client as the rest of the game sees it: the last authenticated User, the settings
 * asset, login calls that return promises, and environment switching.
 */
using Pelsara.Pangaea.Client.Authentication;
using Promises;

namespace Pelsara.Pangaea.Client
{
	public interface IPangaeaClient
	{
		User User { get; }

		PangaeaSettings Settings { get; }

		IPromise<User> Authenticate(LoginCredentials credentials);

		IPromise<AuthenticateServiceResult> AuthenticateService(ServiceCredentials credentials);

		void UpdateEnvironment(string environmentKey);
	}
}
