/*
 * A socket client that logs in through the Pangaea service, reusing the current user if one exists
 * or authenticating with social credentials. After a successful login result, it links the
 * Kongregate account for non-guest players, both at once and whenever Kongregate reports an auth
 * change. It also sends ping latency to analytics with the realtime stamp from the latest update,
 * and offers On and Off overloads keyed by the message type enum.
 */
using UnityEngine;
using Promises;
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Multiplayer.Socket.Services;
using Pelsara.Pangaea.Client;
using Primus;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Pangaea.Client.Authentication;
using Pelsara.Primus;

namespace Pelsara.Mirage.Multiplayer.Socket
{
    public class GamePrimusClient : PelsaraPrimusClient
    {
        /// <summary>
        /// Service id sent with the Kongregate credentials.
        /// </summary>
        const string AUTH_SERVICE = "kongregate";
        private ServiceReference<UnityAnalyticService> analytics;

        override protected IPromise<User> Login()
        {
            Debug.LogFormat("Login {0}", pangaeaService.Reference.User);

            // Removing before adding keeps exactly one subscription across repeated Login calls.
            PrimusClientEventManager.LoginResultEvent -= OnLogin;
            PrimusClientEventManager.LoginResultEvent += OnLogin;

            if (pangaeaService.Reference.User != null)
            {
                // An already authenticated user resolves at once, with no credential request.
                return Promise<User>.Resolved(pangaeaService.Reference.User);
            }

            // Fetches social credentials, then passes them to Authenticate, whose result becomes
            // the login promise.
            return GetServiceCredentials().Then(credentials => pangaeaService.Reference.Authenticate(credentials));
        }

        override protected IPromise<LoginCredentials> GetServiceCredentials()
        {
            return new SocialCredentialProvider().GetCredentials();
        }

        private void OnLogin(bool success, string token)
        {
            if (!success)
            {
                return;
            }	

			KongregateAPI kongregate = KongregateAPI.GetAPI();

            Debug.LogFormat("OnAuthenticationSuccess, isguest {0}", kongregate.Services.IsGuest());

            // Every successful login result adds another handler here; none are removed in this
            // class.
            Kongregate.KongregateManager.eventGameAuthChanged += () =>
			{
                if (!kongregate.Services.IsGuest())
                {
                    AuthKongService(kongregate.Services.GetUserId().ToString(), kongregate.Services.GetGameAuthToken());
                }
            };

            if (!kongregate.Services.IsGuest())
			{
                AuthKongService(kongregate.Services.GetUserId().ToString(), kongregate.Services.GetGameAuthToken());
			}
        }

        private void AuthKongService(string userId, string token)
        {
            ServiceCredentials credentialsKong = new ServiceCredentials();
            credentialsKong.serviceId = AUTH_SERVICE;
            credentialsKong.serviceUserId = userId;
            credentialsKong.ServiceAccessToken = token;

            // Catch logs a failure and Done logs the result; linking never blocks login.
            this.pangaeaService.Reference.AuthenticateService(credentialsKong)
                .Catch(OnAuthKongServiceFailure)
                .Done(OnAuthKongServiceSuccess);
        }

        private void OnAuthKongServiceFailure(Exception ex)
        {
            Debug.LogError("Kong authentication failed! " + ex.Message);            
        }

        private void OnAuthKongServiceSuccess(AuthenticateServiceResult res)
        {
            Debug.LogFormat("OnServiceAuthSuccess {0}", res);
        }

		/// <summary>
		/// Realtime seconds since startup as of the last OnUpdate, sent with each latency sample.
		/// </summary>
		float timeSinceBoot;

        override protected void OnUpdate()
		{
            base.OnUpdate();
			this.timeSinceBoot = Time.realtimeSinceStartup;
		}

		override protected void OnPing(PrimusEvent ev)
		{
			// The ping payload field n is cast to int and reported as latency.
			this.analytics.Reference.SendLatency((int)ev.data.n, this.timeSinceBoot);
		}

        public void On(SocketReceiveMessageType type, Action<SocketEvent> callback)
        {
			// The enum value is cast to the integer event id used by the base class.
			base.On((int)type, callback);
        }

        public void Off(SocketReceiveMessageType type, Action<SocketEvent> callback)
        {
			base.Off((int)type, callback);
        }
    }
}
