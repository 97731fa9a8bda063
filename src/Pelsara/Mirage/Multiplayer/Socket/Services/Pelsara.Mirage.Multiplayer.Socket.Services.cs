/*
 * Builds login credentials after waiting for the platform social login. GetCredentials starts a
 * coroutine and returns a promise that the coroutine resolves: it waits up to ten seconds for
 * authentication to end, loads stored credentials for the game settings and, when the social login
 * succeeded outside the editor, fills in the platform service id, the local social user id and a
 * derived access token.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Mirage.GameActivities;
using Pelsara.Pangaea.Client;
using Pelsara.Pangaea.Client.Authentication;
using Promises;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Pelsara.Mirage.Multiplayer.Socket.Services
{
	public class SocialCredentialProvider
	{
		private static ServiceReference<MirageGameActivitiesService> gameActivitiesService;

		protected ServiceReference<IPangaeaClient> pangaeaService = default(ServiceReference<IPangaeaClient>);

		public IPromise<LoginCredentials> GetCredentials()
		{
			Promise<LoginCredentials> promise = new Promise<LoginCredentials>();
			Routine.Start(WaitingForLogin(promise));
			return promise;
		}

		private IEnumerator WaitingForLogin(Promise<LoginCredentials> loginPromise)
		{
			UnityEngine.Debug.Log("[SOCIAL] Start login");
			// The timeout only bounds the wait; either way the coroutine goes on and resolves, and
			// the promise is never rejected here.
			Timer socialLoginTimeout = Timer.StartTimer(10f);
			while (gameActivitiesService.Reference.Provider.IsAuthenticating && !socialLoginTimeout.IsFinished)
			{
				yield return null;
			}
			if (socialLoginTimeout.IsFinished)
			{
				UnityEngine.Debug.Log("[SOCIAL] Login timed out");
			}
			LoginCredentials loginCredentials = CredentialStoreFactory.GetStore().GetLoginCredentialsForGame(pangaeaService.Reference.Settings);
			// The editor always takes this fallback, which resolves with stored credentials and
			// recomputes the token only when a service id is already stored.
			if (!gameActivitiesService.Reference.Provider.IsLoggedIn || UnityEngine.Application.isEditor)
			{
				UnityEngine.Debug.Log("[SOCIAL] Login failed within " + socialLoginTimeout.CurrentTime + " seconds");
				if (!string.IsNullOrEmpty(loginCredentials.service.serviceId))
				{
					loginCredentials.service.ServiceAccessToken = GetServiceAccessToken(loginCredentials);
				}
				loginPromise.Resolve(loginCredentials);
				yield break;
			}
			UnityEngine.Debug.Log("[SOCIAL] Login succesfull within " + socialLoginTimeout.CurrentTime + " seconds");
			loginCredentials.service.serviceId = GetServiceId();
			loginCredentials.service.serviceUserId = Social.localUser.id;
			loginCredentials.service.ServiceAccessToken = GetServiceAccessToken(loginCredentials);
			loginPromise.Resolve(loginCredentials);
		}

		/// <summary>
		/// Any platform other than iOS or Android gets a placeholder id string instead of failing.
		/// </summary>
		private string GetServiceId()
		{
			switch (UnityEngine.Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			case RuntimePlatform.Android:
				return "android";
			default:
				return "notsupportedplaform";
			}
		}

		public string GetServiceAccessToken(LoginCredentials loginCredentials)
		{
			// The token is the lowercase hex SHA-1 of userId, serviceUserId and password joined
			// without separators, so it changes whenever any of the three does.
			return GetSha1HashData(loginCredentials.userId + loginCredentials.service.serviceUserId + loginCredentials.password);
		}

		public byte[] GetHash(string inputString)
		{
			HashAlgorithm hashAlgorithm = SHA1.Create();
			return hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
		}

		private string GetSha1HashData(string data)
		{
			StringBuilder stringBuilder = new StringBuilder();
			byte[] hash = GetHash(data);
			foreach (byte b in hash)
			{
				// X2 writes each of the 20 hash bytes as two uppercase hex digits, such as 0A for
				// ten; ToLower then yields a 40-character lowercase string.
				stringBuilder.Append(b.ToString("X2"));
			}
			return stringBuilder.ToString().ToLower();
		}
	}
}
