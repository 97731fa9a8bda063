/*
 * Sends JSON POST requests to Pangaea and turns each answer into a promise. Post serializes the
 * body and starts PostAsync on the shared HttpClient. A routine, WaitForResponse, then settles the
 * promise on the main loop with either the deserialized answer or the RequestException that
 * PostAsync threw. Authenticate keeps the returned User, whose token AuthenticateService then
 * sends; UpdateEnvironment switches the stored environment and forgets that User.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelsara.Framework.Routines;
using Pelsara.Pangaea.Client.Authentication;
using Pelsara.Pangaea.Client.Requests;
using Promises;
using UnityEngine;

namespace Pelsara.Pangaea.Client
{
	/// <summary>
	/// Logs in to Pangaea over HTTP at the address of the current environment of the settings asset.
	/// </summary>
	public class PangaeaClient : IPangaeaClient
	{
		/// <summary>
		/// PlayerPrefs key that holds the chosen environment; it overrides the asset's
		/// CurrentEnvironment when Settings first loads.
		/// </summary>
		private const string ENVIRONMENT_KEY = "PANGAEA_ENVIRONMENT";

		private static readonly HttpClient httpClient = new HttpClient();

		private PangaeaSettings settings;
		private User user;

		public User User => user;

		public PangaeaSettings Settings
		{
			get
			{
				// Loaded once; an environment saved by UpdateEnvironment wins over the asset's own
				// value, which stays as the fallback.
				if (settings == null)
				{
					settings = UnityEngine.Resources.Load<PangaeaSettings>(PangaeaSettings.RESOURCE_PATH);
					settings.CurrentEnvironment = PlayerPrefs.GetString(ENVIRONMENT_KEY, settings.CurrentEnvironment);
				}

				return settings;
			}
		}

		public IPromise<User> Authenticate(LoginCredentials credentials)
		{
			// The result passes through a second promise so that user is set before any caller's
			// Then runs.
			Promise<User> promise = new Promise<User>();
			Post<User>("pangaea/authenticate", credentials, null)
				.Then(result =>
				{
					user = result;
					promise.Resolve(result);
				})
				.Catch(promise.Reject);
			return promise;
		}

		public IPromise<AuthenticateServiceResult> AuthenticateService(ServiceCredentials credentials)
		{
			// Without an earlier Authenticate, the request goes out with no Authorization header.
			return Post<AuthenticateServiceResult>("pangaea/services", credentials, user == null ? null : user.token);
		}

		public void UpdateEnvironment(string environmentKey)
		{
			Settings.CurrentEnvironment = environmentKey;
			PlayerPrefs.SetString(ENVIRONMENT_KEY, environmentKey);
			PlayerPrefs.Save();
			user = null;
		}

		private IPromise<T> Post<T>(string path, object body, string token)
		{
			Promise<T> promise = new Promise<T>();
			// CurrentEnvironment must match the Key of one environment, because
			// GetCurrentEnvironment returns null otherwise.
			PangaeaEnvironment environment = Settings.GetCurrentEnvironment();
			string url = string.Format("http://{0}:{1}/{2}", environment.Host, environment.Port, path);

			Routine.Start(WaitForResponse(PostAsync(url, JsonConvert.SerializeObject(body), token), promise));
			return promise;
		}

		private static async Task<string> PostAsync(string url, string json, string token)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new StringContent(json, Encoding.UTF8, "application/json");
			if (token != null)
			{
				request.Headers.Add("Authorization", "Bearer " + token);
			}

			HttpResponseMessage response;
			try
			{
				response = await httpClient.SendAsync(request);
			}
			catch (HttpRequestException e)
			{
				// A failed send whose inner socket error is HostNotFound reports UNRESOLVED_HOST,
				// and every other send failure reports REFUSED_CONNECTION; both use AUTH_FAILED.
				SocketException socketError = e.InnerException as SocketException;
				StatusCode type = socketError != null && socketError.SocketErrorCode == SocketError.HostNotFound ? StatusCode.UNRESOLVED_HOST : StatusCode.REFUSED_CONNECTION;
				throw new RequestException(ErrorCode.AUTH_FAILED, type, e.Message);
			}

			string text = await response.Content.ReadAsStringAsync();
			// 503 is checked before the general failure test, so it gets its own status instead of
			// a parsed error code.
			if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
			{
				throw new RequestException(ErrorCode.AUTH_FAILED, StatusCode.SERVICE_UNAVAILABLE, text);
			}

			if (!response.IsSuccessStatusCode)
			{
				ErrorCode errorCode;
				// The body may name an ErrorCode, as OBSOLETE_BUILD does; any body that does not
				// parse falls back to AUTH_FAILED.
				if (!Enum.TryParse(text, out errorCode))
				{
					errorCode = ErrorCode.AUTH_FAILED;
				}

				throw new RequestException(errorCode, StatusCode.UNKNOWN, text);
			}

			return text;
		}

		// As with the engine's web requests, the answer comes in a later frame, never within the call that sent it
		// (SplashWindow keeps its login routine only once the call returns, and its failure handler stops it).
		private static IEnumerator WaitForResponse<T>(Task<string> request, Promise<T> promise)
		{
			do
			{
				yield return null;
			}
			while (!request.IsCompleted);

			// Task.Exception wraps the thrown error in an AggregateException, so the inner one is
			// passed on to keep the RequestException.
			if (request.IsFaulted)
			{
				promise.Reject(request.Exception.InnerException);
			}
			else
			{
				promise.Resolve(JsonConvert.DeserializeObject<T>(request.Result));
			}
		}
	}
}
